/*
 * Holds an audiobook project as a set of playlists keyed by locale string, with one of them
 * selected as CurrentPlaylist for editing. Each setter raises PropertyChanged only when the new
 * value differs from the old one. Only Version and Localizations are written by Newtonsoft.Json;
 * the selected playlist, file path and display name are marked JsonIgnore and exist only at run
 * time. A new document starts with one empty playlist under "en", selected and named
 * "Untitled.zmp". Replacing Localizations does not move CurrentPlaylist, so SelectLocalization or
 * SelectDefaultLocalization has to be called afterwards to point it into the new dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace MediaPlaylistCreator
{
    public class AudiobookDocument : INotifyPropertyChanged
    {
        /// <summary>
        /// Serialized with the document, so deserialization replaces this default whenever the JSON
        /// carries a Version value.
        /// </summary>
        string version = "1.0";
        MediaPlaylist _currentPlaylist;
        Dictionary<string, MediaPlaylist> _localizations = new Dictionary<string, MediaPlaylist>();
        string _documentFilePath;
        string _documentName;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                if (string.Equals(version, value))
                {
                    return;
                }
                version = value;
                OnPropertyChanged();
            }
        }
        public Dictionary<string, MediaPlaylist> Localizations
        {
            get
            {
                return _localizations;
            }
            set
            {
                // object.Equals on a Dictionary compares references. Assigning a different
                // dictionary with the same entries still raises PropertyChanged, while adding or
                // removing entries in place raises nothing.
                if (object.Equals(_localizations, value))
                {
                    return;
                }
                _localizations = value;
                OnPropertyChanged();
            }
        }
        public AudiobookDocument()
        {
            MediaPlaylist playlist = new MediaPlaylist();
            // This key must match the one SelectDefaultLocalization looks up, or selecting the
            // default would fail.
            Localizations["en"] = playlist;
            CurrentPlaylist = playlist;
            DocumentName = "Untitled.zmp";
        }
        public void SelectDefaultLocalization()
        {
            SelectLocalization("en");
        }
        public void SelectLocalization(string locale)
        {
            // The indexer throws KeyNotFoundException for a locale with no entry and
            // ArgumentNullException for null; in either case CurrentPlaylist keeps its previous
            // value.
            CurrentPlaylist = Localizations[locale];
        }
        [JsonIgnore]
        public MediaPlaylist CurrentPlaylist
        {
            get
            {
                return _currentPlaylist;
            }
            set
            {
                if (object.Equals(_currentPlaylist, value))
                {
                    return;
                }
                _currentPlaylist = value;
                OnPropertyChanged();
            }
        }
        [JsonIgnore]
        public string DocumentFilePath
        {
            get
            {
                return _documentFilePath;
            }
            set
            {
                if (string.Equals(_documentFilePath, value))
                {
                    return;
                }
                _documentFilePath = value;
                OnPropertyChanged();
            }
        }
        [JsonIgnore]
        public string DocumentName
        {
            get
            {
                return _documentName;
            }
            set
            {
                if (string.Equals(_documentName, value))
                {
                    return;
                }
                _documentName = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter reports itself;
        /// for example, the Version setter raises "Version".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
