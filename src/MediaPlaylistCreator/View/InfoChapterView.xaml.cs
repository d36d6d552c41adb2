/*
 * Lets the user pick an audio file, copies it into the app data's audio payload folder and stores
 * the copied file's name on the view model's selected item. The button handler plays a short press
 * animation, limits the picker to mp3 on macOS and calls PickFile. It assigns a name only when one
 * comes back, and any exception shows an error alert.
 */
using MediaPlaylistCreator.Services;
using MediaPlaylistCreator.ViewModel;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MediaPlaylistCreator.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoChapterView : ContentView
    {
        public AudiobookEditorPageViewModel ViewModel => BindingContext as AudiobookEditorPageViewModel;

        public InfoChapterView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        private async void ButtonSelection_Clicked(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            await btn.ScaleTo(0.9, 50);
            await Task.Delay(100);
            await btn.ScaleTo(1, 100);

            // Importing a file to the app and putting it into the payload to create
            try
            {
                string[] fileTypes = null;
                
                if (Device.RuntimePlatform == Device.macOS)
                    fileTypes = new string[] { "public.mp3" };
                

                var result = await PickFile(fileTypes);

                // A null result means the pick was cancelled, the path held a space or the source
                // file was missing, so the selected item keeps its current audio.
                if (string.IsNullOrEmpty(result)) return;

                ViewModel.SelectedItem.Audio = result;  
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("ERROR", "Error importing audio", "OK");
            }
        }

        public async Task<string> PickFile(string[] fileTypes)
        {
            var result = await CrossFilePicker.Current.PickFile(fileTypes);

            if (result == null) return null;

            var originPath = result.FilePath;

            // The whole origin path is checked, so a space in any folder name also rejects the
            // file.
            if (originPath.Contains(" "))
            {
                await Application.Current.MainPage.DisplayAlert("ERROR", "The mp3 filename cannot contain a space", "OK");
                return null;
            }

            var storePath = System.IO.Path.Combine(
                App.GetAppDataDirectory(),
                "AudioPayloads/AudioPayload/audio/",
                System.IO.Path.GetFileName(originPath)
            );

            if (!System.IO.File.Exists(originPath))
            {
                return null;
            }

            // Name collisions get a counter suffix that starts at 2. For example, if song.mp3
            // exists, song_2.mp3 is tried, then song_3.mp3, until a free name is found.
            if (System.IO.File.Exists(storePath))
            {
                string directory = System.IO.Path.GetDirectoryName(storePath);
                string filenameNoExtension = System.IO.Path.GetFileNameWithoutExtension(storePath);
                string extension = System.IO.Path.GetExtension(storePath);
                int i = 1;

                do
                {
                    i++;
                    storePath = System.IO.Path.Combine(directory, string.Format("{0}_{1}{2}", filenameNoExtension, i, extension));

                } while (System.IO.File.Exists(storePath));
            }

            System.IO.File.Copy(originPath, storePath);

            // Only the file name is returned, so callers hold a name relative to the audio folder.
            return System.IO.Path.GetFileName(storePath);
        }
    }




}
