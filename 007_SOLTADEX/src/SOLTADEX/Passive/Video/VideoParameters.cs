using System.Drawing;

namespace SOLTADEX.Passive.Video
{
    /// <summary>
    /// 视频在最近一秒的实时参数：尺寸、帧数、质量和字节数。
    /// </summary>
    public class VideoParameters
    {
        public VideoParameters(Size videoSize, int frameRate, int quality, int bytesInLastSecond)
        {
            this.VideoSize = videoSize;
            this.FrameRate = frameRate;
            this.Quality = quality;
            this.BytesInLastSecond = bytesInLastSecond;
        }

        public Size VideoSize { get; private set; }

        public int FrameRate { get; private set; }

        public int Quality { get; private set; }

        public int BytesInLastSecond { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}x{1}  {2} fps  Q{3}  {4} kbps", this.VideoSize.Width, this.VideoSize.Height, this.FrameRate, this.Quality, this.BytesInLastSecond * 8 / 1000);
        }
    }
}
