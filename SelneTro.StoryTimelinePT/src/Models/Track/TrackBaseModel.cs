/*
 * Serves as the abstract base view model for one timeline track, holding its identity, name,
 * display flags, index and the items placed on it, with change notification through SetProperty.
 * Subclasses supply TrackType, which picks the label format in DisplayName, and the item types the
 * track accepts. Setting IsLocked reaches the shared selection service from ServiceFactory, so
 * that setter affects more than this object.
 */
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.StoryTimelinePT.Models.Track
{
    public abstract class TrackBaseModel : TranslationViewModel
    {
        /// <summary>
        /// The constructor creates a new value for every instance, separate from the Id argument.
        /// </summary>
        public Guid Guid { get; set; }

        public string Id { get; }

        [TranslationAttribute(null)]
        public string DisplayName {
            get {
                if (string.IsNullOrEmpty(Name))
                {
                    return string.Empty;
                }

                // The matched word is removed wherever it occurs in Name and the remainder is
                // passed along with the key, so a Name of "AudioTrack2" on an audio track passes
                // "2".
                if (TrackType == TrackType.AudioTrack)
                {
                    return SelneTro.Translation.LanguageExtend._T("TimeLineView_AudioTrack_ToolTip", Name.Replace("AudioTrack", ""));
                }
                else
                {
                    return SelneTro.Translation.LanguageExtend._T("TimeLineView_MediaTrack_ToolTip", Name.Replace("Track", ""));
                }
            }
        }
        private string _name;
        public string Name
        {
            get => _name;

            set => SetProperty(ref _name, value);
        }

        private bool _isLocked;

        public bool IsLocked {
            get { return _isLocked; }
            // OnLockTrack runs after every assignment, so setting true again still clears the
            // selection.
            set {
                SetProperty(ref _isLocked, value);
                OnLockTrack();
            }
        }

        private bool _isHidden;

        public bool IsHidden {
            get { return _isHidden; }
            set { SetProperty(ref _isHidden, value); }
        }

        private bool _isSilence;

        public bool IsSilence {
            get { return _isSilence; }
            set { SetProperty(ref _isSilence, value); }
        }

        private bool _isSelected;

        public bool IsSelected {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        private bool _isMain;
        public bool IsMain {
            get { return _isMain; }
            set { SetProperty(ref _isMain, value); }
        }


        private int _index;

        public int Index {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }

        public bool PlaceholderTrack { get; set; }

        private ObservableCollection<TrackItemBaseModel> _trackItems;

        public ObservableCollection<TrackItemBaseModel> TrackItems {
            get { return _trackItems; }
            set {
                SetProperty(ref _trackItems, value);
                // The value must not be null, because the handler is attached through the getter.
                // Each new collection is subscribed so that item changes surface as a TrackItems
                // change.
                TrackItems.CollectionChanged += TrackItems_CollectionChanged;
            }
        }

        private void TrackItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            OnPropertyChanged("TrackItems");
        }

        private Visibility _predisplayboxVisibility = Visibility.Collapsed;
        public Visibility PredisplayboxVisibility {
            get { return _predisplayboxVisibility; }
            set { SetProperty(ref _predisplayboxVisibility, value); }
        }

        public abstract TrackType TrackType { get; }

        protected TrackBaseModel(String id)
		{
            Id = id;
            Guid = Guid.NewGuid();
            // Assigned through the property rather than the field, so the first collection is
            // subscribed too.
            TrackItems = new ObservableCollection<TrackItemBaseModel>();
        }


        public abstract TrackItemType[] AllowTrackItemTypes { get; }
        private ObservableCollection<TrackItemBaseModel> _displayTrackItems;

        /// <summary>
        /// Unlike TrackItems, this collection has no change handler attached, and it stays null
        /// until assigned.
        /// </summary>
        public ObservableCollection<TrackItemBaseModel> DisplayTrackItems {
            get { return _displayTrackItems; }
            set { SetProperty(ref _displayTrackItems, value); }
        }

        /// <summary>
        /// 轨道锁定时取消选中
        /// </summary>
        private void OnLockTrack()
        {
            // 轨道锁定的情况下清空已选中的轨道片段
            if (_isLocked)
            {
                // No track is passed, so the clearing is not limited to this track's items.
                ServiceFactory.Instance.SelectionService.ClearSelectedAndNotify();
            }
        }
    }
}
