namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// 麦克风响应合同
    /// </summary>
    public class MicResponseContract
    {
        //Field
        private bool outputAudio;
        
        /// <summary>
        /// construct function.
        /// </summary>
        public MicResponseContract()
        {
        }


        /// <summary>
        /// 麦克风应答音频
        /// </summary>
        /// <value>The output audio.</value>
        public bool OutputAudio
        {
            // Defaults to false until set.
            get
            {
                return this.outputAudio;
            }
            // Plain stored flag; setting it has no other effect here.
            set
            {
                this.outputAudio = value;
            }
        }
    }
}
