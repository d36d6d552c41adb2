/*
 * Models one playlist entry with a chapter, title, reference and audio file name, raising
 * PropertyChanged from each setter only when the value actually changes. ItemID is excluded from
 * JSON and so is kept only at run time. AudioFilePath turns the stored audio name into a full path
 * under the app data directory each time it is read. Ref is backed by the _reference field and
 * appears in JSON under the key "Ref".
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace MediaPlaylistCreator
{
    public class MediaPlaylistItem : INotifyPropertyChanged
    {
        int _itemID;
        string _chapter;
        string _title;
        string _reference;
        string _audio;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Not persisted, so an item read from JSON through the parameterless constructor has
        /// ItemID 0 until code assigns one.
        /// </summary>
        [JsonIgnore]
        public int ItemID
        {
            get
            {
                return _itemID;
            }
            set
            {
                // Plain integer comparison, so assigning the same ID again raises no event.
                if (_itemID == value)
                {
                    return;
                }
                _itemID = value;
                OnPropertyChanged();
            }
        }
        public string Chapter
        {
            get
            {
                return _chapter;
            }
            set
            {
                if (string.Equals(_chapter, value))
                {
                    return;
                }
                _chapter = value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("Title")]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (string.Equals(_title, value))
                {
                    return;
                }
                _title = value;
                OnPropertyChanged();
            }
        }
        public string Ref
        {
            get
            {
                return _reference;
            }
            set
            {
                if (string.Equals(_reference, value))
                {
                    return;
                }
                _reference = value;
                OnPropertyChanged();
            }
        }

        public string Audio
        {
            get
            {
                return _audio;
            }
            set
            {
                if (string.Equals(_audio, value))
                {
                    return;
                }
                _audio = value;
                // Raised before Audio so that listeners bound to the computed path re-read it
                // whenever the file name changes.
                OnPropertyChanged(nameof(AudioFilePath));
                OnPropertyChanged();

            }
        }
        [JsonIgnore]
        public string AudioFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(Audio)) return null;
                // For example, Audio "ch01.mp3" gives <app
                // data>/AudioPayloads/AudioPayload/audio/ch01.mp3. A null or empty Audio returns
                // null above instead of the bare folder path.
                return Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload/audio/", Audio);
            }
        }

        public MediaPlaylistItem(int itemID, string chapter, string title, string reference, string audio)
        {
            // These assignments go through the setters, but a freshly built object has no
            // PropertyChanged subscribers yet, so no handler sees these events.
            ItemID = itemID;
            Chapter = chapter;
            Title = title;
            Ref = reference;
            Audio = audio;
        }
        /// <summary>
        /// Leaves every field at its default, with null strings and ID 0; Newtonsoft.Json picks
        /// this constructor when deserializing items.
        /// </summary>
        public MediaPlaylistItem()
        {
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
