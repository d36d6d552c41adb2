using MediaPlaylistCreator;
using CoreGraphics;
using Foundation;
using AppKit;
using System.IO;

namespace MediaPlaylistCreator.Helpers
{
    public static class Utility
    {
        /// <summary>
        /// Empties the folder but keeps the folder itself. A missing folder is a no-op. Deletion
        /// failures propagate.
        /// </summary>
        public static void ClearAppDataDirectory(string payloadFinal)
        {
            if (!Directory.Exists(payloadFinal))
            {
                return;
            }

            DirectoryInfo payload = new DirectoryInfo(payloadFinal);

            foreach (FileInfo file in payload.GetFiles())
            {
                file.Delete();
            }

            foreach (DirectoryInfo subDirectory in payload.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }
    }
}
