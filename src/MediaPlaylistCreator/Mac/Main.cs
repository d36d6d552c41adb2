/*
 * Starts the macOS app and hosts the Xamarin.Forms UI in a custom window. Main initializes AppKit,
 * installs an AppDelegate and runs the event loop. The delegate's constructor builds a window
 * centered on the screen's visible area, and DidFinishLaunching then initializes Forms and loads
 * App into it. Closing the window and quitting the app both go through CanClose. CanClose allows
 * the action at once when only the root page is shown. Otherwise it asks the user and returns
 * false, then terminates later if the user confirms.
 */
using AppKit;
using Foundation;
using System;
using System.Linq;
using Xamarin.Forms;

namespace MediaPlaylistCreator.Mac
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
            NSApplication.SharedApplication.Delegate = new AppDelegate();
            NSApplication.Main(args);
        }
    }

    [Register("AppDelegate")]
    public class AppDelegate : Xamarin.Forms.Platform.MacOS.FormsApplicationDelegate
    {
        NSWindow window;
        public override NSWindow MainWindow => window;

        /// <summary>
        /// Set by the constructor so static code, such as the save panel, can reach the delegate
        /// and its MainWindow.
        /// </summary>
        public static AppDelegate Current { get; private set; }

        public AppDelegate()
        {
            Current = this;

            const NSWindowStyle style = NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable | NSWindowStyle.Titled;

            var visibleParentFrame = NSScreen.MainScreen.VisibleFrame;
            // The window is capped at 1100x650 but never larger than the visible area. A 1440x875
            // area gives 1100x650, and a 1024x740 area gives 1024x650.
            double width = Math.Min((double)visibleParentFrame.Width, 1100);
            double height = Math.Min((double)visibleParentFrame.Height, 650);
            // The origin is the area's center minus half the window size. With left 0 and width
            // 1440, x is 720 - 550 = 170.
            var centeredFrame = new CoreGraphics.CGRect((visibleParentFrame.Left + visibleParentFrame.Width / 2) - (width / 2), (visibleParentFrame.Top + visibleParentFrame.Height / 2) - (height / 2), width, height);

            window = new NSWindow(centeredFrame, style, NSBackingStore.Buffered, false);
            window.Appearance = NSAppearance.GetAppearance(NSAppearance.NameAqua);
            window.Title = NSBundle.MainBundle.InfoDictionary.ObjectForKey(new NSString("CFBundleDisplayName")).ToString();
            window.TitleVisibility = NSWindowTitleVisibility.Hidden;
            window.MinSize = new CoreGraphics.CGSize(1100f, 650f);
            window.StyleMask = style | NSWindowStyle.FullSizeContentView;
            window.TitlebarAppearsTransparent = true;
            window.Appearance = NSAppearance.GetAppearance(NSAppearance.NameDarkAqua);

            // Returning false keeps the window open while CanClose's confirmation alert is
            // pending.
            window.WindowShouldClose = (NSObject sender) =>
            {
                return CanClose();
            };
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
            // forms initialization
            Forms.Init();

            // Forms.Init must run before App is constructed and loaded.
            LoadApplication(new App());

            base.DidFinishLaunching(notification);
        }

        /// <summary>
        /// Quitting is cancelled whenever CanClose defers to the user; a confirmed alert calls
        /// Terminate again later.
        /// </summary>
        public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
        {
            if (!CanClose())
            {
                return NSApplicationTerminateReply.Cancel;
            }

            return NSApplicationTerminateReply.Now;
        }

        /// <summary>
        /// Closing the only window ends the app, so closing the window also ends up asking
        /// ApplicationShouldTerminate.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => true;

        

        /// <summary>
        /// A navigation stack of one or zero pages means nothing is open beyond the root, so
        /// closing is allowed. Otherwise it queues an alert on the main thread and returns false
        /// immediately, so the decision arrives later, not as this method's result.
        /// </summary>
        bool CanClose()
        {
            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count <= 1)
            {
                return true;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                // "Quit" yields true; "Review Changes" yields false and leaves the app running.
                var result = await (Xamarin.Forms.Application.Current.MainPage as NavigationPage).CurrentPage.DisplayAlert("Are you sure you want to quit?", "Your changes to the current document will be lost if not saved", "Quit", "Review Changes");
                if (result)
                {
                    // Popping to the root first makes the stack count 1, so the CanClose check run
                    // by this Terminate call returns true instead of prompting again.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync();
                    NSApplication.SharedApplication.Terminate(this);
                }
            });
            return false;

        }
    }

    /// <summary>
    /// Only forwards to the NSViewController base members and adds no behavior.
    /// </summary>
    public class ViewController : AppKit.NSViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public ViewController(IntPtr handle) : base(handle)
        {
        }


        #endregion

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
        }

        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }
    }
}
