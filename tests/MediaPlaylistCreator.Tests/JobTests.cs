/*
 * Plays through the whole program with AppDriver. Each test launches it, drives its pages with
 * clicks and entries on the main loop, and then checks the pages, the editor's view model, the
 * console output and the files under the app data folder. Answers are queued with Answer before
 * the click whose dialogs read them, one line per dialog in order. A last OK answers the alert the
 * program shows after an error or a save. New, Open and AddChapterWithAudio each wait for the page
 * or value their click brings, because a click returns before that work is done.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AudioPlaylistCreator.Mac;
using MediaPlaylistCreator.View;
using MediaPlaylistCreator.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;
using Xunit;

namespace MediaPlaylistCreator.Tests
{
    public class JobTests : AppDriver
    {
        /// <summary>
        /// The folder where the editor keeps the audio and images of the open document; launching
        /// makes it with both subfolders.
        /// </summary>
        static string Payload => Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload");

        async Task New()
        {
            await Click(ButtonOf("NEW"));
            // The click only starts the navigation, so this waits until the editor page is
            // current.
            await Until(() => CurrentPage is MainPage);
        }

        async Task Open(string archive)
        {
            // The file picker reads this line as the chosen path.
            Answer(archive);
            await Click(ButtonOf("OPEN..."));
            await Until(() => CurrentPage is MainPage);
        }

        async Task AddChapterWithAudio(string audio)
        {
            await Click(ButtonOf("Add Chapter"));
            // Selecting the new last chapter makes Select Audio apply to it.
            await Do(() => ViewOf<ListView>().SelectedItem = Editor.Items.Last());
            Answer(audio);
            await Click(ButtonOf("Select Audio"));
            // Audio changes only once the file has been copied, which ends the wait.
            await Until(() => Editor.SelectedItem.Audio != null);
        }

        [Fact]
        public async Task StartShowsTheStartPageInTheWindowOverAnEmptiedAppDataFolder()
        {
            Directory.CreateDirectory(App.GetAppDataDirectory());
            // A file left from an earlier run, which launching must remove.
            File.WriteAllText(Path.Combine(App.GetAppDataDirectory(), "left.txt"), "");

            await Launch();

            // 170 and 112.5 match a 1100x650 window centred in the 1440x875 visible frame of
            // NSScreen.MainScreen: (1440 - 1100) / 2 = 170 and (875 - 650) / 2 = 112.5.
            Assert.Contains("Window \"MediaPlaylistCreator\" at 170,112.5 1100x650 shows NavigationPage(StartPage)", Output);
            Assert.IsType<StartPage>(CurrentPage);
            Assert.False(File.Exists(Path.Combine(App.GetAppDataDirectory(), "left.txt")));
            Assert.True(Directory.Exists(Path.Combine(Payload, "audio")) && Directory.Exists(Path.Combine(Payload, "images")));
        }

        [Fact]
        public async Task NewOpensAnUntitledDocumentThatTakesItsTitle()
        {
            await Launch();
            await New();

            Assert.Equal("Untitled.zmp", CurrentPage.FindByName<Label>("FileName").Text);
            Assert.Empty(Editor.Items);
            // A new document has no path yet, so only Save as can write it.
            Assert.False(ButtonOf("Save").IsEnabled);
            // Typing in the Title entry reaches the model through its binding, without any save.
            await Do(() => ViewOf<InfoAudiobookVIew>().FindByName<Entry>("Title").Text = "My Book");
            Assert.Equal("My Book", Editor.Document.CurrentPlaylist.Title);
        }

        [Fact]
        public async Task EntriesGetTheRegisteredRendererWithoutBorder()
        {
            await Launch();
            await New();

            var entries = CurrentPage.Descendants().OfType<Entry>().ToList();
            Assert.NotEmpty(entries);
            // The base EntryRenderer makes a bordered control, so a false Bordered shows that the
            // registered TransparentEntryRenderer changed the control of each entry.
            Assert.All(entries, entry => Assert.False(Assert.IsType<TransparentEntryRenderer>(Platform.GetRenderer(entry)).Control.Bordered));
        }

        [Fact]
        public async Task ChaptersAreAddedEditedAndDeleted()
        {
            await Launch();
            await New();
            for (var i = 0; i < 3; i++)
            {
                await Click(ButtonOf("Add Chapter"));
            }
            // New chapters are named Untitled and numbered in order from 1.
            Assert.Equal(new[] { "Untitled 1", "Untitled 2", "Untitled 3" }, Editor.Items.Select(item => item.Chapter));

            var third = Editor.Items[2];
            await Do(() => ViewOf<ListView>().SelectedItem = third);
            var chapterView = ViewOf<InfoChapterView>();
            Assert.True(chapterView.IsVisible);
            await Do(() =>
            {
                chapterView.FindByName<Entry>("Chapter").Text = "Intro";
                chapterView.FindByName<Entry>("Title").Text = "Opening";
                chapterView.FindByName<Entry>("Ref").Text = "p. 1";
            });
            // Each entry writes straight into the selected item.
            Assert.Equal(("Intro", "Opening", "p. 1"), (third.Chapter, third.Title, third.Ref));

            await Click(ButtonOf("Delete Chapter"));
            Assert.DoesNotContain(third, Editor.Items);
            // When the third of three chapters is deleted, the second one becomes selected.
            Assert.Same(Editor.Items[1], Editor.SelectedItem);
        }

        [Fact]
        public async Task SelectAudioCopiesTheMp3UnderAFreeNameAndRefusesAPathWithASpace()
        {
            var song = MakeFile("song.mp3");
            await Launch();
            await New();
            await AddChapterWithAudio(song);
            Assert.Equal("song.mp3", Editor.SelectedItem.Audio);
            Assert.True(File.Exists(Path.Combine(Payload, "audio", "song.mp3")));

            Answer(song);
            await Click(ButtonOf("Select Audio"));
            // Picking the same file again keeps song.mp3 and copies it as song_2.mp3. Its text
            // shows that it comes from the same source.
            await Until(() => Editor.SelectedItem.Audio == "song_2.mp3");
            Assert.Equal("song.mp3", File.ReadAllText(Path.Combine(Payload, "audio", "song_2.mp3")));

            // The second line answers the alert about the space; the picked file is neither copied
            // nor set.
            Answer(MakeFile("my folder/other.mp3"), "OK");
            await Click(ButtonOf("Select Audio"));
            await Until(() => Output.Contains("The mp3 filename cannot contain a space"));
            Assert.Equal("song_2.mp3", Editor.SelectedItem.Audio);
            Assert.False(File.Exists(Path.Combine(Payload, "audio", "other.mp3")));
        }

        [Fact]
        public async Task SelectCoverCopiesThePngAndRefusesAPathWithASpace()
        {
            await Launch();
            await New();
            Answer(MakeFile("front.png"));
            await Click(ButtonOf("Select Cover"));
            await Until(() => Editor.Document.CurrentPlaylist.Cover == "front.png");
            Assert.Equal("front.png", ViewOf<InfoAudiobookVIew>().FindByName<Entry>("Cover").Text);
            Assert.True(File.Exists(Path.Combine(Payload, "images", "front.png")));

            Answer(MakeFile("other/front.png"));
            await Click(ButtonOf("Select Cover"));
            // Unlike audio, a cover whose name is already used replaces the stored file, and no
            // error follows. The file's text now names the second source.
            await Until(() => File.ReadAllText(Path.Combine(Payload, "images", "front.png")) == "other/front.png");
            Assert.DoesNotContain("Error opening png", Output);

            Answer(MakeFile("my folder/back.png"), "OK");
            await Click(ButtonOf("Select Cover"));
            await Until(() => Output.Contains("The png filename cannot contain a space"));
            Assert.Equal("front.png", Editor.Document.CurrentPlaylist.Cover);
            Assert.False(File.Exists(Path.Combine(Payload, "images", "back.png")));
        }

        [Fact]
        public async Task SaveAsWritesTheArchiveOnceAtTheChosenPath()
        {
            await Launch();
            await New();
            await Do(() => ViewOf<InfoAudiobookVIew>().FindByName<Entry>("Title").Text = "My Book");
            await AddChapterWithAudio(MakeFile("kept.mp3"));
            await AddChapterWithAudio(MakeFile("dropped.mp3"));
            await Click(ButtonOf("Delete Chapter"));
            Answer(MakeFile("cover.png"));
            await Click(ButtonOf("Select Cover"));
            await Until(() => Editor.Document.CurrentPlaylist.Cover != null);

            // An empty line cancels the save panel, so nothing is written and Save stays disabled.
            Answer("");
            await Click(ButtonOf("Save as.."));
            await Until(() => Output.Contains("Save ZMP File"));
            // Waits until the cancelled save has finished before checking.
            await Until(() => !Editor.ActivityIndicatorIsBusy);
            Assert.False(ButtonOf("Save").IsEnabled);
            Assert.Empty(Directory.GetFiles(Temp, "*.zmp"));

            var book = Path.Combine(Temp, "book.zmp");
            // The path has no extension, so the save panel adds .zmp and the archive lands at
            // book.zmp. OK answers the alert that follows.
            Answer(Path.Combine(Temp, "book"), "OK");
            await Click(ButtonOf("Save as.."));
            await Until(() => Output.Contains("File saved correctly"));
            await Task.Delay(500); // past the press animation, after which a second run would ask again
            // Two prompts, one for each Save as click, show that the second click ran the save
            // only once.
            Assert.Equal(2, Regex.Matches(Output, "Save ZMP File").Count);
            // The deleted chapter's dropped.mp3 is left out; only the kept audio, the data and the
            // cover remain.
            Assert.Equal(new[] { "AudioPayload/audio/kept.mp3", "AudioPayload/data.json", "AudioPayload/images/cover.png" },
                EntriesOf(book).Where(entry => !entry.EndsWith("/")).OrderBy(entry => entry));
            var playlist = DataOf(book)["Localizations"]["en"];
            Assert.Equal("My Book", (string)playlist["Title"]);
            // A chapter added without a title is saved with the title Title 1.
            Assert.Equal("Title 1", (string)playlist["Playlist"].Single()["Title"]);
            Assert.True(ButtonOf("Save").IsEnabled);
            Assert.Equal("book.zmp", CurrentPage.FindByName<Label>("FileName").Text);
        }

        [Fact]
        public async Task OpenLoadsAnArchiveAndAFileThatIsNoArchiveKeepsTheStartPage()
        {
            // A plain text file with a .zmp name, which cannot be opened as a zip.
            var bad = MakeFile("bad.zmp");
            var archive = MakeArchive("book.zmp", "Opened");
            await Launch();

            Answer(bad, "OK");
            await Click(ButtonOf("OPEN..."));
            await Until(() => Output.Contains("Error opening document"));
            Assert.IsType<StartPage>(CurrentPage);

            // A damaged archive leaves its files in the editor's folder, a broken open its extraction.
            var damaged = MakeArchive("damaged.zmp", "Damaged");
            using (var zip = ZipFile.Open(damaged, ZipArchiveMode.Update))
            {
                zip.GetEntry("AudioPayload/data.json").Delete();
            }
            Answer(damaged, "OK");
            await Click(ButtonOf("OPEN..."));
            await Until(() => Regex.Matches(Output, "Error opening document").Count == 2);
            // Puts a full extraction where an earlier broken open would leave one; the open below
            // must still load the right archive.
            ZipFile.ExtractToDirectory(MakeArchive("stale.zmp", "Stale"), Path.Combine(App.GetAppDataDirectory(), "UnzipAudioPayload"));

            await Open(archive);
            Assert.Equal("Opened", ViewOf<InfoAudiobookVIew>().FindByName<Entry>("Title").Text);
            Assert.Equal(("One", "T1", "R1", "one.mp3"), Editor.Items.Select(item => (item.Chapter, item.Title, item.Ref, item.Audio)).Single());
            Assert.Equal("c.png", ViewOf<InfoAudiobookVIew>().FindByName<Entry>("Cover").Text);
            Assert.True(File.Exists(Path.Combine(Payload, "audio", "one.mp3")));
            // An opened archive has a path, so Save is enabled and the label shows the archive's
            // file name.
            Assert.True(ButtonOf("Save").IsEnabled);
            Assert.Equal("book.zmp", CurrentPage.FindByName<Label>("FileName").Text);
        }

        [Fact]
        public async Task SaveWritesBackToTheOpenedArchiveUntilSaveAsMovesIt()
        {
            var archive = MakeArchive("book.zmp", "Opened");
            await Launch();
            await Open(archive);

            await Do(() => Editor.Document.CurrentPlaylist.Title = "Saved");
            // Save writes back to the opened archive without asking for a path.
            await Click(ButtonOf("Save"));
            await Until(() => (string)DataOf(archive)["Localizations"]["en"]["Title"] == "Saved");
            Assert.DoesNotContain("Save ZMP File", Output);
            Assert.Contains("AudioPayload/audio/one.mp3", EntriesOf(archive));

            var copy = Path.Combine(Temp, "copy.zmp");
            Answer(copy, "OK");
            await Click(ButtonOf("Save as.."));
            await Until(() => Output.Contains("File saved correctly"));
            await Do(() => Editor.Document.CurrentPlaylist.Title = "Later");
            await Click(ButtonOf("Save"));
            await Until(() => (string)DataOf(copy)["Localizations"]["en"]["Title"] == "Later");
            // After Save as, Save writes to copy.zmp, and the first archive keeps its earlier
            // title.
            Assert.Equal("Saved", (string)DataOf(archive)["Localizations"]["en"]["Title"]);

            // With the folder gone the save fails, and OK answers the error alert.
            Directory.Delete(Temp, true);
            Answer("OK");
            await Click(ButtonOf("Save"));
            await Until(() => Output.Contains("Error saving document"));
        }

        [Fact]
        public async Task BackAsksFirstAndEmptiesTheAppDataFolder()
        {
            await Launch();
            await New();
            var back = CurrentPage.Descendants().OfType<Button>().First(button => button.ImageSource is FileImageSource image && image.File == "back.png");

            // Any answer other than the alert's accept label counts as no, so the editor stays
            // open.
            Answer("Review Changes");
            await Click(back);
            await Until(() => Output.Contains("Are you sure you want to quit?"));
            Assert.IsType<MainPage>(CurrentPage);

            Answer("Back");
            await Click(back);
            await Until(() => CurrentPage is StartPage);
            // Accepting goes back to the start page and leaves the app data folder empty.
            Assert.Empty(Directory.GetFileSystemEntries(App.GetAppDataDirectory()));
        }

        [Fact]
        public async Task QuitEndsAtOnceOnTheStartPageAndAsksInTheEditor()
        {
            await Launch();
            // On the start page, Quit ends the program without asking.
            await Quit();
            Assert.True(Ended());

            // A second launch in the same process; Launch waits for the new Application.
            await Launch();
            await New();
            Answer("Review Changes");
            await Quit();
            await Until(() => Output.Contains("Are you sure you want to quit?"));
            // Declining the quit question keeps the program running in the editor.
            Assert.False(Ended());
            Assert.IsType<MainPage>(CurrentPage);

            Answer("Quit");
            await Quit();
            Assert.True(Ended());
            // After quitting from the editor, the start page is the current page.
            Assert.IsType<StartPage>(CurrentPage);
        }
    }
}
