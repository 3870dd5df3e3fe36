using System.Runtime.CompilerServices;


namespace Session
{
    static class SessionState
    {
		/// <summary>
		/// Returned unchanged by GetStatus.
		/// </summary>
		static lbvpGH5Q7OEmTNlAECv.oKTiJM5RiZumfdfCxmF _status;

        internal static string ProductId;
        internal static string ProductSecret;
        internal static string ServerUrl;

        /// <summary>
        /// ‘自由用户’的用户名
        /// </summary>
        public static string FreeUser
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "自由用户";}
        }

        /// <summary>
        /// Overwrites the defaults set in the static constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Configure(string productId, string productSecret)
        {
            ProductId = productId;
            ProductSecret = productSecret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static lbvpGH5Q7OEmTNlAECv.oKTiJM5RiZumfdfCxmF GetStatus()
        {
            return _status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetServerUrl(string url)
        {
            ServerUrl = url;
        }

        /// <summary>
        /// Until Configure or SetServerUrl runs, ProductId and ServerUrl hold the same text that
        /// FreeUser returns, and ProductSecret is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SessionState()
        {
			ProductId = "自由用户";
			ProductSecret = "";
			ServerUrl = "自由用户";
		}
    }
}
