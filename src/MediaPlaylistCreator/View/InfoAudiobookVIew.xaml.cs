/*
 * Lets the user pick a cover image, shows its filename in the Cover label and copies it into the
 * app-data payload images folder. The button handler plays a press animation, limits the picker to
 * PNG only on macOS, and turns any exception from the pick or copy into an alert.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker;
using System.IO.Compression;
using Newtonsoft.Json;
using System.Linq;
using Xamarin.Forms;

namespace MediaPlaylistCreator.View
{
    public partial class InfoAudiobookVIew : ContentView
    {
        public InfoAudiobookVIew()
        {
            InitializeComponent();
        }

        private async void ButtonSelectionImage_Clicked(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            await btn.ScaleTo(0.9, 50);
            await Task.Delay(100);
            await btn.ScaleTo(1, 100);
            try
            {
                // Null leaves the picker unrestricted on every platform but macOS.
                string[] fileTypes = null;
                if(Device.RuntimePlatform == Device.macOS)
                {
                    fileTypes = new string[] { "public.png" };
                }
                await PickAndShow(fileTypes);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("ERROR", "Error opening png",
                              "OK");
            }
        }

        public async Task PickAndShow(string[] fileTypes)
        {
            var fileData = await CrossFilePicker.Current.PickFile(fileTypes);
            // A null result means the pick was cancelled, so nothing changes.
            if (fileData != null)
            {
                String path = fileData.FilePath;
                if (path.Contains(" "))
                {
                    await Application.Current.MainPage.DisplayAlert("ERROR", "The png filename cannot contain a space",
                                  "OK");
                    return;
                }

                // The label is set before the copy, so it shows the name even when the source file
                // is missing.
                Cover.Text = fileData.FileName;

                // The images folder must already exist, or File.Copy throws and the caller shows
                // its error alert.
                String targetPath = Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload/images/");

                if (File.Exists(path))
                {
                    // A cover already stored under that name is replaced by the chosen one.
                    File.Copy(path, Path.Combine(targetPath, fileData.FileName), true);
                }
            }
        }
    }
}
