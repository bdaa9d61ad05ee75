/*
 * Builds the video clip editor's tab list once in the constructor and selects the first tab. Later
 * updates go to every tab, but only when they carry an AddClipContent with the same ID as the clip
 * the editor was built for. Whether the audio tab is added depends on the material's BarFile being
 * non-empty.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    /// <summary>
    /// Video editor with tabs for basic, color and speed settings, plus an audio tab only when the
    /// clip has audio, and the custom animation tab last.
    /// </summary>
    public class VideoPropertyEditVM : PropertyEditBase
    {
        private ObservableCollection<PropertyEditBase> _videoEditProperties;
        private PropertyEditBase _currentEditProperty;
        private VideoBasicEditVm _videoBasicEditVm;
        private SpeedEditVM _speedEditVM;
        private readonly AddClipContent _clipContent;
        private VideoColorEditVm _colorEditVm;

        public VideoPropertyEditVM(AddClipContent clipContent, ILog logger) : base(logger, clipContent)
        {
            this.TitleKey = "PropertyEdit_Video_Property";
            this.ElementType = TimeLineItemType.Video;
            this._clipContent = clipContent;
            // Builds all tabs in the constructor, so the tab list is never empty once construction
            // finishes.
            this.Init();
        }

        public ObservableCollection<PropertyEditBase> VideoEditProperties => this._videoEditProperties;

        public PropertyEditBase CurrentEditProperty
        {
            get => this._currentEditProperty;
            set => SetProperty(ref this._currentEditProperty, value);
        }

        public override object EditContainer => new VideoPropertyEditView()
        {
            DataContext = this
        };

        public override void UpdatePropertyValue(object editClip)
        {
            // Updates for another clip, or for a non-clip object, are dropped here instead of
            // reaching the tabs.
            if (!(editClip is AddClipContent content) || this._clipContent.ID != content.ID)
            {
                return;
            }
            foreach (var item in _videoEditProperties)
            {
                item.UpdatePropertyValue(content);
            }
        }

        private void Init()
        {
            this._videoBasicEditVm = new VideoBasicEditVm(this._clipContent, this.Logger);
            this._speedEditVM = new SpeedEditVM(this._clipContent, this.Logger);
            this._colorEditVm = new VideoColorEditVm(logger: this.Logger, editClip: this._clipContent);
            // The order is fixed: basic, colour and speed tabs first, then the optional audio tab,
            // then the animation tab.
            this._videoEditProperties = new ObservableCollection<PropertyEditBase>()
            {
                this._videoBasicEditVm,
                this._colorEditVm,
                this._speedEditVM
            };

            // The audio tab is added before the animation tab, so the animation tab stays last
            // either way.
            if (this.ContainAudio(this._clipContent.RawModel))
            {
                this._videoEditProperties.Add(new MediaAudioEditVM(this._clipContent, this.Logger));
            }

            this._videoEditProperties.Add(new VideoCustomAnimationEditVm(this.Logger, this._clipContent));

            // The basic tab is first in the list, so it is the one selected when the editor opens.
            this.CurrentEditProperty = this._videoEditProperties.First();
        }

        /// <summary>
        /// 获取是否含有音频
        /// </summary>
        private bool ContainAudio(SelneTro.Models.MaterialModel materialModel)
        {
            // A null material model or an empty BarFile counts as having no audio.
            return !string.IsNullOrEmpty(materialModel?.BarFile);
        }
    }
}
