using System;

namespace MediaPlaylistCreator.Helpers
{
    public static class StringUtils
    {
        /// <summary>
        /// Turns a URL's percent-escapes back into the characters they stand for, so
        /// "/tmp/My%20Book.zmp" gives "/tmp/My Book.zmp".
        /// </summary>
        public static string DecodeUrlComponents(string url)
        {
            return Uri.UnescapeDataString(url);
        }
    }
}
