// Stand-in for the two Xamarin.Essentials members that the app calls (not Xamarin's code): the
// served package throws NotImplementedInReferenceAssemblyException for both on this platform.
using System;
using Foundation;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
    }

    public static class AppInfo
    {
        public static string PackageName => NSBundle.MainBundle.InfoDictionary.ObjectForKey(new NSString("CFBundleIdentifier")).ToString();
    }
}
