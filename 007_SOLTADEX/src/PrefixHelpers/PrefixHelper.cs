/*
 * Adds, detects and removes a fixed text prefix. Null or empty input passes the check, while
 * stripping and adding both return null for it.
 */
using System;

namespace PrefixHelpers
{
    /// <summary>
    /// 前缀处理
    /// </summary>
    internal static class PrefixHelper
    {
        private const string Prefix = "PREFIX";

        /// <summary>
        /// 是否为空或以前缀开头
        /// </summary>
        public static bool IsEmptyOrPrefixed(string text)
        {
            // StartsWith with a string argument uses a culture-sensitive comparison.
            return string.IsNullOrEmpty(text) || text.StartsWith(Prefix);
        }

        /// <summary>
        /// 去掉前缀。为空或不以前缀开头时返回null
        /// </summary>
        public static string StripPrefix(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.StartsWith(Prefix))
            {
                return null;
            }
            // Example: "PREFIXabc" gives "abc", and the prefix alone gives an empty string.
            return text.Substring(Prefix.Length);
        }

        /// <summary>
        /// 加上前缀。为空时返回null
        /// </summary>
        public static string AddPrefix(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return Prefix + text;
        }
    }
}
