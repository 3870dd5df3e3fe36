using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace Processes
{
    /// <summary>
    /// 进程执行辅助类
    /// </summary>
    internal class ProcessRunner
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _fileName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _arguments;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _workingDirectory;

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFileName()
        {
            return _fileName;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFileName(string value)
        {
            _fileName = value;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetArguments()
        {
            return _arguments;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SetArguments(string value)
        {
            _arguments = value;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWorkingDirectory()
        {
            return _workingDirectory;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWorkingDirectory(string value)
        {
            _workingDirectory = value;
        }
		
		/// <summary>
		/// waitTime is in milliseconds. The process is disposed when the using block exits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string Run(int waitTime=10000)
        {
            string outStr = "";
            using (Process p = new Process())
            {
                p.StartInfo.FileName = GetFileName();
                // Standard output can only be redirected when shell execution is off.
                p.StartInfo.UseShellExecute = false;//是否使用操作系统shell启动  
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.Arguments = GetArguments();
                p.StartInfo.WorkingDirectory = GetWorkingDirectory();
                p.Start();
                // The wait is bounded; output is read while waiting, and a process still
                // running after the wait is killed so that end of stream is reached.
                var outTask = p.StandardOutput.ReadToEndAsync();
                if (!p.WaitForExit(waitTime))
                {
                    try { p.Kill(); } catch (InvalidOperationException) { }
                }

                outStr = outTask.Result;
            }
            return outStr;
        }
    }
}
