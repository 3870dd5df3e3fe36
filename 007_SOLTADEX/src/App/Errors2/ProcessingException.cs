using System;

namespace App.Errors2
{
    #if DEBUG
    public class ProcessingException : Exception
    #else
    internal class ProcessingException : Exception
    #endif 
    {
        public ProcessingException() : base() { }
        public ProcessingException(string message) : base(message) { }
    }
}
