// Stand-in for Xamarin.Mac's AppKit (not Apple's or Xamarin's code): only the members that the
// app calls. Nothing is drawn. NSApplication.Main runs the one main loop; the save panel is asked
// on the console: its title on standard output, the path as one line of standard input.
using System;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public enum NSApplicationTerminateReply
    {
        Cancel,
        Now,
    }

    [Flags]
    public enum NSWindowStyle
    {
        Titled = 1,
        Closable = 2,
        Miniaturizable = 4,
        Resizable = 8,
        FullSizeContentView = 1 << 15,
    }

    public enum NSBackingStore
    {
        Buffered = 2,
    }

    public enum NSWindowTitleVisibility
    {
        Visible,
        Hidden,
    }

    public class NSApplication : NSObject
    {
        public static NSApplication SharedApplication { get; private set; }

        public NSApplicationDelegate Delegate { get; set; }

        public static void Init()
        {
            SharedApplication ??= new NSApplication();
        }

        /// <summary>
        /// Runs the main loop on this thread until Terminate succeeds. Ctrl-C asks for Terminate,
        /// as Cmd-Q does.
        /// </summary>
        public static void Main(string[] args)
        {
            ConsoleCancelEventHandler quit = (sender, e) =>
            {
                e.Cancel = true;
                MainLoop.Post(() => SharedApplication.Terminate(SharedApplication));
            };
            Console.CancelKeyPress += quit;
            MainLoop.Run(() => SharedApplication.Delegate.DidFinishLaunching(new NSNotification()));
            Console.CancelKeyPress -= quit;
        }

        public void Terminate(NSObject sender)
        {
            if (Delegate.ApplicationShouldTerminate(this) == NSApplicationTerminateReply.Now)
            {
                MainLoop.Stop();
            }
        }
    }

    public abstract class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) => NSApplicationTerminateReply.Now;

        public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
    }

    public class NSAppearance : NSObject
    {
        public static NSString NameAqua { get; } = new NSString("NSAppearanceNameAqua");
        public static NSString NameDarkAqua { get; } = new NSString("NSAppearanceNameDarkAqua");

        public static NSAppearance GetAppearance(NSString name) => new NSAppearance();
    }

    public class NSScreen : NSObject
    {
        /// <summary>A 1440x875 screen at 0,0.</summary>
        public static NSScreen MainScreen { get; } = new NSScreen();

        public CGRect VisibleFrame => new CGRect(0, 0, 1440, 875);
    }

    public class NSWindow : NSObject
    {
        public NSWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation)
        {
            Frame = contentRect;
            StyleMask = aStyle;
        }

        public CGRect Frame { get; }
        public NSAppearance Appearance { get; set; }
        public string Title { get; set; }
        public NSWindowTitleVisibility TitleVisibility { get; set; }
        public CGSize MinSize { get; set; }
        public NSWindowStyle StyleMask { get; set; }
        public bool TitlebarAppearsTransparent { get; set; }
        public Func<NSObject, bool> WindowShouldClose { get; set; }
    }

    public class NSViewController : NSObject
    {
        public NSViewController(IntPtr handle)
        {
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual NSObject RepresentedObject { get; set; }
    }

    public class NSTextField : NSObject
    {
        public bool Bordered { get; set; }
    }

    public class NSSavePanel : NSObject
    {
        public string Title { get; set; }
        public string[] AllowedFileTypes { get; set; }
        public NSUrl Url { get; private set; }

        /// <summary>
        /// Calls back with 1 and the file URL of the typed path, the first allowed type added
        /// when it has none of them; an empty line or end of input calls back with 0.
        /// </summary>
        public void BeginSheet(NSWindow window, Action<nint> onEnded)
        {
            Console.WriteLine($"[{Title}] path to save (.{string.Join(", .", AllowedFileTypes)}), empty to cancel:");
            var path = Console.In.ReadLine();
            if (string.IsNullOrEmpty(path))
            {
                onEnded(0);
                return;
            }
            path = Path.GetFullPath(path);
            if (!AllowedFileTypes.Any(type => path.EndsWith("." + type)))
            {
                path += "." + AllowedFileTypes[0];
            }
            Url = new NSUrl(new Uri(path).AbsoluteUri);
            onEnded(1);
        }
    }
}
