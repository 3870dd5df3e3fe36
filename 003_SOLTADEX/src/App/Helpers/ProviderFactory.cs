namespace App.Helpers
{
	/// <summary>
	/// Entry points for media objects. The provider and channel are built from options, while the
	/// session and context take none.
	/// </summary>
	internal static class ProviderFactory
	{
		public static MediaProvider CreateProvider(ProviderOptions options)
		{
			return null;
		}

        public static MediaChannel CreateChannel(ProviderOptions options)
        {
            return null;
        }

        public static MediaSession CreateSession()
        {
            return null;
        }

        public static MediaContext CreateContext()
        {
            return null;
        }

        /// <summary>
        /// Resets shared state once, before the first Create call can run.
        /// </summary>
        static ProviderFactory()
		{
			ProviderFactory.ResetState();
		}

        internal static bool IsSupported() { return true; }

        internal static bool IsAvailable() { return true; }

        internal static void ResetState() { }
    }
}
