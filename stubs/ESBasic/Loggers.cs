// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.IO;

namespace ESBasic.Loggers
{
    public enum ErrorLevel
    {
        Standard = 0,
        High
    }

    public enum LogLevel
    {
        Debug = 0,
        Info,
        Warn,
        Error
    }

    public interface IAgileLogger
    {
        void Log(Exception ee, string location, ErrorLevel level);
        void Log(string errorType, string msg, string location, ErrorLevel level);
        void LogWithTime(string msg);
        bool Enabled { get; set; }
    }

    /// <summary>Records who did what from where.</summary>
    public interface ISecurityLogger
    {
        void Log(string userID, string address, string action, string remark);
    }

    /// <summary>A logger that writes nothing.</summary>
    public class EmptyAgileLogger : IAgileLogger
    {
        public bool Enabled { get; set; }
        public void Log(Exception ee, string location, ErrorLevel level) { }
        public void Log(string errorType, string msg, string location, ErrorLevel level) { }
        public void LogWithTime(string msg) { }
    }

    /// <summary>Appends each entry, with its time, to a text file.</summary>
    public class FileAgileLogger : IAgileLogger, IDisposable
    {
        private readonly object locker = new object();
        private string filePath;
        private bool enabled = true;

        public FileAgileLogger(string filePath)
        {
            this.filePath = filePath;
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public void Dispose()
        {
            this.enabled = false;
        }

        public string FilePath
        {
            get { return this.filePath; }
        }

        /// <summary>Once the file has reached this many bytes, it is set aside and a new one begun (0: never).</summary>
        public long MaxLength4ChangeFile { get; set; }

        public void Log(Exception ee, string location, ErrorLevel level)
        {
            this.LogWithTime(string.Format("{0} [{1}] {2}", location, level, ee));
        }

        public void Log(string errorType, string msg, string location, ErrorLevel level)
        {
            this.LogWithTime(string.Format("{0} [{1}] {2}: {3}", location, level, errorType, msg));
        }

        public void LogWithTime(string msg)
        {
            if (!this.enabled)
            {
                return;
            }
            lock (this.locker)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(this.filePath));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (this.MaxLength4ChangeFile > 0 && File.Exists(this.filePath) && new FileInfo(this.filePath).Length >= this.MaxLength4ChangeFile)
                {
                    File.Move(this.filePath, this.filePath + "." + DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                }
                File.AppendAllText(this.filePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " : " + msg + Environment.NewLine);
            }
        }
    }

    /// <summary>Logs into a folder: errors and timed entries to one file, and one file per log level.</summary>
    public class LogPool : IAgileLogger
    {
        private readonly string folder;
        private readonly FileAgileLogger mainLogger;
        private readonly System.Collections.Generic.Dictionary<LogLevel, FileAgileLogger> levelLoggers = new System.Collections.Generic.Dictionary<LogLevel, FileAgileLogger>();

        public LogPool(string folder)
        {
            this.folder = folder;
            this.mainLogger = new FileAgileLogger(Path.Combine(folder, "Log.txt"));
        }

        public bool Enabled
        {
            get { return this.mainLogger.Enabled; }
            set { this.mainLogger.Enabled = value; }
        }

        public void Log(Exception ee, string location, ErrorLevel level)
        {
            this.mainLogger.Log(ee, location, level);
        }

        public void Log(string errorType, string msg, string location, ErrorLevel level)
        {
            this.mainLogger.Log(errorType, msg, location, level);
        }

        public void LogWithTime(string msg)
        {
            this.mainLogger.LogWithTime(msg);
        }

        public void L(LogLevel level, string msg)
        {
            FileAgileLogger logger;
            lock (this.levelLoggers)
            {
                if (!this.levelLoggers.TryGetValue(level, out logger))
                {
                    logger = new FileAgileLogger(Path.Combine(this.folder, level + ".txt"));
                    logger.Enabled = this.Enabled;
                    this.levelLoggers.Add(level, logger);
                }
            }
            logger.LogWithTime(msg);
        }
    }
}
