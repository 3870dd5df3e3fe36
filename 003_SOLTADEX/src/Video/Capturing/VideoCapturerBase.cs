namespace Video.Capturing
{
    /// <summary>
    /// A capturer that stops its capture when disposed.
    /// </summary>
    internal abstract class VideoCapturerBase
    {
        public abstract void StopVideo();

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.StopVideo();
            }
        }
    }
}
