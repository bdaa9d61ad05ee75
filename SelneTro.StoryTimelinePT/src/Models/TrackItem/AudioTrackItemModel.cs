/*
 * Models one audio clip on the timeline and keeps its waveform ticks matched to the visible part
 * of the clip. ConvertToTrackItemModel builds the item from an AddClipContent and then runs the
 * shared base conversion. ConvertToAddClipContent and ConvertToCopyPaste turn the item back into
 * clip or clipboard data. A FramePerUnit change, or a call to SetDisplayStartWidthAndDisplayWidth,
 * runs RefreshDisplayThumbImages. That method either releases the cached waveform when the clip is
 * out of view or asks AudioImageCache for ticks, which SetThumbImage then applies on the UI
 * thread.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.Models.JsonModels;
using SelneTro.UICommon.Unitity.Speed;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Cache.Audio;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem;

public class AudioTrackItemModel : TrackItemBaseModel
{
    #region Translation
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
    #endregion

    #region 字段
    private string _muteHeaderKey;
    private ObservableCollection<AudioVisualTickModel> _audioVisualTicks;
    private string _audioImagePath;
    private bool _isAudioClosed;
    private double _sourceSpeed;
    private bool _isReverse;
    private string _sourceFilePath;
    #endregion

    #region 字段属性
    /// <summary>
    /// Setting the key raises the change for MuteHeader rather than for itself, because MuteHeader
    /// is computed from the key on every read.
    /// </summary>
    public string MuteHeaderKey
    {
        get => _muteHeaderKey;
        set
        {
            _muteHeaderKey = value;
            OnPropertyChanged(nameof(MuteHeader));
        }
    }
    [Translation]
    public string MuteHeader => MuteHeaderKey._T();
    /// <summary>
    /// Within this class the list is only replaced as a whole by SetThumbImage, so each waveform
    /// update is a single property change.
    /// </summary>
    public ObservableCollection<AudioVisualTickModel> AudioVisualTicks
    {
        get => _audioVisualTicks;
        set => SetProperty(ref _audioVisualTicks, value);
    }
    public string AudioImagePath
    {
        get => _audioImagePath;
        set => SetProperty(ref _audioImagePath, value);
    }
    /// <summary>
    /// 是否悬浮关闭音频轨
    /// </summary>
    public bool IsAudioClosed
    {
        get => _isAudioClosed;
        set => SetProperty(ref _isAudioClosed, value);
    }
    /// <summary>
    /// 声音原始的速度
    /// </summary>
    public double SourceSpeed
    {
        get => _sourceSpeed;
        set => SetProperty(ref _sourceSpeed, value);
    }
    /// <summary>
    /// 轨道片段类型
    /// </summary>
    public override TrackItemType TrackItemType => TrackItemType.AudioTrackItemModel;

    /// <summary>
    /// 音频是否逆序
    /// </summary>
    public bool IsReverse
    {
        get => _isReverse;
        set => SetProperty(ref _isReverse, value);
    }
    /// <summary>
    /// 音频源文件路径
    /// </summary>
    public string SourceFilePath
    {
        get => _sourceFilePath;
        set => SetProperty(ref _sourceFilePath, value);
    }
    #endregion

    #region 静态创建
    public static AudioTrackItemModel ConvertToTrackItemModel(AddClipContent clipContent,double framePerUnit,TrackTimeTickModel trackTimeTickModel)
    {
        // TrackTimeTickModel is set here, before the base conversion, because
        // RefreshDisplayThumbImages does nothing while it is null.
        var audioTrackItemModel = new AudioTrackItemModel
        {
            SourceSpeed = SpeedUtil.GetSpeedValue(clipContent.Resource),
            SourceFilePath = clipContent.RawModel.SourceFileAddress,
            TrackTimeTickModel = trackTimeTickModel,
            IsNotFound = clipContent.RawModel.IsNotFound
        };

        //基类的参数转换
        ConvertToTrackItemModel(ref audioTrackItemModel,clipContent,framePerUnit);

        // A missing source gets a placeholder image, and RefreshDisplayThumbImages stops before
        // querying the cache for such clips, so no waveform replaces it.
        if (audioTrackItemModel.IsNotFound)
        {
            audioTrackItemModel.AudioImagePath = Path.Combine(PathUtils.ImagesAppPath, "audio not found.png");
        }
   

        return audioTrackItemModel;
    }


    public static SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste.CopyPasteAudio ConvertToCopyPaste(AudioTrackItemModel trackItem)
    {
        return SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste.CopyPasteAudio.ConvertFrom(trackItem.ClipContent);
    }
    public static AddClipContent ConvertToAddClipContent(AudioTrackItemModel audioTrackItemModel)
    {
        // Only Type is set here; the shared ConvertToAddClipContent overload fills the remaining
        // fields from the model.
        var audioClipContent = new AddClipContent
        {
            Type = ClipType.Audio.ToString()
        };
        ConvertToAddClipContent(ref audioClipContent,audioTrackItemModel);
        return audioClipContent;
    }
    #endregion

    #region 重写
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // Every FramePerUnit change reloads the ticks for the new scale.
        if (propertyName == nameof(FramePerUnit))
        {
            RefreshDisplayThumbImages();
        }
    }
    #endregion

    #region 音频封面设置
    /// <summary>
    /// 加载实际显示的图片
    /// </summary>
    public void RefreshDisplayThumbImages()
    {
        if (TrackTimeTickModel == null)
        {
            return;
        }
        // Display indices are recomputed before the not-found check, so a missing clip still has
        // its display range updated.
        CalDisplayData();

        if (IsNotFound)
        {
            return;
        }

        //获取实际显示部分开始和结束帧位置
        var displayStartFrameIndex = TrackDisplayStartFrameIndex;
        var displayEndFrameIndex = TrackDisplayEndFrameIndex;

        //如果片段整体超左边界或者超右边界，则清空缓存并返回
        if (displayStartFrameIndex > TrackEndFrameIndex || displayEndFrameIndex < TrackStartFrameIndex)
        {
            var audioThumbImageParamDto = AudioThumbImageParam.CreateAudioThumbImageParamDto(this);
            AudioImageCache.Instance.DisposeThumbImage(audioThumbImageParamDto);
            return;
        }

        UpdateThumbImages();
    }

    private void UpdateThumbImages()
    {
        // A zero FramePerUnit, an empty or inverted source range (start 50, end 50 gives 0), or a
        // display start past the clip end each skip the query.
        if (FramePerUnit == 0) return;

        if (SourceEndFrameIndex - SourceStartFrameIndex <= 0) return;

        if (TrackDisplayStartFrameIndex > TrackEndFrameIndex) return;


        var audioThumbImageParamDto = AudioThumbImageParam.CreateAudioThumbImageParamDto(this);

        // The cache delivers its result by calling SetThumbImage instead of returning it.
        AudioImageCache.Instance.QueryThumbImage(audioThumbImageParamDto, SetThumbImage);
    }

    private void SetThumbImage(AudioThumbImageData audioThumbImage)
    {
        // Dispatcher.Invoke runs the update on the UI thread and blocks the caller until it
        // finishes. A null result or a null tick list leaves the current ticks as they are.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            if (audioThumbImage?.AudioVisualTicks == null) return;
            AudioVisualTicks = new ObservableCollection<AudioVisualTickModel>(audioThumbImage.AudioVisualTicks);
        });
    }

    #endregion

    public void SetDisplayStartWidthAndDisplayWidth(double displayStartWidth,double displayWidth)
    {
        DisplayWidth = displayWidth;
        RefreshDisplayThumbImages();
    }
}
