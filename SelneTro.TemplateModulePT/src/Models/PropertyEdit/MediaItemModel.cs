/*
 * Presents one timeline clip in the video property tab. Name, index, times and duration are read
 * live from the wrapped AddClipContent and its RawModel, so they raise no change notification. The
 * thumbnail, selection and the two button commands are bindable and set from outside, as
 * VideoTabPageVm does when it creates each item.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.JsonModels;
using SelneTro.MVVM;

namespace SelneTro.TemplateModulePT.Models.PropertyEdit
{
    /// <summary>
    /// 媒体Item
    /// </summary>
    public class MediaItemModel: ViewModelBase
    {
        public AddClipContent ClipContent { get; private set; }

        public MaterialModel Material => ClipContent?.RawModel;

        public string Name => Material?.DisplayName;

        /// <summary>
        /// VideoTabPageVm uses this as the insert position when a clip is added, before it re-sorts
        /// the rows by BeginTime.
        /// </summary>
        public int Index => ClipContent.Index;

        private ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                SetProperty(ref _imageSource, value);
            }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        public string Id => ClipContent.ID;

        public int BeginTime => ClipContent.BeginTime;

        public int EndTime => ClipContent.EndTime;

        public int Duration => ClipContent.Duration;

        /// <summary>
        /// Only local video materials can be trimmed, while CanReplace holds for every clip.
        /// </summary>
        public bool CanTrim => Material._Type == MaterialType.Local && Material.Category == MediaType.Videos;

        public bool CanReplace => true;

        private ICommand _trimButtonCommand;
        public ICommand TrimButtonCommand
        {
            get { return _trimButtonCommand; }
            set { SetProperty(ref _trimButtonCommand, value); }
        }

        private ICommand _replaceButtonCommand;
        public ICommand ReplaceButtonCommand
        {
            get { return _replaceButtonCommand; }
            set { SetProperty(ref _replaceButtonCommand, value); }
        }

        public MediaItemModel(AddClipContent clipContent)
        {
            ClipContent = clipContent;
        }
    }
}
