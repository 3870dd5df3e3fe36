/*
 * Holds a process-wide tag, settable through SetCurrentTag, and maps it to a level from 0 to 3.
 */
using Resources;

namespace RuntimeConfiguration
{
    internal class RuntimeState
    {
        static internal string CurrentTag = ResourceDecoder.ReadEmbeddedString(812);
        public static void SetCurrentTag(string a)
        {
            RuntimeState.CurrentTag = a;
        }
        public static int GetTagLevel()
        {
            // A tag that matches none of the values gives 0, the same as the first match.
            int num = (ResourceDecoder.ReadEmbeddedString(21530) == RuntimeState.CurrentTag) ? 0 : ((ResourceDecoder.ReadEmbeddedString(812) == RuntimeState.CurrentTag) ? 1 : ((ResourceDecoder.ReadEmbeddedString(21556) == RuntimeState.CurrentTag) ? 2 : ((ResourceDecoder.ReadEmbeddedString(21584) == RuntimeState.CurrentTag) ? 3 : 0)));
            return num;
        }
    }
}
