/*
 * Represents one video clip on the timeline as a bindable model. ConvertToVideoTrackItemModel
 * builds it from an AddClipContent, sorting the clip's effects into filter, motion and effect
 * lists and setting its audio and reverse flags; ConvertToAddClipContent and ConvertToCopyPaste
 * turn clip data back into other shapes. The menu commands do not edit the model directly: they
 * send before and after property snapshots built from ClipContent to VideoTrackItemService.
 * Thumbnails and the audio waveform are requested from shared caches when FramePerUnit or the
 * display width changes. Each refresh issues a new ThumbCacheId, so images that arrive for an
 * older request are dropped.
 */
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.JsonModels;
using SelneTro.UICommon.Unitity.Speed;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.MVVM;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Cache.Video;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.Common.Base;
using SelneTro.StoryTimelinePT.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Utls;
using SelneTro.Translation;
using SelneTro.StoryTimelinePT.Cache.Audio;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Helper;

namespace SelneTro.StoryTimelinePT.Models.TrackItem;

public class VideoTrackItemModel : TrackItemBaseModel, IDisposable
{
    private ObservableCollection<AudioVisualTickModel> _audioVisualTicks;

    /// <summary>
    /// Guards ThumbImageFilePaths and _thumbImageFrameIndexList, because cache callbacks add images
    /// while a refresh may be clearing them.
    /// </summary>
    private object _lockObject = new();

    private string _defaultThumbImageFilePath;

    private ObservableCollection<FilterModel> _effects;

    private ObservableCollection<FilterModel> _filters;

    private bool _hasAudio;

    private bool _isClosedAudio;


    private bool _isMuteAudio;

    private bool _isReverse;


    private bool _showAudioGrid;
    private bool _showAttachTrackAudioGrid;
    private ObservableCollection<MotionModel> _motions;

    private string _sourceFilePath;

    private double _sourceSpeed;

    private ObservableCollection<ThumbImageFilePathEntity> _thumbImageFilePaths;

    private readonly IList<int> _thumbImageFrameIndexList = new List<int>();

    private string _videoAudioImage;

    private string _muteHeaderKey;

    private bool _calcTitleWidth;

    /// <summary>
    /// Every change to any of the three effect collections schedules a title-width recalculation;
    /// the handlers are removed in Dispose.
    /// </summary>
    public VideoTrackItemModel()
    {
        Filters = new ObservableCollection<FilterModel>();
        Motions = new ObservableCollection<MotionModel>();
        Effects = new ObservableCollection<FilterModel>();
        Filters.CollectionChanged += Filters_CollectionChanged;
        Motions.CollectionChanged += Filters_CollectionChanged;
        Effects.CollectionChanged += Filters_CollectionChanged;
    }

