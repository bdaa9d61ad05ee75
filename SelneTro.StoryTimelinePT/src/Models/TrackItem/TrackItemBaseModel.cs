/*
 * Provides the abstract base view model for one item on a timeline track, shared by clips and
 * effects. It keeps two frame ranges: the item's place on the track and its in/out points within
 * the source. It also holds display fields that CalDisplayData derives from the shared
 * TrackTimeTickModel for the part of the item that is in view. Protected static helpers copy
 * fields between an item and an AddClipContent in both directions, and the delete, edit, copy and
 * paste commands forward to ServiceFactory services or the messenger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.MVVM;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public abstract class TrackItemBaseModel : TranslationViewModel, ITrackItem, ISelectable
    {
        public abstract TrackItemType TrackItemType { get; }
        public string Id { get; set; }

        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// First frame used from the source, filled from the clip's In string when it parses.
        /// </summary>
        private int _sourceStartFrameIndex;

        public int SourceStartFrameIndex
        {
            get => _sourceStartFrameIndex;
            set => SetProperty(ref _sourceStartFrameIndex, value);
        }
        
        private int _sourceEndFrameIndex;

        public int SourceEndFrameIndex
        {
            get => _sourceEndFrameIndex;
            set => SetProperty(ref _sourceEndFrameIndex, value);
        }

        /// <summary>
        /// The clip conversion takes this from RawModel.FpsLength, while the effect conversion
        /// takes it from the filter's Duration.
        /// </summary>
        private int _totalFrames;
        public int SourceTotalFrames
        {
            get => _totalFrames;
            set => SetProperty(ref _totalFrames, value);
        }

        public int IndexAtTrack { get; set; }
        
        public string TrackId { get; set; }

        private int _trackStartFrameIndex;
        public int TrackStartFrameIndex
        {
            get => _trackStartFrameIndex;
            // Besides its own notification, the setter raises Duration, and the OnPropertyChanged
            // override adds ToolTipDuration, so both follow the start frame.
            set
            {
                SetProperty(ref _trackStartFrameIndex, value);
                OnPropertyChanged(nameof(Duration));
            }
        }

        private int _trackEndFrameIndex;
        public int TrackEndFrameIndex
        {
            get => _trackEndFrameIndex;
            set
            {
                SetProperty(ref _trackEndFrameIndex, value);
                OnPropertyChanged(nameof(Duration));
            }
        }

        public bool IsNotFound { get; set; }

        private double _canvasLeft;
        public double CanvasLeft
        {
            get => _canvasLeft;
            set => SetProperty(ref _canvasLeft, value);
        }

        /// <summary>
        /// This is the item's own copy; CalDisplayData uses the tick model's FramePerUnit instead.
        /// </summary>
        private double _framePerUnit;
        public double FramePerUnit {
            get => _framePerUnit;
            set => SetProperty(ref _framePerUnit, value);
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// 片段时长
        /// </summary>
        public int Duration =>
            TimeConverter.GetFPSLength(TrackEndFrameIndex - TrackStartFrameIndex);

        /// <summary>
        /// Formats Duration, which is GetFPSLength applied to end minus start, so a start of 100
        /// and an end of 250 give an input of 150.
        /// </summary>
        public string ToolTipDuration => FrameUtil.ConvertToFrameString(Duration);

        /// <summary>
        /// Shared tick model for the timeline. CalDisplayData and the copy command dereference it,
        /// so it must be set before either runs.
        /// </summary>
        public TrackTimeTickModel TrackTimeTickModel { get; set; }

        /// <summary>
        /// Last frame of the visible window as computed by CalDisplayData, which may lie beyond
        /// TrackEndFrameIndex.
        /// </summary>
        private int _trackDisplayEndFrameIndex;
        public int TrackDisplayEndFrameIndex
        {
            get => _trackDisplayEndFrameIndex;
            set => SetProperty(ref _trackDisplayEndFrameIndex, value);
        }

        private int _trackDisplayStartFrameIndex;
        public int TrackDisplayStartFrameIndex
        {
            get => _trackDisplayStartFrameIndex;
            set => SetProperty(ref _trackDisplayStartFrameIndex, value);
        }

        private double _displayStartWidth;

        public double DisplayStartWidth
        {
            get => _displayStartWidth;
            set => SetProperty(ref _displayStartWidth, value);
        }

        private double _displayWidth;

        public double DisplayWidth
        {
            get => _displayWidth;
            set => SetProperty(ref _displayWidth, value);
        }

        private double _currentDisplayWidth;

        private bool _isMain;

        private double _currentPlaceholderWidth;
        public double CurrentPlaceholderWidth
        {
            get => _currentPlaceholderWidth;
            set => SetProperty(ref _currentPlaceholderWidth, value);
        }

        public double CurrentDisplayWidth
        {
            get => _currentDisplayWidth;
            set => SetProperty(ref _currentDisplayWidth, value);
        }

        private bool _dragOver;
        public bool DragOver
        {
            get => _dragOver;
            set => SetProperty(ref _dragOver, value);
        }

        public bool IsMain {
            get => _isMain; 
            set => SetProperty(ref _isMain, value);
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(string propertyName = null) {
            base.OnPropertyChanged(propertyName);
            // The nested call passes ToolTipDuration, which fails this test, so the recursion
            // stops after one level.
            if (propertyName == nameof(TrackStartFrameIndex) || propertyName == nameof(TrackEndFrameIndex))
            {
                OnPropertyChanged(nameof(ToolTipDuration));
            }
        }

        /// <summary>
        /// Maps the visible window to frames and sizes the visible part of the item. For an item on
        /// frames 100 to 300, a window starting at frame 150 and a DisplayWidth covering 100 frames
        /// give a display end of 250. CurrentDisplayWidth then spans 250 − 100 + 1 = 151 frames
        /// from the item start, and CurrentPlaceholderWidth spans the 50 frames before the window.
        /// DisplayWidth and TrackTimeTickModel must be set first.
        /// </summary>
        protected void CalDisplayData()
        {
            var frameStartIndex = TrackTimeTickModel.ParseCanvasLeftToFrameIndex(TrackTimeTickModel.DisplayStartWidth);
            var tempDisplayWidth = DisplayWidth;
            var frameEndIndex = frameStartIndex + TrackTimeTickModel.ParseCanvasLeftToFrameIndex(tempDisplayWidth);

            TrackDisplayStartFrameIndex = frameStartIndex;
            TrackDisplayEndFrameIndex = frameEndIndex;
            // The end is capped at the item's last frame, and the +1 counts both ends of the
            // range.
            var currentDisplayWidth = ParseFramesWidthConver.ParseFramesToWidth((Math.Min(TrackDisplayEndFrameIndex, TrackEndFrameIndex) - TrackStartFrameIndex) + 1, TrackTimeTickModel.FramePerUnit);
            // A window that ends before the item starts gives a negative width, which is clamped
            // to zero.
            if (currentDisplayWidth < 0)
            {
                currentDisplayWidth = 0;
            }
            CurrentDisplayWidth = currentDisplayWidth;
            // Only a window starting after the item's first frame leaves a hidden leading part;
            // otherwise the placeholder is zero.
            CurrentPlaceholderWidth = frameStartIndex > TrackStartFrameIndex ? ParseFramesWidthConver.ParseFramesToWidth((frameStartIndex - TrackStartFrameIndex), TrackTimeTickModel.FramePerUnit) : 0;
        }

        /// <summary>
        /// Source content the item was built from. ConvertToTrackItemModel sets it, while the
        /// effect conversion leaves it null.
        /// </summary>
        public AddClipContent ClipContent { get; set; }

        /// <summary>
        /// Fills an item from clip content, so RawModel must be non-null. The start is assigned
        /// before the end, and each assignment raises Duration.
        /// </summary>
        protected static void ConvertToTrackItemModel<T>(ref T trackItemBaseModel, AddClipContent clipContent, double framePerUnit ) where T : TrackItemBaseModel 
        {
            trackItemBaseModel.IsNotFound = clipContent.RawModel.IsNotFound;
            trackItemBaseModel.Id = clipContent.ID;
            trackItemBaseModel.Name = clipContent.RawModel.DisplayName;
            trackItemBaseModel.TrackId = clipContent.TrackID;
            trackItemBaseModel.TrackStartFrameIndex = clipContent.BeginTime;
            trackItemBaseModel.TrackEndFrameIndex = clipContent.EndTime;
            trackItemBaseModel.IndexAtTrack = clipContent.Index;
            trackItemBaseModel.SourceTotalFrames = clipContent.RawModel.FpsLength;
            trackItemBaseModel.ClipContent = clipContent;

            trackItemBaseModel.FramePerUnit = framePerUnit;
            // When In or Out fails to parse, the matching source frame keeps its previous value,
            // which is 0 on a new item.
            if (int.TryParse(clipContent.In, out int sourceStartFrameIndex))
            {
                trackItemBaseModel.SourceStartFrameIndex = sourceStartFrameIndex;
            }
            if (int.TryParse(clipContent.Out, out int sourceEndFrameIndex))
            {
                trackItemBaseModel.SourceEndFrameIndex = sourceEndFrameIndex;
            }
        }


        /// <summary>
        /// Writes the item back onto an existing AddClipContent, so untouched fields such as
        /// RawModel keep their values. The source frames are written as strings that the parse
        /// above reads back.
        /// </summary>
        protected static void ConvertToAddClipContent<T>(ref AddClipContent clipContent, T trackItemBaseModel) where T : TrackItemBaseModel 
        {
            clipContent.ID = trackItemBaseModel.Id;
            clipContent.TrackID = trackItemBaseModel.TrackId;
            clipContent.BeginTime = trackItemBaseModel.TrackStartFrameIndex;
            clipContent.EndTime = trackItemBaseModel.TrackEndFrameIndex;
            clipContent.Title = trackItemBaseModel.Name;
            clipContent.Index = trackItemBaseModel.IndexAtTrack;
            clipContent.In = trackItemBaseModel.SourceStartFrameIndex.ToString();
            clipContent.Out = trackItemBaseModel.SourceEndFrameIndex.ToString();
        }

        /// <summary>
        /// A new RelayCommand is created on every read of the property.
        /// </summary>
        public ICommand DeleteCmd => new RelayCommand(DeleteCmdHandler);

        private void DeleteCmdHandler()
        {
            // Wraps only this item in a one-element batch for the delete service.
            var deleteTrackItems = new List<DeleteTrackItemDto> { DeleteTrackItemDto.ConvertToDeleteTrackItemDto(this) };
            ServiceFactory.Instance.TrackCommandService.BatchDeleteTrackItem(deleteTrackItems);
        }

        public ICommand EditCmd => new RelayCommand(EditCmdHandler);

        private void EditCmdHandler()
        {
            // The message carries only true and the token, not a reference to this item.
            Messenger.Default.Send(true, TimeLineTokenType.EditTrackItem);
        }

        public ICommand CopyCmd => new RelayCommand(CopyCmdHandler,CopyCmdCanExecute);

        private void CopyCmdHandler()
        {
            // Passes every track of the timeline to the copy service, so what gets copied is
            // decided there rather than by this item.
            ServiceFactory.Instance.CopyPasteService.Copy(this.TrackTimeTickModel.TimeLineVm.Tracks);
        }

        private bool CopyCmdCanExecute()
        {
            // Enabled only when exactly one item is selected anywhere, whether or not it is this
            // one.
            return ServiceFactory.Instance.SelectionService.GetSelected().Count == 1;
        }

        public ICommand PasteCmd => new RelayCommand(PasteCmdHandler,PasteCmdCanExecute);

        //已添加片头，片尾渲染内容，经确认不能删除等操作，故前端不可见功能。随后修改越多
        public bool IsTitleCerdits => this.ClipContent?.RawModel._Type == MaterialType.Text && this.ClipContent.RawModel.IsVideoText();

        private void PasteCmdHandler()
        {
            ServiceFactory.Instance.CopyPasteService.Paste();
        }

        private bool PasteCmdCanExecute()
        {
            // Paste is enabled once the copy service reports that something has been copied.
            return ServiceFactory.Instance.CopyPasteService.ExistsCopy();
        }

    }
}
