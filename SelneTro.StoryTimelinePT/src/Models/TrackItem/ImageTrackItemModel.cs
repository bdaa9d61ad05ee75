/*
 * Models an image clip on the timeline together with the filters, motions and effects applied to
 * it. ConvertToImageTrackItemModel picks a thumbnail, using a language-specific placeholder when
 * the source is missing. It then runs the shared base conversion and sorts the clip's effect
 * entries into the three collections by material type. Any change to those collections queues a
 * toggle of CalcTitleWidth on the UI dispatcher. The delete commands clear one collection in a
 * copy of the image properties and pass both the unchanged and the cleared copy to the image track
 * service. Dispose detaches the collection handlers.
 */
using GalaSoft.MvvmLight.Messaging;
using SelneTro.MVVM;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Utls;

namespace SelneTro.StoryTimelinePT.Models.TrackItem;

public class ImageTrackItemModel : TrackItemBaseModel, IDisposable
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

    #region 构造函数
    /// <summary>
    /// One handler serves all three collections, and a change in any of them leads to the same
    /// title-width recalculation.
    /// </summary>
    public ImageTrackItemModel()
    {
        Filters = new ObservableCollection<FilterModel>();
        Motions = new ObservableCollection<MotionModel>();
        Effects = new ObservableCollection<FilterModel>();
        Filters.CollectionChanged += Filters_CollectionChanged;
        Motions.CollectionChanged += Filters_CollectionChanged;
        Effects.CollectionChanged += Filters_CollectionChanged;
    }

    private void Filters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // 在UI线程中执行计算标题宽度的逻辑
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            NotifyCalcTitleWidth();
        }));
    }

    #endregion

    #region 字段
    private string _muteHeaderKey;
    private ObservableCollection<FilterModel> _filters;
    private ObservableCollection<FilterModel> _effects;
    private ObservableCollection<MotionModel> _motions;
    //图片资源路径
    private string _sourceFilePath;
    //是否重新计算标题的宽度
    private bool _calcTitleWidth;
    #endregion

    #region 字段属性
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
    /// Track轨片段类型
    /// </summary>
    public override TrackItemType TrackItemType => TrackItemType.ImageTrackItemModel;
    /// <summary>
    /// 图片资源路径
    /// </summary>
    public string SourceFilePath
    {
        get => _sourceFilePath;
        set => SetProperty(ref _sourceFilePath, value);
    }
    /// <summary>
    /// 图片默认的封面
    /// </summary>
    public string DefaultThumbImageFilePath { get; set; }
    public ObservableCollection<FilterModel> Filters
    {
        get => _filters;
        set => SetProperty(ref _filters,value);
    }
    public ObservableCollection<MotionModel> Motions
    {
        get => _motions;
        set => SetProperty(ref _motions, value);
    }
    public ObservableCollection<FilterModel> Effects
    {
        get => _effects;
        set => SetProperty(ref _effects, value);
    }
    /// <summary>
    /// The value itself has no meaning; NotifyCalcTitleWidth flips it, so every flip, true to false
    /// included, only signals a recalculation.
    /// </summary>
    public bool CalcTitleWidth
    {
        get => _calcTitleWidth;
        set => SetProperty(ref _calcTitleWidth, value);
    }
    #endregion

    #region 命令
    /// <summary>
    /// Each read of these properties creates a new RelayCommand bound to the handlers below, and
    /// each command can run only while its collection is non-empty.
    /// </summary>
    public ICommand DeleteFiltersCmd => new RelayCommand(DeleteFiltersCmdHandler, CanDeleteFiltersCmdHandler);

    public ICommand DeleteMotionsCmd => new RelayCommand(DeleteMotionsCmdHandler, CanDeleteMotionsCmdHandler);

    public ICommand DeleteEffectsCmd => new RelayCommand(DeleteEffectsCmdHandler, CanDeleteEffectsCmdHandler);

    private bool CanDeleteEffectsCmdHandler()
    {
        return Effects.Any();
    }

    /// <summary>
    /// 特效Title宽度的计算
    /// </summary>
    private void NotifyCalcTitleWidth()
    {
        // Flipping instead of setting true makes the value differ every time, so each call is a
        // real property change.
        CalcTitleWidth = !CalcTitleWidth;
    }
    
    private void DeleteEffectsCmdHandler()
    {
        // Two copies are made from ClipContent: update keeps the current properties, and target
        // has its effects cleared. The service receives both.
        var update = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(ClipContent);
        var target = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(ClipContent);
        target.Effects.Clear();
        // "Track1" is the main track, the same test that sets IsMain in
        // ConvertToImageTrackItemModel; every other track id goes to the attached-track call.
        if (ClipContent.TrackID == "Track1")
        {
            ServiceFactory.Instance.ImageTrackItemService.SetMainTrackImageBasicProperties(ClipContent, update, target);
        }
        else
        {
            ServiceFactory.Instance.ImageTrackItemService.SetAttachTrackImageBasicProperties(ClipContent, update, target);
        }
    }
    #endregion

    #region 静态创建
    public static ImageTrackItemModel ConvertToImageTrackItemModel(AddClipContent clipContent, double framePerUnit,TrackTimeTickModel trackTimeTickModel)
    {
        var imageTrackItemModel = new ImageTrackItemModel
        {
            IsMain = clipContent.TrackID == "Track1",
            FramePerUnit = framePerUnit,
            SourceFilePath = clipContent.RawModel.SourceFileAddress,
            IsNotFound = clipContent.RawModel.IsNotFound,
            TrackTimeTickModel = trackTimeTickModel,
        };
        if (clipContent.RawModel != null)
        {
            var thumbImageFile = GetDefaultThumbImageFile(clipContent);

            // The File.Exists check means a missing or empty path leaves DefaultThumbImageFilePath
            // null.
            if (File.Exists(thumbImageFile))
            {
                imageTrackItemModel.DefaultThumbImageFilePath = ImageSourceUtil.GetMediaThumbImage(thumbImageFile);
            }
        }


        ConvertToTrackItemModel(ref imageTrackItemModel,clipContent,framePerUnit);

        // Effect entries are split by RawModel._Type. Filter goes to Filters, Motion to Motions
        // and FilterEffect to Effects, and any other type is dropped. Filter and FilterEffect both
        // go through FilterModel.ConvertToFilterModel. Each Add raises CollectionChanged and so
        // queues a title-width toggle.
        foreach (var item in clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Filter))
        {
            imageTrackItemModel.Filters.Add(FilterModel.ConvertToFilterModel(item));
        }
        foreach (var item in clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Motion))
        {
            imageTrackItemModel.Motions.Add(MotionModel.ConvertToMotionModel(item));
        }
        foreach (var item in clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.FilterEffect))
        {
            imageTrackItemModel.Effects.Add(FilterModel.ConvertToFilterModel(item));
        }
    
        return imageTrackItemModel;
    }

    public static CopyPasteImage ConvertToCopyPaste(ImageTrackItemModel trackItem)
    {
        return CopyPasteImage.ConvertFrom(trackItem.ClipContent);
    }

    //获取图片资源的默认显示图片
    private static string GetDefaultThumbImageFile(AddClipContent clipContent)
    {
        // With a RawModel, the result is its ThumImagePath, replaced by a placeholder when the
        // source is missing. Without a RawModel, the result is string.Empty.
        if (clipContent.RawModel != null)
        {
            var thumbImageFile = clipContent.RawModel.ThumImagePath;
            if (clipContent.RawModel.IsNotFound)
            {
                thumbImageFile = Path.Combine(PathUtils.ImagesAppPath, "not found.png");
                // The placeholder follows the current language alias. "ja" and "de" get their own
                // files, while "en", any other alias, or no language (which falls back to "en")
                // keep the plain not-found image.
                switch (LanguageLoader.GetCurrentLanguage()?.Alias ?? "en")
                {
                    case "en":

                        break;
                    case "ja":
                        thumbImageFile = Path.Combine(PathUtils.ImagesAppPath, "not found_ja.png");
                        break;
                    case "de":
                        thumbImageFile = Path.Combine(PathUtils.ImagesAppPath, "not found_de.png");
                        break;
                }
            }
            return thumbImageFile;
        }

        return string.Empty;
    }
    
    public static AddClipContent ConvertToAddClipContent(ImageTrackItemModel videoTrackItemModel)
    {
        // Only Type is set here; the shared ConvertToAddClipContent overload copies the rest from
        // the model.
        var imageClipContent = new AddClipContent
        {
            Type = ClipType.Image.ToString()
        };

        ConvertToAddClipContent(ref imageClipContent, videoTrackItemModel);
        
        return imageClipContent;
    }
    #endregion

    #region 命令处理

    private bool CanDeleteFiltersCmdHandler()
    {
        return Filters.Any();
    }

    /// <summary>
    /// Follows the same pattern as the effects deletion, with Filters cleared in target.
    /// </summary>
    private void DeleteFiltersCmdHandler()
    {
        var update = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(ClipContent);
        var target = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(ClipContent);
        target.Filters.Clear();
        if (ClipContent.TrackID == "Track1")
        {
            ServiceFactory.Instance.ImageTrackItemService.SetMainTrackImageBasicProperties(ClipContent, update, target);
        }
        else
        {
            ServiceFactory.Instance.ImageTrackItemService.SetAttachTrackImageBasicProperties(ClipContent, update, target);
        }
    }

    private bool CanDeleteMotionsCmdHandler()
    {
        return Motions.Any();
    }

    /// <summary>
    /// Motions are cleared in target while update keeps the current ones, and the track id again
    /// selects the main or the attached-track call.
    /// </summary>
    private void DeleteMotionsCmdHandler()
    {
        var update = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(ClipContent);
        var target = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(ClipContent);
        target.Motions.Clear();

        if (ClipContent.TrackID == "Track1")
        {
            ServiceFactory.Instance.ImageTrackItemService.SetMainTrackImageBasicProperties(ClipContent, update,
                target);
        }
        else
        {
            ServiceFactory.Instance.ImageTrackItemService.SetAttachTrackImageBasicProperties(ClipContent, update,
                target);
        }
        
    }
    #endregion
    public override void Dispose()
    {
        // Detaching the handlers stops later collection changes from queueing title-width work on
        // the dispatcher.
        base.Dispose();
        // 解除事件订阅
        Filters.CollectionChanged -= Filters_CollectionChanged;
        Motions.CollectionChanged -= Filters_CollectionChanged;
        Effects.CollectionChanged -= Filters_CollectionChanged;
    }
}
