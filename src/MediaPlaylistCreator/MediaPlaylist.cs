/*
 * Models one localized playlist: a title, a cover image name, a PDF name and an ordered list of
 * items. Each setter raises PropertyChanged only when the value actually differs. The cover name
 * is resolved to a full path under the app data directory through CoverFilePath, which is computed
 * on each read and never serialized. Items is written to and read from JSON under the key
 * "Playlist".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace MediaPlaylistCreator
{
    public class MediaPlaylist : INotifyPropertyChanged
    {
        string _title;
        string _cover;
        string _pdf;
        List<MediaPlaylistItem> _items;
        public event PropertyChangedEventHandler PropertyChanged;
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

        public string Cover
        {
            get
            {
                return _cover;
            }
            set
            {
                if (string.Equals(_cover, value))
                {
                    return;
                }
                _cover = value;
                // CoverFilePath has no setter and is derived from Cover, so listeners bound to it
                // are told here to re-read it whenever the cover name changes.
                OnPropertyChanged(nameof(CoverFilePath));
                OnPropertyChanged();
            }
        }
        public string Pdf
        {
            get
            {
                return _pdf;
            }
            set
            {
                if (string.Equals(_pdf, value))
                {
                    return;
                }
                _pdf = value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("Playlist")]
        public List<MediaPlaylistItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                if (object.Equals(_items, value))
                {
                    return;
                }
                _items = value;
                OnPropertyChanged();
            }
        }
        [JsonIgnore]
        public string CoverFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(Cover)) return null;
                // For example, Cover "front.jpg" gives <app
                // data>/AudioPayloads/AudioPayload/images/front.jpg. Path.Combine returns Cover on
                // its own if it is a rooted path.
                return Path.Combine(App.GetAppDataDirectory(), "AudioPayloads/AudioPayload/images/", Cover);
            }
        }
        /// <summary>
        /// Items is not assigned here and stays null, unlike with the parameterless constructor.
        /// </summary>
        public MediaPlaylist(string title, string cover, string pdf)
        {
            Title = title;
            Cover = cover;
            Pdf = pdf;
        }
        public MediaPlaylist()
        {
            // Newtonsoft.Json uses this constructor when loading, then replaces this empty list if
            // the JSON has a "Playlist" array.
            Items = new List<MediaPlaylistItem>();
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