    private void Filters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // BeginInvoke queues the notification on the UI dispatcher without waiting, so changes
        // raised off the UI thread do not block.
        Application.Current.Dispatcher.BeginInvoke(() => { NotifyCalcTitleWidth(); });
    }

    /// <summary>
    /// Identifies the current thumbnail request; it is replaced on every refresh and compared
    /// against each incoming image.
    /// </summary>
    public string ThumbCacheId { get; private set; }

    public ObservableCollection<AudioVisualTickModel> AudioVisualTicks
    {
        get => _audioVisualTicks;
        set
        {
            SetProperty(ref _audioVisualTicks, value);
        }
    }

    public override TrackItemType TrackItemType => TrackItemType.Video;

    public bool IsReverse
    {
        get => _isReverse;
        set
        {
            SetProperty(ref _isReverse, value);
        }
    }

    public double SourceSpeed
    {
        get => _sourceSpeed;
        set => SetProperty(ref _sourceSpeed, value);
    }

    public string SourceFilePath
    {
        get => _sourceFilePath;
        set => SetProperty(ref _sourceFilePath, value);
    }

    public string DefaultThumbImageFilePath
    {
        get => _defaultThumbImageFilePath;
        set => SetProperty(ref _defaultThumbImageFilePath, value);
    }

    public ObservableCollection<FilterModel> Filters
    {
        get => _filters;
        set
        {
            SetProperty(ref _filters, value);
        }
    }

    public ObservableCollection<MotionModel> Motions
    {
        get => _motions;
        set
        {
            SetProperty(ref _motions, value);
        }
    }

    public ObservableCollection<FilterModel> Effects
    {
        get => _effects;
        set
        {
            SetProperty(ref _effects, value);
        }
    }

    public bool ShowAudioGrid
    {
        get
        {
            return _showAudioGrid;
        }
        set
        {
            SetProperty(ref _showAudioGrid, value);
        }
    }

    public bool ShowAttachTrackAudioGrid
    {
        get => _showAttachTrackAudioGrid;
        set => SetProperty(ref _showAttachTrackAudioGrid, value);
    }

    public bool HasAudio
    {
        get => _hasAudio;
        set
        {
            SetProperty(ref _hasAudio, value);
            // Audio presence also drives whether the audio grid is shown, so setting HasAudio
            // overwrites any earlier ShowAudioGrid value.
            ShowAudioGrid = value;
        }
    }

    public string VideoAudioImage
    {
        get => _videoAudioImage;
        set
        {
            SetProperty(ref _videoAudioImage, value);
        }
    }

    public bool IsMuteAudio
    {
        get => _isMuteAudio;
        set
        {
            SetProperty(ref _isMuteAudio, value);
        }
    }

    public bool IsClosedAudio
    {
        get => _isClosedAudio;
        set
        {
            SetProperty(ref _isClosedAudio, value);
            // IsMuteAudio is kept as the opposite of IsClosedAudio, and the menu header key is
            // switched to offer the reverse action.
            IsMuteAudio = !value;
            MuteHeaderKey = _isClosedAudio ? "TrackItem_Unmute_Audio" : "TrackItem_Mute_Audio";
        }
    }
    [Translation("TrackItem_Edit")]
    public string Edit_Name { get; private set; }
    [Translation("Common_Delete")]
    public string Delete_Name { get; private set; }
    [Translation("TrackItem_Copy")]

    public string Copy_Name { get; private set; }
    [Translation("TrackItem_Paste")]
    public string Paste_Name { get; private set; }
    [Translation("Common_Mute")]

    public string Mute_ToolTip { get; private set; }
    [Translation("Common_Unmute")]
    public string Unmute_ToolTip { get; private set; }
    [Translation("TrackItem_Split_ToolTip")]

    public string Split_ToolTip { get; private set; }
    public string MuteHeaderKey
    {
        get => _muteHeaderKey;
        set
        {
            _muteHeaderKey = value;
            // The notification is raised for MuteHeader rather than for this property, because the
            // binding shows the translated header derived from this key.
            OnPropertyChanged("MuteHeader");
        }
    }

    /// <summary>
    /// Has no backing field: each read translates the current MuteHeaderKey through
    /// LanguageExtend._T.
    /// </summary>
    [Translation]
    public string MuteHeader
    {
        get
        {
            return LanguageExtend._T(MuteHeaderKey);
        }
    }

    /// <summary>
    /// Only the change matters, not the value: NotifyCalcTitleWidth flips it so a property-changed
    /// notification is raised each time.
    /// </summary>
    public bool CalcTitleWidth
    {
        get => _calcTitleWidth;
        set
        {
            SetProperty(ref _calcTitleWidth, value);
        }
    }

    public ObservableCollection<ThumbImageFilePathEntity> ThumbImageFilePaths
    {
        get => _thumbImageFilePaths;
        set => SetProperty(ref _thumbImageFilePaths, value);
    }
    /// <summary>
    /// Each read creates a new RelayCommand; its can-execute check becomes false once Filters is
    /// empty.
    /// </summary>
    public ICommand DeleteFiltersCmd
    {
        get
        {
            return new RelayCommand(DeleteFiltersCmdHandler, CanDeleteFiltersCmdHandler);
        }
    }
    public ICommand DeleteEffectsCmd
    {
        get
        {
            return new RelayCommand(DeleteEffectsCmdHandler, CanDeleteEffectsCmdHandler);
        }
    }
    public ICommand DeleteMotionsCmd
    {
        get
        {
            return new RelayCommand(DeleteMotionsCmdHandler, CanDeleteMotionsCmdHandler);
        }
    }
    public ICommand CloseAudioCmd
    {
        get
        {
            return new RelayCommand(CloseAudioCmdHandler, CanCloseAudioCmdHandler);
        }
    }

    private bool CanDeleteEffectsCmdHandler()
    {
        return Effects.Any();
    }

    private void NotifyCalcTitleWidth()
    {
        CalcTitleWidth = !CalcTitleWidth;
    }

    private void DeleteEffectsCmdHandler()
    {
        // Two separate snapshots are built from the same ClipContent so that clearing one leaves
        // the other as the unchanged state handed to the service.
        var originProperties = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(ClipContent, false);
        var properties = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(ClipContent, false);
        properties.Effects.Clear();
        // The model's own Effects collection is not touched here; whatever the service does with
        // the two snapshots determines the result.
        SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.SetBasicProperties(ClipContent, originProperties, properties);
    }

    private bool CanDeleteFiltersCmdHandler()
    {
        return Filters.Any();
    }

    private void DeleteFiltersCmdHandler()
    {
        var originProperties = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(ClipContent, false);
        var properties = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(ClipContent, false);
        properties.Filters.Clear();
        SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.SetBasicProperties(ClipContent, originProperties, properties);
    }

    private bool CanDeleteMotionsCmdHandler()
    {
        return Motions.Any();
    }

    private void DeleteMotionsCmdHandler()
    {
        var originProperties = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(ClipContent, false);
        var properties = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(ClipContent, false);
        properties.Motions.Clear();
        SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.SetBasicProperties(ClipContent, originProperties, properties);
    }

    public static VideoTrackItemModel ConvertToVideoTrackItemModel(AddClipContent clipContent,
        double framePerUnit, TrackTimeTickModel trackTimeTickModel)
    {
        // Initializer order matters: the HasAudio setter also sets ShowAudioGrid, and the
        // IsClosedAudio setter sets IsMuteAudio and MuteHeaderKey. IsNotFound stays false when
        // RawModel is null.
        var model = new VideoTrackItemModel
        {
            TrackId = clipContent.TrackID,
            IsMain = clipContent.TrackID == "Track1",
            SourceSpeed = SpeedUtil.GetSpeedValue(clipContent.Resource),
            FramePerUnit = framePerUnit,
            SourceFilePath = clipContent.RawModel?.PreviewPath,
            ThumbImageFilePaths = new ObservableCollection<ThumbImageFilePathEntity>(),
            HasAudio = !string.IsNullOrEmpty(clipContent.RawModel?.BarFile),
            IsClosedAudio = SpeedUtil.IsClosedAudio(clipContent),
            TrackTimeTickModel = trackTimeTickModel,
            IsReverse = SpeedUtil.GetIsReverse(clipContent.Resource),
            IsNotFound = clipContent.RawModel != null && clipContent.RawModel.IsNotFound
        };
        // The default thumbnail is used only when the resolved file exists on disk; otherwise
        // DefaultThumbImageFilePath stays null.
        if (clipContent.RawModel != null)
        {
            var defaultThumbImageFile = GetDefaultThumbImageFile(clipContent);
            if (File.Exists(defaultThumbImageFile))
            {
                model.DefaultThumbImageFilePath = ImageSourceUtil.GetMediaThumbImage(defaultThumbImageFile);
            }
        }
        ConvertToTrackItemModel(ref model, clipContent, framePerUnit);
        // Effects are split by material type: Filters go to Filters, Animation to Motions and
        // VideoEffects to Effects. Any other type is skipped, and each Add queues a title-width
        // notification.
        foreach (var item in clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Filters))
        {
            model.Filters.Add(FilterModel.ConvertToFilterModel(item));
        }
        foreach (var item in clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Animation))
        {
            model.Motions.Add(MotionModel.ConvertToMotionModel(item));
        }
        foreach (var item in clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.VideoEffects))
        {
            model.Effects.Add(FilterModel.ConvertToFilterModel(item));
        }
        return model;
    }

    public static CopyPasteVideo ConvertToCopyPaste(VideoTrackItemModel trackItem)
    {
        return CopyPasteVideo.ConvertFrom(trackItem.ClipContent);
    }

    /// <summary>
    /// Returns the clip's own thumbnail path, or a bundled not-found image when the source is
    /// missing. Returns an empty string only when RawModel is null.
    /// </summary>
    private static string GetDefaultThumbImageFile(AddClipContent clipContent)
    {
        if (clipContent.RawModel != null)
        {
            var defaultThumbImageFile = clipContent.RawModel.ThumImagePath;
            if (clipContent.RawModel.IsNotFound)
            {
                defaultThumbImageFile = Path.Combine(PathUtils.ImagesAppPath,"not found.png");
                Language currentLanguage = LanguageLoader.GetCurrentLanguage();
                // A null language or alias is treated as "en". Only "ja" and "de" get localized
                // images, and every other alias keeps the English default.
                switch (currentLanguage?.Alias?? "en")
                {
                    case "en":
                        break;
                    case "ja":
                        defaultThumbImageFile =Path.Combine(PathUtils.ImagesAppPath, "not found_ja.png");
                        break;
                    case "de":
                        defaultThumbImageFile =Path.Combine(PathUtils.ImagesAppPath, "not found_de.png");
                        break;
                    default:
                        break;
                }
            }
            return defaultThumbImageFile;
        }
        return string.Empty;
    }


    public static AddClipContent ConvertToAddClipContent(VideoTrackItemModel videoTrackItemModel)
    {
        // The clip type is stored as the enum's name string. The overload taking the model by ref
        // fills in the remaining fields.
        var model = new AddClipContent()
        {
            Type = ClipType.Video.ToString()
        };
        ConvertToAddClipContent(ref model, videoTrackItemModel);
        return model;
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // A zoom change alters how many frames one unit covers, so thumbnails and audio must be
        // requested again.
        if (propertyName == "FramePerUnit")
        {
            RefreshDisplayThumbImages();
        }
    }

    public void RefreshDisplayThumbImages()
    {
        // Without a tick model no refresh happens at all, and the old ThumbCacheId and cache
        // entries are kept.
        if (TrackTimeTickModel == null)
        {
            return;
        }
        var preThumbCacheId = ThumbCacheId;
        // The new id is assigned before the old cache entry is disposed, so images still arriving
        // for the previous request fail the id checks in SetThumbImage and AddThumbImage.
        ThumbCacheId = Guid.NewGuid().ToString("N");
        //刷新缩略图
        SingletonBase<VideoThumbImageCache>.Instance.DisposeThumbImage(preThumbCacheId);

        CalDisplayData();

        var trackDisplayStartFrameIndex = TrackDisplayStartFrameIndex;
        var trackDisplayEndFrameIndex = TrackDisplayEndFrameIndex;
        // Skips the requests when the display window lies wholly outside the clip. For example, a
        // clip at frames 100–200 with a window of 250–400 gives 250 > 200, so nothing is
        // requested. The old images were already disposed above.
        if(trackDisplayStartFrameIndex> TrackEndFrameIndex || trackDisplayEndFrameIndex < TrackStartFrameIndex)
        {
            return;
        }

        UpdateThumbImages();
        UpdateAudioImage();

    }

    public void UpdateThumbImages()
    {
        // The IsNotFound exception means a missing-source clip on any track still gets its
        // placeholder thumbnails.
        if (TrackId!= "Track1" && !IsNotFound)//不是主轨不刷新图片
        {
            return;
        }
        if (ThumbImageFilePaths == null)
        {
            return;
        }

        if (FramePerUnit == 0)
        {
            return;
        }
        // A source range of zero or negative length, such as start 50 and end 50, has no frames to
        // sample.
        if(SourceEndFrameIndex - SourceStartFrameIndex <= 0)
        {
            return;
        }
        // Clears before querying so the list only collects images tagged with the id set by the
        // last refresh.
        ClearThumbImage();

        SingletonBase<VideoThumbImageCache>.Instance.QueryThumbImage(this, SetThumbImage);
    }

    private void ClearThumbImage()
    {
        lock (_lockObject)
        {
            ThumbImageFilePaths.Clear();
            _thumbImageFrameIndexList.Clear();
        }
    }

    /// <summary>
    /// The same guards as the thumbnails apply, plus non-zero track and display end frames. Unlike
    /// the thumbnail path, missing clips never get a waveform.
    /// </summary>
    public void UpdateAudioImage()
    {
        if (IsNotFound)
        {
            return;
        }
        if (TrackId != "Track1")
        {
            return;
        }
        if (FramePerUnit == 0)
        {
            return;
        }

        if (TrackEndFrameIndex == 0)
        {
            return;
        }
        if (TrackDisplayEndFrameIndex == 0)
        {
            return;
        }
        if (SourceEndFrameIndex - SourceStartFrameIndex <= 0)
        {
            return;
        }
        if (HasAudio)
        {
            var param = AudioThumbImageParam.CreateAudioThumbImageParamDto(this);

            SingletonBase<AudioImageCache>.Instance.QueryThumbImage(param, SetAudioImage);
        }

    }

    private void SetAudioImage(AudioThumbImageData videoAudioImage)
    {
        // Invoke blocks the caller until the UI thread applies the result. Null data or null ticks
        // leave the previous waveform in place, and valid data replaces the whole collection.
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (videoAudioImage?.AudioVisualTicks == null)
            {
                return;
            }

            AudioVisualTicks = new ObservableCollection<AudioVisualTickModel>(videoAudioImage.AudioVisualTicks);
        });

    }

    private bool CanCloseAudioCmdHandler()
    {

        // Clips without audio, or whose source is missing, cannot toggle audio.
        return HasAudio && !IsNotFound;
    }

    private void CloseAudioCmdHandler()
    {
        // Selects this item alone before the request is sent. The request asks for the opposite of
        // the current state: a closed clip (true) sends IsMute false to restore sound.
        // IsClosedAudio is not changed here.
        SingletonBase<ServiceFactory>.Instance.SelectionService.SingleSelectedAndNotify(this);
        //要静音/还原
        var isClosedVolume = !IsClosedAudio;
        var dto = new SetMuteVideoTrackItemDto
        {
            Id = Id,
            TrackId = TrackId,
            IsMute = isClosedVolume
        };
        SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.SetMute(dto);
    }

    private void SetThumbImage(VideoThumbImage thumbImage)
    {
        // The first check runs on the calling thread so stale images are not even queued. The
        // check is repeated on the dispatcher and again under the lock, because a refresh can
        // change ThumbCacheId between those steps.
        if (thumbImage.ThumbCacheId != ThumbCacheId)
        {
            return;
        }
        // Background priority lets thumbnail additions yield to input and rendering on the UI
        // thread.
        Application.Current.Dispatcher.BeginInvoke(
            () =>
            {
                AddThumbImage(thumbImage);

            }, System.Windows.Threading.DispatcherPriority.Background);
    }

    private void AddThumbImage(VideoThumbImage thumbImage)
    {
        if (thumbImage.ThumbCacheId != ThumbCacheId)
        {
            return;
        }


        lock (_lockObject)
        {
            if (thumbImage.ThumbCacheId != ThumbCacheId)
            {
                return;
            }
            ThumbImageFilePaths.Add(new ThumbImageFilePathEntity { Width = thumbImage.Width, FilePath = thumbImage.ThumbFile });
        }
    }

    /// <summary>
    /// Only the width is stored, and every call triggers a full thumbnail and audio refresh.
    /// </summary>
    public void SetDisplayStartWidthAndDisplayWidth(double displayStartWidth, double displayWidth)
    {
        DisplayWidth = displayWidth;
        RefreshDisplayThumbImages();
    }

    /// <summary>
    /// Detaches the title-width handler from the collections currently held in Filters, Motions and
    /// Effects.
    /// </summary>
    public override void Dispose()
    {
        Filters.CollectionChanged -= Filters_CollectionChanged;
        Motions.CollectionChanged -= Filters_CollectionChanged;
        Effects.CollectionChanged -= Filters_CollectionChanged;
    }
}

/// <summary>
/// Bindable entry for one thumbnail image, holding its file path and the width it occupies.
/// </summary>
public class ThumbImageFilePathEntity : TranslationViewModel
{
    private string _filePath;
    private int _width;

    public string FilePath
    {
        get => _filePath;
        set => SetProperty(ref _filePath, value);
    }

    public int Width
    {
        get => _width;
        set => SetProperty(ref _width, value);
    }

}
