/*
 * Holds one process-wide set of three integer server settings, each kept at zero or above. The
 * static constructor calls Startup2.Bootstrap.au4M2jFindF9T and then creates the single instance,
 * which GetInstance returns. Each setter clamps negative input to 0, so setting -5 stores 0, while
 * zero and positive values are stored unchanged. All three start at 0.
 */
using System.Runtime.CompilerServices;

namespace SOLTADEX.Server
{
    public class ServerAdvancedOptions
    {
        /// <summary>
        /// Created once in the static constructor, so every GetInstance call returns the same
        /// object.
        /// </summary>
        private static ServerAdvancedOptions instance;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ServerAdvancedOptions()
        {
            // Runs on first use of the type, before the instance exists.
            Startup2.Bootstrap.au4M2jFindF9T();
            ServerAdvancedOptions.instance = new ServerAdvancedOptions();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal static ServerAdvancedOptions GetInstance()
        {
            return ServerAdvancedOptions.instance;
        }

        /// <summary>
        /// Backing fields, written only by the setters below, so they never hold a negative value.
        /// </summary>
        private int unCompletedCount4DiscardVideoFrame;
        private int unCompletedCount4DiscardAudioFrame;
        private int unCompletedCount4DiscardDesktopFrame;
        public int UnCompletedCount4DiscardVideoFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return unCompletedCount4DiscardVideoFrame;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Negative input is clamped to zero rather than rejected with an exception.
                if (value < 0)
                {
                    value = 0;
                }
                unCompletedCount4DiscardVideoFrame = value;
            }
        }

        public int UnCompletedCount4DiscardAudioFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return unCompletedCount4DiscardAudioFrame;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                unCompletedCount4DiscardAudioFrame = value;
            }
        }

        public int UnCompletedCount4DiscardDesktopFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return unCompletedCount4DiscardDesktopFrame;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                unCompletedCount4DiscardDesktopFrame = value;
            }
        }
    }
}
