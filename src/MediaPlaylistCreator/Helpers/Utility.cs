/*
 * Empties a directory but keeps the directory itself: it deletes each file directly inside, then
 * each subdirectory with all its contents; a path that does not exist is left alone.
 */
using MediaPlaylistCreator;
using CoreGraphics;
using Foundation;
using AppKit;
using System.IO;

namespace MediaPlaylistCreator.Helpers
{
    public static class Utility
    {
        public static void ClearAppDataDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            DirectoryInfo directory = new DirectoryInfo(directoryPath);

            foreach (FileInfo file in directory.GetFiles())
            {
                file.Delete();
            }

            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                // Passing true removes the subdirectory's whole tree.
                subDirectory.Delete(true);
            }
        }
    }
}
