/*
 * Start page with two ways into the editor page: a new document or a file picked from disk. Each
 * button handler first plays a short press animation on the sender. Opening asks the file picker
 * for a path, builds a MainPage from it, and shows an alert instead of navigating if that
 * constructor throws.
 */
using System;
using MediaPlaylistCreator.Services;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.IO;

namespace MediaPlaylistCreator.View
{
    public partial class StartPage : ContentPage
    {

        public StartPage()
        {
            InitializeComponent();
        }

        async void Button_Create_New(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            btn.BackgroundColor = Color.FromHex("#7d1942");
            await btn.ScaleTo(0.9, 50);

            // PushAsync is not awaited, so the colour restore, scale-back and app-data directory
            // check below run while the push is still under way.
            Navigation.PushAsync(new MainPage());

            await Task.Delay(100);
            btn.BackgroundColor = Color.FromHex("#FB3385");
            await btn.ScaleTo(1, 100);

            FileService.CheckAppDataDirectory();

        }

        async void Button_OpenExisting(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            await btn.ScaleTo(0.9, 50);
            await Task.Delay(100);
            await btn.ScaleTo(1, 100);



            var filePath = await SelectFileAsync();
            // A null path (no FileData returned) or an empty one ends the handler without
            // navigating.
            if (String.IsNullOrEmpty(filePath))
                return;



            MainPage editorView;
            try
            {
                editorView = new MainPage( filePath);

            }
            catch (Exception)
            {
                // Only the file name, not the full path, appears in the alert.
                await DisplayAlert("Error opening document", "Sorry, an unexpected error occurred while trying to open document \"" + Path.GetFileName( filePath) + "\"", "OK");
                return;
            }
                

            await Navigation.PushAsync(editorView);
        }

        private async Task<string> SelectFileAsync()
        {
            string[] fileTypes = null;

            // Only macOS gets an extension filter, limited to zmp and zip; other platforms pass
            // null.
            if (Device.RuntimePlatform == Device.macOS) {

                fileTypes = new string[] { "zmp", "zip" };

            }

            var filePicker = CrossFilePicker.Current;
            FileData file = await filePicker.PickFile(fileTypes);

            Console.WriteLine( file?.FilePath);

            // The null-conditional yields null when the picker returns no file.
            return file?.FilePath;

        }
    }

}
