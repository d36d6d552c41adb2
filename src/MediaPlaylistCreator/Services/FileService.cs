/*
 * Handles file work for the macOS app. GetSaveAsPath attaches a save sheet to
 * AppDelegate.Current.MainWindow and turns its callback into a Task, so callers can await the
 * chosen path. The other methods manage the app data directory from App.GetAppDataDirectory:
 * creating the AudioPayloads/AudioPayload tree, or deleting everything under it. ShowFileOnDesktop
 * opens a file's containing folder.
 */
using Foundation;
using AppKit;
using MediaPlaylistCreator.Helpers;
using MediaPlaylistCreator.Mac;
using System;
using System.IO;
using System.Threading.Tasks;
namespace MediaPlaylistCreator.Services
{
    public static class FileService
    {
        public static Task<string> GetSaveAsPath()
        {
            var tcs = new TaskCompletionSource<string>();
            var dlg = new NSSavePanel();
            dlg.Title = "Save ZMP File";
            dlg.AllowedFileTypes = new string[] { "zmp" };

            dlg.BeginSheet(AppDelegate.Current.MainWindow, (result) =>
            {
                // A result of 0 means the user cancelled, so the task completes with null and
                // callers must check for it.
                if (result == 0)
                {
                    tcs.SetResult(null);
                    return;
                }
                var path = StringUtils.DecodeUrlComponents(dlg.Url.ToString().Substring(7));
                Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>
                {
                    tcs.SetResult(path);
                });
                
            });
            return tcs.Task;
        }

        // Opens the folder that contains the file at an absolute path.
        public static void ShowFileOnDesktop(string destFilePath)
        {
            try
            {
                string fileName = Path.GetFileName(destFilePath);
                // Removing the name leaves the folder, e.g. /a/b/list.zmp gives /a/b/; any error
                // is only written to the console.
                System.Diagnostics.Process.Start(destFilePath.Replace(fileName, ""));
            }
            catch (Exception e)
            {
                Console.WriteLine("Error :" + e);
            }
        }
        public static void CheckAppDataDirectory()
        {
            string path = Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload");
            // CreateDirectory also makes missing parents; audio and images are created only when
            // AudioPayload itself is new.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                Directory.CreateDirectory(path + "/audio");
                Directory.CreateDirectory(path + "/images");
            }
        }
        /// <summary>
        /// Deletes every file and subdirectory under the app data directory, but keeps the
        /// directory itself.
        /// </summary>
        public static void Clears()
        {
            DirectoryInfo directory = new DirectoryInfo(App.GetAppDataDirectory());

            foreach (FileInfo file in directory.GetFiles())
            {
                file.Delete();
            }

            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }
    }
}
