/*
 * Holds one bubble-text entry for a list view and tells bound views of each change. Every property
 * setter goes through Set, which stores the value and raises PropertyChanged with the calling
 * property's name; RawModel is a plain auto-property and raises nothing.
 */
using SelneTro.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelneTro.GAService.Models.BubbleTexts
{
    /// <summary>
    /// One bubble text in the property panel's list, with its download state.
    /// </summary>
    public class TextBubbleModel : INotifyPropertyChanged
    {
        #region fields
        private string _id;
        private string _title;
        private string _thumImagePath;
        private bool _isDownload;
        private bool _downloading;
        private int _progress;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region properties
        public string Id { get => _id; set => Set(ref _id, value); }

        public string Title { get => _title; set => Set(ref _title, value); }

        public string ThumImagePath { get => _thumImagePath; set => Set(ref _thumImagePath, value); }

        public bool IsDownload { get => _isDownload; set => Set(ref _isDownload, value); }

        public bool Downloading { get => _downloading; set => Set(ref _downloading, value); }

        public int Progress { get => _progress; set => Set(ref _progress, value); }

        /// <summary>The material behind the entry; null for "None".</summary>
        public MaterialModel RawModel { get; set; }
        #endregion

        /// <summary>
        /// CallerMemberName fills name with the calling property, so Id's setter raises "Id". The
        /// event is raised on every assignment, even when the new value equals the old one.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
