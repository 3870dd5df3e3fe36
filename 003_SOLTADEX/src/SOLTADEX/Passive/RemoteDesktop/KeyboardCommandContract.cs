namespace SOLTADEX.Passive.RemoteDesktop
{
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json;

    /// <summary>
    /// 键盘命令。
    /// </summary>
    public class KeyboardCommandContract
    {
        private bool _down;
        private int _virtualKeyValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyboardCommandContract()
        {
        }

        /// <summary>
        /// The key value is stored without any range check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyboardCommandContract(bool _down, int _keyValue)
        {
            this._down = _down;
            this._virtualKeyValue = _keyValue;
        }

        public bool Down
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _down; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _down = value; }
        }

        /// <summary>
        /// This is the key value sent to the remote side; the stored field is named as a virtual
        /// key value.
        /// </summary>
        public int KeyValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _virtualKeyValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _virtualKeyValue = value; }
        }
    }
}
