/*
 * Runs the program's own Main on a thread of its own, so the main loop belongs to that thread, and
 * lets each test act on it from outside. Console output goes to a StringWriter, and the tests
 * search it for prompts and alerts. Answer fills standard input with the lines that the next
 * dialogs read. Do and Until hand work to the main loop and wait for it. Launch must come first,
 * and DisposeAsync takes the program back to its root page and ends it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using MediaPlaylistCreator.Mac;
using MediaPlaylistCreator.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace MediaPlaylistCreator.Tests
{
    /// <summary>
    /// Starts the program as its Main does and plays the user as the macOS renderer would: each
    /// action posted to the main loop, dialogs answered through standard input.
    /// </summary>
    public abstract class AppDriver : IAsyncLifetime
    {
        /// <summary>
        /// Runs once in the test process, before any test, so every test shares one app data folder
        /// under a new temporary directory.
        /// </summary>
        static AppDriver()
        {
            // The app data folder lies under it, apart from the user's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("app-data").FullName);
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test picks its files from a folder of
        /// its own.
        /// </summary>
        protected readonly string Temp = Directory.CreateTempSubdirectory("picked").FullName;
        readonly StringWriter output = new StringWriter();
        Thread program;

        protected string Output => output.ToString();
        protected static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;
        protected static Page CurrentPage => Navigation.CurrentPage;
        protected static AudiobookEditorPageViewModel Editor => (AudiobookEditorPageViewModel)CurrentPage.BindingContext;

        protected async Task Launch()
        {
            var previous = Application.Current;
            // Set before the thread starts, so the window line written at launch is caught too.
            Console.SetOut(output);
            // With no lines, any dialog shown before the test answers reads end of input and
            // cancels.
            Answer();
            program = new Thread(() => typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
            program.Start();
            // previous is the Application of an earlier launch in this process, so a relaunch
            // waits for the new one. IsPlatformEnabled turns true once LoadApplication has
            // rendered the main page. The 5000 counts only the 20 ms delays, so the loop runs at
            // most about 250 rounds.
            for (var waited = 0; Application.Current == previous || Application.Current.MainPage?.IsPlatformEnabled != true; waited += 20)
            {
                Assert.True(waited < 5000, "the program did not start");
                await Task.Delay(20);
            }
        }

        /// <summary>The lines that the next dialogs read, one each; after them each reads end of input.</summary>
        protected static void Answer(params string[] lines) => Console.SetIn(new StringReader(string.Join("\n", lines)));

        /// <summary>Runs on the main loop; fails when the loop does not take it within 5 s.</summary>
        protected static Task Do(Action action) => Device.InvokeOnMainThreadAsync(action).WaitAsync(TimeSpan.FromSeconds(5));

        /// <summary>
        /// Raises Clicked and runs the button's command on the main loop, as a press would.
        /// </summary>
        protected static Task Click(Button button) => Do(() => ((IButtonController)button).SendClicked());

        /// <summary>
        /// First throws when no button on the current page has that text, which fails the test.
        /// </summary>
        protected static Button ButtonOf(string text) => CurrentPage.Descendants().OfType<Button>().First(button => button.Text == text);

        protected static T ViewOf<T>() where T : Element => CurrentPage.Descendants().OfType<T>().First();

        protected static async Task Until(Func<bool> condition)
        {
            // The condition runs on the main loop, so it reads the pages between the program's
            // actions. Each check may take up to 5 s, and the 5000 counts only the waits between
            // checks.
            for (var waited = 0; !await Device.InvokeOnMainThreadAsync(condition).WaitAsync(TimeSpan.FromSeconds(5)); waited += 20)
            {
                Assert.True(waited < 5000, "timed out");
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// Terminate stops the loop only when the app delegate replies Now, so Quit can return
        /// while the program keeps running.
        /// </summary>
        protected static Task Quit() => Do(() => NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication));

        /// <summary>
        /// False when the program thread is still alive after 5 s.
        /// </summary>
        protected bool Ended() => program.Join(5000);

        protected string MakeFile(string name)
        {
            // name may hold folders, such as my folder/other.mp3, which are made first. The file's
            // text is its own name, so a copy shows which file it came from.
            var path = Path.Combine(Temp, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, name);
            return path;
        }

        /// <summary>An archive laid out as the program saves one, its data from the program's own model.</summary>
        protected string MakeArchive(string name, string title)
        {
            // Built in a made folder and zipped from that folder, so every entry starts with
            // AudioPayload/. The folder is then removed, and only the archive stays in Temp.
            var payload = Path.Combine(Temp, "made", "AudioPayload");
            var document = new AudiobookDocument();
            document.CurrentPlaylist.Title = title;
            document.CurrentPlaylist.Cover = "c.png";
            document.CurrentPlaylist.Items.Add(new MediaPlaylistItem(1, "One", "T1", "R1", "one.mp3"));
            Directory.CreateDirectory(Path.Combine(payload, "audio"));
            Directory.CreateDirectory(Path.Combine(payload, "images"));
            File.WriteAllText(Path.Combine(payload, "data.json"), JsonConvert.SerializeObject(document));
            File.WriteAllText(Path.Combine(payload, "audio", "one.mp3"), "mp3");
            File.WriteAllText(Path.Combine(payload, "images", "c.png"), "png");
            var archive = Path.Combine(Temp, name);
            ZipFile.CreateFromDirectory(Path.GetDirectoryName(payload), archive);
            Directory.Delete(Path.GetDirectoryName(payload), true);
            return archive;
        }

        protected static string[] EntriesOf(string archive)
        {
            using var zip = ZipFile.OpenRead(archive);
            return zip.Entries.Select(entry => entry.FullName).ToArray();
        }

        protected static JObject DataOf(string archive)
        {
            using var zip = ZipFile.OpenRead(archive);
            using var reader = new StreamReader(zip.GetEntry("AudioPayload/data.json").Open());
            return JObject.Parse(reader.ReadToEnd());
        }

        public Task InitializeAsync() => Task.CompletedTask;

        public async Task DisposeAsync()
        {
            // Going back to the root first lets Terminate end the program without the quit
            // question that the editor asks. Both steps run in one posted action, so nothing runs
            // between them.
            if (program?.IsAlive == true)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await Navigation.PopToRootAsync();
                    NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
                });
                program.Join(5000);
            }
            // Gives the console back to standard output; the next Launch replaces it again.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }
    }
}
