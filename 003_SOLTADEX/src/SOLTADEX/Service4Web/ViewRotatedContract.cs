namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// View发生旋转。
    /// </summary>
    public class ViewRotatedContract : ViewBaseContract
    {
        /// <summary>
        /// 旋转角度
        /// </summary>
        public RotateAngle RotationAngle { get; set; }
    }
}
