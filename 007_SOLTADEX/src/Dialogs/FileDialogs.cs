/*
 * Wraps the CPF open and save dialogs in static helpers that return the dialog's task. The open
 * dialog allows a single selection, and either dialog can take an optional title, extension filter
 * or suggested name. A failure while setting up shows its message in a box and yields null.
 */
using System;
using CPF.Controls;
using ESBasic.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dialogs
{
    internal class FileDialogs
    {
        
        public static Task<string[]> PickFiles(Window view, string txt, string[] filterExtArray)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.AllowMultiple = false;

                if (filterExtArray != null)
                {
                    FileDialogFilter filter = new FileDialogFilter() { Name = "文件过滤" };
                    // The extensions are joined into one filter entry, with ";" passed as the
                    // separator.
                    string extStr = ESBasic.Helpers.StringHelper.ContactString<string>(";", filterExtArray);
                    filter.Extensions = extStr;
                    dialog.Filters = new List<FileDialogFilter>() { filter };
                }

                if (!string.IsNullOrEmpty(txt))
                    dialog.Title = txt;
                // Only exceptions thrown before this returns reach the catch; a fault inside the
                // task goes to whoever awaits it.
                return dialog.ShowAsync(view);
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            // On failure callers get null instead of a task, so they must check for it before
            // awaiting.
            return null;
        }

        public static Task<string> PickSaveFile(Window view, string txt, string fileName = null)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                if (!string.IsNullOrEmpty(txt))
                    dialog.Title = txt;

                if (!string.IsNullOrEmpty(fileName))
                {
                    fileName = ESBasic.Helpers.FileHelper.GetFileNameNoPath(fileName);
                    dialog.InitialFileName = fileName;
                }

                return dialog.ShowAsync(view);
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            return null;
        }
    }
}
