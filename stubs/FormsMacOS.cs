// Stand-in for Xamarin.Forms.Platform.macOS (not Xamarin's code): it runs the real Xamarin.Forms
// pages on the main loop and draws nothing. Alerts are asked on the console: title, message and
// buttons on standard output, the answer as one line of standard input (the accept label for yes).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.MacOS;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only writes a line in this stub, where the macOS platform shows the main window at this
    /// point.
    /// </summary>
    public static class Forms
    {
        // MessagingCenter holds its subscribers weakly, so this one is kept here.
        static readonly object alertSubscriber = new object();
        static bool initialized;

        public static void Init()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Device.PlatformServices = new MacPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[{alert.Title}] {alert.Message} ({string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(button => button != null))}):");
                var answer = Console.In.ReadLine();
                alert.SetResult(answer != null && answer == alert.Accept);
            });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Animations finish at once: nothing is drawn between their first and last step.</summary>
    sealed class StillTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    sealed class MacPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainLoop.IsMainThread;
        public string RuntimePlatform => Device.macOS;
        /// <summary>
        /// Always dark in this stub, where the macOS platform reports the system's current light or
        /// dark appearance.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public Ticker CreateTicker() => new StillTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(state => MainLoop.Post(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Points of the macOS system font, 13 by default.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro or NamedSize.Caption => 9,
            NamedSize.Small => 11,
            NamedSize.Large or NamedSize.Title => 20,
            NamedSize.Header or NamedSize.Subtitle => 16,
            _ => 13,
        };

        /// <summary>
        /// Gives an empty size request in this stub, where the macOS platform measures the native
        /// view, so layouts get no natural sizes from it.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public string GetHash(string input) => throw new NotSupportedException("GetHash");
        /// <summary>
        /// Throws in this stub, where the macOS platform returns the MD5 hash of the input.
        /// </summary>
        public string GetMD5Hash(string input) => throw new NotSupportedException("GetMD5Hash");
        public Color GetNamedColor(string name) => throw new NotSupportedException("GetNamedColor");
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("GetStreamAsync");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("GetUserStoreForApplication");
        public void OpenUriAction(Uri uri) => throw new NotSupportedException("OpenUriAction");
        public void QuitApplication() => throw new NotSupportedException("QuitApplication");
    }
}

namespace Xamarin.Forms.Platform.MacOS
{
    public abstract class FormsApplicationDelegate : NSApplicationDelegate
    {
        Application application;

        public abstract NSWindow MainWindow { get; }

        /// <summary>
        /// As the platform does when it renders an element, each element of the page tree, now
        /// and later, is enabled, and an Entry gets the renderer registered for it.
        /// </summary>
        public void LoadApplication(Application application)
        {
            this.application = application;
            application.DescendantAdded += (sender, e) => Render(e.Element);
            Render(application.MainPage);
            foreach (var element in application.MainPage.Descendants())
            {
                Render(element);
            }
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
            var frame = MainWindow.Frame;
            var page = application.MainPage as NavigationPage;
            Console.WriteLine($"Window \"{MainWindow.Title}\" at {frame.X},{frame.Y} {frame.Width}x{frame.Height} shows {application.MainPage.GetType().Name}({page?.CurrentPage.GetType().Name})");
            application.SendStart();
        }

        static void Render(Element element)
        {
            if (element is VisualElement visualElement)
            {
                visualElement.IsPlatformEnabled = true;
            }
            // Only an Entry gets a renderer here, where the macOS platform makes one for every
            // visual element; any other element only gets IsPlatformEnabled set.
            if (element is Entry entry && Registrar.Registered.GetHandlerForObject<EntryRenderer>(entry) is EntryRenderer renderer)
            {
                Platform.Renderers.Add(entry, renderer);
                renderer.SetElement(entry);
            }
        }
    }

    public static class Platform
    {
        internal static readonly ConditionalWeakTable<VisualElement, IRegisterable> Renderers = new ConditionalWeakTable<VisualElement, IRegisterable>();

        public static IRegisterable GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Its native control is a bordered NSTextField, made when it gets an element.</summary>
    public class EntryRenderer : IRegisterable
    {
        public Entry Element { get; private set; }
        public NSTextField Control { get; private set; }

        public void SetElement(Entry element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<Entry>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement != null && Control == null)
            {
                Control = new NSTextField { Bordered = true };
            }
        }
    }
}
