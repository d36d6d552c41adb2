using System.IO;
using MediaPlaylistCreator.Helpers;
using MediaPlaylistCreator.Services;
using MediaPlaylistCreator.View;
using MediaPlaylistCreator.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MediaPlaylistCreator
{
    public partial class App : Application
    {
        public App()
        {
            // Must run first so the XAML style resources exist before any page is built.
            InitializeComponent();

            // Clear the application data directory
            Utility.ClearAppDataDirectory(GetAppDataDirectory());

            // Create application directories
            FileService.CheckAppDataDirectory();

            // Runs only after the data folder is cleared and recreated, so the start page never
            // sees stale files.
            MainPage = new NavigationPage(new StartPage());
        }

        public static string GetAppDataDirectory()
        {
            // The package name keeps this app's data apart from other apps sharing the base
            // folder.
            return Path.Combine(
            FileSystem.AppDataDirectory,
            "Application Support",
            AppInfo.PackageName
            );
        }

        protected override void OnStart()
        {
        }

        /// <summary>
        /// Recreates the data folder if it went missing while the app was running.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps

            FileService.CheckAppDataDirectory(); // Check or create the AppData directory
        }

        protected override void OnResume()
        {
            // Handle when your app resumes

            FileService.CheckAppDataDirectory(); // Check or create the AppData directory
        }
    }
}
