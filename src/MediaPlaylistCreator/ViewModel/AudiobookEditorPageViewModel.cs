/*
 * Backs an audiobook editor page: it opens a document from a zip archive or starts a blank one,
 * exposes the current playlist's items as an observable collection for binding, and writes the
 * document back out as an archive. Opening extracts the archive into a scratch folder under app
 * data, moves its AudioPayload contents into the staging folder and deserializes data.json from
 * there. Saving copies Items back into the playlist, deletes staged files that no item or cover
 * refers to, writes data.json and zips the AudioPayloads folder to the target path. Every instance
 * stages through the same fixed folders, and IsSaveAs carries a save-as request from
 * SaveAsCurrentDocument through SaveCurrentDocument into SaveAsArchiveAsync.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.IO;
using Xamarin.Forms;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace MediaPlaylistCreator.ViewModel
{
    public class AudiobookEditorPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set only by SaveAsCurrentDocument; cleared when the save-as picker is cancelled, and by
        /// SaveAsArchiveAsync after its error alert or its success alert.
        /// </summary>
        bool IsSaveAs;

        Command simpleCommand;
        public Command SimpleCommand
        {
            get { return simpleCommand; }
            set
            {
                if (Equals(simpleCommand, value))
                    return;
                simpleCommand = value;
                OnPropertyChanged();
            }
        }

        Command addNewMediaPlaylistItemCommand;
        public Command AddNewMediaPlaylistItemCommand
        {
            get { return addNewMediaPlaylistItemCommand; }
            set
            {
                if (Equals(addNewMediaPlaylistItemCommand, value))
                    return;
                addNewMediaPlaylistItemCommand = value;
                OnPropertyChanged();
            }
        }

        Command removeMediaPlaylistItemCommand;
        public Command RemoveMediaPlaylistItemCommand
        {
            get { return removeMediaPlaylistItemCommand; }
            set
            {
                if (Equals(removeMediaPlaylistItemCommand, value))
                    return;
                removeMediaPlaylistItemCommand = value;
                OnPropertyChanged();
            }
        }

        Command saveMediaPlaylistCommand;
        public Command SaveMediaPlaylistCommand
        {
            get { return saveMediaPlaylistCommand; }
            set
            {
                if (Equals(saveMediaPlaylistCommand, value))
                    return;
                saveMediaPlaylistCommand = value;
                OnPropertyChanged();
            }
        }

        Command exportMediaPlaylistCommand;
        public Command ExportMediaPlaylistCommand
        {
            get { return exportMediaPlaylistCommand; }
            set
            {
                if (Equals(exportMediaPlaylistCommand, value))
                    return;
                exportMediaPlaylistCommand = value;
                OnPropertyChanged();
            }
        }

        Command exportMediaPlaylistAsCommand;
        public Command ExportMediaPlaylistAsCommand
        {
            get { return exportMediaPlaylistAsCommand; }
            set
            {
                if (Equals(exportMediaPlaylistAsCommand, value))
                    return;
                exportMediaPlaylistAsCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Highest ItemID in Items, or 0 when Items is null or empty (null &gt; 0 is false). With
        /// IDs 1, 4 and 2 this is 4, so the next added item gets ID 5.
        /// </summary>
        private int MaxUsedItemId => (Items?.Count > 0) ? Items.Max(item => item.ItemID) : 0;
        MediaPlaylistItem selectedItem;

        public MediaPlaylistItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                    return;

                selectedItem = value;
                // HasSelectedItem is derived from this field, so its change is raised alongside
                // SelectedItem's.
                OnPropertyChanged(nameof(HasSelectedItem));
                OnPropertyChanged(nameof(SelectedItem));

            }
        }

        public bool HasSelectedItem => SelectedItem != null;


        AudiobookDocument document;
        public AudiobookDocument Document
        {
            get { return document; }
            set
            {
                if (Equals(document, value))
                    return;

                document = value;
                OnPropertyChanged();
            }
        }

        public bool HasDocumentFilePath
        {
            get => _hasDocumentFilePath;
            set
            {
                if (_hasDocumentFilePath == value)
                    return;

                _hasDocumentFilePath = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(_hasDocumentFilePath));
            }
        }
        bool _hasDocumentFilePath = false;

        ObservableCollection<MediaPlaylistItem> itemsCollection;
        public ObservableCollection<MediaPlaylistItem> Items
        {
            get { return itemsCollection; }
            set
            {
                if (Equals(itemsCollection, value))
                {
                    return;
                }

                itemsCollection = value;
                OnPropertyChanged(nameof(MaxUsedItemId));
                OnPropertyChanged();
            }
        }

        public bool ActivityIndicatorIsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                OnPropertyChanged();
                OnPropertyChanged("IsBusy");
            }
        }
        bool _isBusy;

        /// <summary>
        /// Scratch folder that archives are extracted into; entries stored under AudioPayload/ land
        /// in the folder below, whose contents are then moved into pathToExport.
        /// </summary>
        private string subpathForUnZipping = Path.Combine(App.GetAppDataDirectory(), "UnzipAudioPayload");
        private string subpathToMoveUnzippedJson = Path.Combine(App.GetAppDataDirectory(), "UnzipAudioPayload/AudioPayload");
        /// <summary>
        /// pathToExport is the staging folder for the open document; archiving zips its parent,
        /// pathForZipping, and jsonPath is the data.json inside the staging folder.
        /// </summary>
        private string pathForZipping = Path.Combine(App.GetAppDataDirectory(), "AudioPayloads");
        private string pathToExport = Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload");
        private string jsonPath = Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload/data.json");


        /// <summary>
        /// A null or empty path gives a blank document; otherwise the archive is opened here, so
        /// extraction or read failures surface from the constructor. The commands are created only
        /// after the document is loaded.
        /// </summary>
        public AudiobookEditorPageViewModel(string filePath = null)
        {
            AudiobookDocument document = null;
            if (string.IsNullOrEmpty(filePath))
            {
                document = new AudiobookDocument();
            }
            else
            {
                document = OpenExistingDocument(filePath);
            }

            LoadDocument(document);

            AddNewMediaPlaylistItemCommand = new Command(AddNewMediaPlaylistItem);
            RemoveMediaPlaylistItemCommand = new Command(RemoveMediaPlaylistItem);
            ExportMediaPlaylistCommand = new Command(SaveCurrentDocument);
            ExportMediaPlaylistAsCommand = new Command(SaveAsCurrentDocument);
        }

        /// <summary>
        /// Extracts and stages the archive, then reads data.json from the staging folder. The name
        /// keeps the extension: "books/tale.abk" gives "tale.abk".
        /// </summary>
        public AudiobookDocument OpenExistingDocument(string filePath)
        {
            UnZipper(filePath);

            HasDocumentFilePath = true;
            var json = File.ReadAllText(jsonPath);
            var documentObj = JsonConvert.DeserializeObject<AudiobookDocument>(json);
            documentObj.DocumentFilePath = filePath;
            documentObj.DocumentName = Path.GetFileName(filePath);

            return documentObj;
        }

        /// <summary>
        /// SelectDefaultLocalization runs before CurrentPlaylist is read. Items is a new collection
        /// filled from the playlist's list, so edits stay in Items until a save copies them back.
        /// </summary>
        private void LoadDocument(AudiobookDocument document)
        {
            document.SelectDefaultLocalization();
            Items = new ObservableCollection<MediaPlaylistItem>(document.CurrentPlaylist.Items);
            Document = document;
        }

        /// <summary>
        /// Only sets the flag; SaveCurrentDocument decides from it whether to ask for a second
        /// path.
        /// </summary>
        public async void SaveAsCurrentDocument()
        {
            IsSaveAs = true;
            SaveCurrentDocument();
        }

        /// <summary>
        /// Three cases: a new document asks for a path and archives there; an opened document
        /// without save-as archives over its own path (both path strings stay empty, so the inner
        /// test passes); an opened document with save-as skips that test and archives to the newly
        /// chosen path, which then becomes the document's path. Cancelling either picker clears the
        /// busy flag and returns before anything is written.
        /// </summary>
        public async void SaveCurrentDocument()
        {
            string destFilePath = "";
            string saveAsFilePath = "";

            ActivityIndicatorIsBusy = true;

            if (Document.DocumentFilePath == null)
            {
                destFilePath = await MediaPlaylistCreator.Services.FileService.GetSaveAsPath();
                if (string.IsNullOrEmpty(destFilePath))
                {
                    ActivityIndicatorIsBusy = false;
                    return;
                }
            }

            if (Document.DocumentFilePath != null && IsSaveAs)
            {
                saveAsFilePath = await MediaPlaylistCreator.Services.FileService.GetSaveAsPath();
                if (string.IsNullOrEmpty(saveAsFilePath))
                {
                    IsSaveAs = false;
                    ActivityIndicatorIsBusy = false;
                    return;
                }
            }


            // The document still holds the list read at load time, so Items is copied in before
            // serializing.
            Document.CurrentPlaylist.Items = new List<MediaPlaylistItem>(Items);
            var json = JsonConvert.SerializeObject(Document, Newtonsoft.Json.Formatting.Indented);

            // Pruning runs before the write because the old data.json matches no item path and is
            // deleted along with unreferenced media, then rewritten just below.
            DirectorySearch(pathToExport);
            File.WriteAllText(Path.Combine(pathToExport, "data.json"), json);
            if (Document.DocumentFilePath != null)
            {
                if (destFilePath != "" || saveAsFilePath == "")
                {
                    SaveAsArchiveAsync(Document.DocumentFilePath);
                }
            }
            else
            {
                HasDocumentFilePath = true;
                Document.DocumentFilePath = destFilePath;
                Document.DocumentName = Path.GetFileName(destFilePath);
                SaveAsArchiveAsync(destFilePath);

                if (Document.DocumentFilePath != null)
                {
                    ActivityIndicatorIsBusy = false;
                }

            }

            if (saveAsFilePath != "")
            {
                Document.DocumentFilePath = saveAsFilePath;
                SaveAsArchiveAsync(saveAsFilePath);
                HasDocumentFilePath = true;
            }

            // Recomputed from the final path so a save-as also renames the document.
            Document.DocumentName = Path.GetFileName(Document.DocumentFilePath);
            ActivityIndicatorIsBusy = false;

        }


        public void AddNewMediaPlaylistItem()
        {
            // Uses the current maximum, so IDs of removed items are not reused unless they were
            // the highest.
            var newID = MaxUsedItemId + 1;
            Items.Add(new MediaPlaylistItem {
                ItemID = newID,
                Chapter = $"Untitled {newID}",
                Title = $"Title {newID}",
                Ref = ""
                });
        }

        public void RemoveMediaPlaylistItem()
        {
            // The index is taken before removal so selection moves to the previous neighbour:
            // removing index 3 selects the item now at 2, removing index 0 selects the new first
            // item. With nothing selected, IndexOf gives -1, Remove does nothing, and Math.Max
            // picks index 0.
            var index = Items.IndexOf(SelectedItem);
            Items.Remove(SelectedItem);

            try
            {
                if (Items.Count == 0)
                {
                    SelectedItem = null;
                }
                else
                {
                    SelectedItem = Items[Math.Max(0, index - 1)];
                }
            }
            catch (Exception)
            {
                SelectedItem = null;
            }
        }

        /// <summary>
        /// CreateFromDirectory fails if the destination exists, hence the delete first. Zipping
        /// pathForZipping puts every entry under AudioPayload/, which matches the layout UnZipper
        /// expects on reopen. Callers do not await this task, so a failure is shown here.
        /// </summary>
        public async Task SaveAsArchiveAsync(string destFilePath)
        {
            try
            {
                if (File.Exists(destFilePath))
                {
                    File.Delete(destFilePath);
                }

                ZipFile.CreateFromDirectory(pathForZipping, destFilePath);
            }
            catch (Exception)
            {
                IsSaveAs = false;
                await Application.Current.MainPage.DisplayAlert("ERROR", "Error saving document", "OK");
                return;
            }

            // The confirmation appears only on a save-as; a plain save closes silently on success.
            if (IsSaveAs)
            {
                var fileCorrectlySaveAlert = await Application.Current.MainPage.DisplayAlert("File saved correctly", "", "OK", "Show on Desktop");
                IsSaveAs = false;

                // DisplayAlert returns false for the second button, so false means "Show on
                // Desktop" was chosen.
                if (!fileCorrectlySaveAlert)
                {
                    MediaPlaylistCreator.Services.FileService.ShowFileOnDesktop(destFilePath);
                }
            }

        }

        /// <summary>
        /// CheckDirectory runs first so the staging folder and its audio and images subfolders
        /// exist before Move. On later opens the scratch folder already exists, so extraction
        /// overwrites files, and any extraction error is only logged before Move still runs over
        /// whatever the scratch folder holds.
        /// </summary>
        public void UnZipper(string filePath)
        {
            CheckDirectory();

            if(!Directory.Exists(subpathForUnZipping))
            {
                Directory.CreateDirectory(subpathForUnZipping);
                ZipFile.ExtractToDirectory(filePath, subpathForUnZipping);
            }
            else
            {
                try
                {
                    ZipFile.ExtractToDirectory(filePath, subpathForUnZipping, true);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"{e}");
                }
            }
            Move(subpathToMoveUnzippedJson, pathToExport);

        }

        /// <summary>
        /// File.Move does not create folders, so every target subfolder must already exist.
        /// CheckDirectory creates only audio and images. A file left there is replaced.
        /// </summary>
        private void Move(string sourceDir, string targetDir)
        {
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                File.Move(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            }

            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                Move(dir, Path.Combine(targetDir, Path.GetFileName(dir)));
            }
        }


        /// <summary>
        /// Builds the same path as pathToExport. The audio and images subfolders are created only
        /// when the staging folder itself is missing; an existing staging folder is left as it is.
        /// </summary>
        public void CheckDirectory()
        {
            var path = Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                Directory.CreateDirectory(path + "/audio");
                Directory.CreateDirectory(path + "/images");
            }
            else
                Console.WriteLine("this folders already exist");
        }

        /// <summary>
        /// Walks every file under pathToExport recursively and deletes each one whose full path
        /// equals neither an item's AudioFilePath nor the playlist's CoverFilePath; the match is
        /// exact string equality, so a differently written path for the same file counts as
        /// unreferenced. Any exception ends the pruning quietly, leaving the remaining files in
        /// place, and the save continues.
        /// </summary>
        public void DirectorySearch(string dir)
        {
            try
            {
                string[] filePaths = Directory.GetFiles(pathToExport, "*.*", SearchOption.AllDirectories);

                for (var i = 0; i < filePaths.Count(); i++)
                {
                    string fileToCheck = filePaths[i];
                    var isPlaylistAudio = Items.Any(item => fileToCheck.Equals(item.AudioFilePath));
                    var isPlaylistCover = fileToCheck.Equals(Document.CurrentPlaylist.CoverFilePath);

                    if (!isPlaylistAudio && !isPlaylistCover)
                    {
                        File.Delete(fileToCheck);
                    }
                }

            }
            catch (System.Exception)
            {
            }

        }
    }
}
