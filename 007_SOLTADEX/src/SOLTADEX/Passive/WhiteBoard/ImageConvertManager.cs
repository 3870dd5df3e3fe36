/*
 * Converts one file into images on a background task and reports progress and outcome through a
 * panel and the ConvertCompleted event. Initialzie must run first: it stores the panel, factory
 * and logger and hooks the panel's Disposed event so closing the panel cancels a running
 * converter. Start checks the file, picks a converter by extension, subscribes to its events,
 * makes the output folder and shows the panel before queuing the work. From then on the
 * converter's progress, success and failure events, or an exception from ConvertToImage, drive the
 * panel and raise ConvertCompleted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.IO;
using ESBasic;
using ESBasic.Helpers;
using ESBasic.Loggers;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using SOLTADEX.Engine.WhiteBoard;
using SOLTADEX.Config;

namespace SOLTADEX.Passive.WhiteBoard
{
    public class ImageConvertManager
    {
        private IImageConvertPanel imageConvertPanel;
        private string fileName;
        private string inputPath;
        private string outputDir;
        private IImageConverterFactory converterFactory;
        private IImageConverter converter;
        private IAgileLogger logger;

        /// <summary>
        /// Raised with the input file's bare name and true on success or false on failure.
        /// </summary>
        public event CbGeneric<string, bool> ConvertCompleted;

        public void Initialzie(IImageConvertPanel panel, IImageConverterFactory factory, IAgileLogger logger)
        {
            this.imageConvertPanel = panel;
            // A null factory is swapped for the empty one, so Start reports an unsupported type
            // instead of failing on a null factory.
            this.converterFactory = factory ?? new EmptyImageConverterFactory();
            this.logger = logger;
            this.imageConvertPanel.Disposed += new CbGeneric(panel_Disposed);
        }

        private void panel_Disposed()
        {
            // Nothing to cancel when Start never obtained a converter.
            bool tag = this.converter != null;
            if (tag)
            {
                this.converter.Cancel();
            }
        }

        public bool Start(string filePath, string outputDir)
        {
            this.inputPath = filePath;
            this.outputDir = outputDir;
            // The bare name is what the failure log and ConvertCompleted carry.
            this.fileName = FileHelper.GetFileNameNoPath(filePath);
            if (!System.IO.File.Exists(this.inputPath))
            {
                this.imageConvertPanel.ShowMessageBox(LanguageConst.FileNotExist);
                return false;
            }

            string extendName = FileHelper.GetExtendName(filePath);
            this.converter = this.converterFactory.CreateImageConverter(extendName);
            bool tag = this.converter == null;
            if (tag)
            {
                this.imageConvertPanel.ShowMessageBox(LanguageConst.ConvertFileTypeNotSupport);
                return false;
            }

            // Handlers go onto the converter just created, which replaces any earlier one held in
            // the field.
            this.converter.ProgressChanged += this.Converter_ProgressChanged;
            this.converter.ConvertSucceed += this.Converter_ConvertSucceeed;
            this.converter.ConvertFailed += this.Converter_ConvertFailed;

            if (!System.IO.Directory.Exists(outputDir))
            {
                System.IO.Directory.CreateDirectory(outputDir);
            }
            // Shows 0 of 1 until the converter reports its own counts through ProgressChanged.
            this.imageConvertPanel.OnProgressChanged(0, 1);
            this.imageConvertPanel.ShowTipMessage(LanguageConst.PleaseWaiting, true);

            this.imageConvertPanel.SetVisiable(true);
            // Runs on the thread pool, so true means the conversion was queued, not that it
            // finished.
            Task.Run(() => this.LaunchConvertor());
            return true;
        }

        private void LaunchConvertor()
        {
            try
            {
                this.converter.ConvertToImage(this.inputPath, this.outputDir);
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, LanguageConst.ErrorInConvert, ErrorLevel.Standard);
                this.Converter_ConvertFailed(ex.Message);
            }
        }

        private void Converter_ProgressChanged(int curIndex, int total)
        {
            this.imageConvertPanel.OnProgressChanged(curIndex, total);
        }

        private void Converter_ConvertFailed(string msg)
        { 
            // Unlike the success path, failure leaves the panel visible.
            this.logger.LogWithTime(string.Format(LanguageConst.ConvertFailedWithStr, this.fileName, msg));
            this.imageConvertPanel.ShowTipMessage(LanguageConst.ConvertFailed, false);
            bool tag = this.ConvertCompleted != null;
            if (tag)
            {
                this.ConvertCompleted(this.fileName, false);
            }
        }

        private void Converter_ConvertSucceeed()
        {
            this.imageConvertPanel.ShowTipMessage(LanguageConst.ConvertCompleted, false);
            bool tag = this.ConvertCompleted != null;
            if (tag)
            {
                this.ConvertCompleted(this.fileName, true);
            }
            // Keeps the completion tip on screen for two seconds before hiding the panel; this
            // blocks the thread that raised ConvertSucceed.
            System.Threading.Thread.Sleep(2000);
            this.imageConvertPanel.SetVisiable(false);
        }
    }
}
