/*
 * View model behind the story timeline toolbar. It tracks which timeline item is selected and
 * decides which editing commands can run: split, speed, reverse, crop and zoom. Selection arrives
 * only through the messenger registrations made in the constructor, which fill three separate
 * fields: one for quick split, one for speed and reverse, and one for crop. The commands do not
 * edit the timeline themselves. Once their can-execute checks pass, and for split and crop once a
 * modal dialog returns true, they send a message carrying the selected item to other subscribers.
 */
namespace WelteTra.Modules.StoryModule
{
    using SelneTro.Bll.Services;
    using SelneTro.Common;
    using SelneTro.CropModule;
    using SelneTro.LogFactory;
    using SelneTro.LogFactory.ITF;
    using SelneTro.Models.Base;
    using SelneTro.Models.Interfaces;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.Crop;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.MVVM;
    using SelneTro.SplitTrimModule;
    using SelneTro.StoryTimeline;
    using SelneTro.StoryTimeline.TimeLine;
    using SelneTro.UICommon;
    using SelneTro.UICommon.ITF;
    using SelneTro.UICommon.Unitity.Speed;
    using EnumType = SelneTro.UICommon.EnumType;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 时间轴vm
    /// </summary>
    public class TimeLineVM : ViewModelBase
    {
        /// <summary>
        /// Bound flag that opens the split menu; ExecuteSplit sets it to true and no code in this
        /// class sets it back.
        /// </summary>
        private bool showSlipMenu = false;
        private bool splitEnabled = false;
        /// <summary>
        /// Quick split target: set only for a video clip with an empty TextType, and cleared for
        /// music and for every other selection.
        /// </summary>
        private ITimeLineItem currentSelectedMedia;
        /// <summary>
        /// Speed and reverse target: set for a video clip with an empty TextType or for a music
        /// clip.
        /// </summary>
        private ITimeLineItem speedSelectedItem;
        /// <summary>
        /// Crop target, filled from the separate StoryTimeSelectedItem message rather than from the
        /// active-item message.
        /// </summary>
        private ITimeLineItem timeSelectedItem;


        

        /// <summary>
        /// Hosts the split and crop dialogs; an awaited result of true means the user confirmed.
        /// </summary>
        private IShowModalBox m_showModalBox;

       


        private ILog _logger;


        public bool ShowSlipMenu
        {
            get { return showSlipMenu; }
            set { showSlipMenu = value; OnPropertyChanged("ShowSlipMenu"); }
        }

        /// <summary>
        /// 分割按钮是否为可用状态
        /// </summary>
        public bool SplitEnabled
        {
            get { return splitEnabled; }
            set { splitEnabled = value; OnPropertyChanged("SplitEnabled"); }
        }

        /// <summary>
        /// 打开分割菜单指令
        /// </summary>
        public ICommand SplitCommand { get; set; }

        /// <summary>
        /// 快速分割指令
        /// </summary>
        public ICommand QucikSplitCommand { get; set; }


        /// <summary>
        /// Stays Collapsed until the active-item message carries a video or music clip.
        /// </summary>
        private Visibility speedVisibility = Visibility.Collapsed;
        /// <summary>
        /// 变速按钮是否可用状态
        /// </summary>
        public Visibility SpeedVisibility
        {
            get { return speedVisibility; }
            set { speedVisibility = value; OnPropertyChanged(() => SpeedVisibility); }
        }

        public ICommand SpeedCommand { get; set; }

        /// <summary>
        /// 倒放命令
        /// </summary>
        public ICommand ReverseCommand { get; set; }

        /// <summary>
        /// 裁剪命令
        /// </summary>
        public ICommand CropCommand { get; set; }



        /// <summary>
        /// Zoom starts at 50 and the size commands move it by 1; from 50 it takes 49 decrease steps
        /// to reach 1 and 70 increase steps to reach 120.
        /// </summary>
        private double _timeLineSize = 50;
        /// <summary>
        /// 缩放绑定的值
        /// </summary>
        public double TimeLineSize
        {
            get
            {
                return _timeLineSize;
            }

            set
            {
                SetProperty(ref _timeLineSize, value);
            }
        }

        /// <summary>
        /// 时间轴容器最大尺寸
        /// </summary>
        public double TimeLineMaxSize => 120.0d;

        /// <summary>
        /// 时间轴容器最小尺寸
        /// </summary>
        public double TimeLineMinSize => 1.0d;

        /// <summary>
        /// 放大容器命令
        /// </summary>
        public ICommand IncreaseSizeCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 缩小容器命令
        /// </summary>
        public ICommand DecreaseSizeCommand
        {
            get;
            private set;
        }


        /// <summary>
        ///  构造函数
        /// </summary>
        public TimeLineVM(IShowModalBox in_showModalBox, ILog logger)
        {
            m_showModalBox = in_showModalBox;
            _logger = logger;
            SplitCommand = new CommandBase(ExecuteSplit);
            QucikSplitCommand = new CommandBase(ExecuteQucikSplit, OnCanQucikSplit);
            SpeedCommand = new CommandBase(ExecuteSpeed, OnCanSpeed);
            ReverseCommand = new CommandBase(ExecuteReverse, OnCanReverse);
            CropCommand = new CommandBase(ExecuteCrop, OnCanCrop);
            //时间轴大小和轨道大小进行控制
            DecreaseSizeCommand = new CommandBase(param => TimeLineSize -= 1.0, param => TimeLineSize > TimeLineMinSize);
            IncreaseSizeCommand = new CommandBase(param => TimeLineSize += 1.0, param => TimeLineSize < TimeLineMaxSize);

            //返回选中媒体项  
            MessengerHelper.Register<ITimeLineItem>(this, EnumType.TimeLineTokenType.StoryTimeSelectedItem, StoryTimeSelectedItem);
            // Item1 is the active item and Item2 is a switch that enables splitting on its own; a
            // null tuple clears only the split target and leaves speedSelectedItem and
            // SpeedVisibility as they were.
            MessengerHelper.Register<Tuple<ITimeLineItem, bool>>(this, EnumType.TimeLineTokenType.TimeLinetActiveCaptionItem, (tuple) =>
            {
                if (tuple == null)
                {
                    currentSelectedMedia = null;
                    SplitEnabled = false;
                    return;
                }
                if (tuple.Item1 != null)
                {
                    // Both targets are reset before the type checks, so an earlier selection never
                    // carries over to a new item.
                    speedSelectedItem = null;
                    SpeedVisibility = Visibility.Collapsed;
                    currentSelectedMedia = null;
                    var model = tuple.Item1.ContentData as AddClipContent;
                    // Only a video clip whose RawModel has an empty TextType counts as media for
                    // both quick split and speed.
                    if (model != null && model.RawModel.Category == SelneTro.Models.MediaType.Videos && string.IsNullOrEmpty(model.RawModel.TextType))
                    {
                       
                        // Other content types leave the selection cleared.
                        speedSelectedItem = tuple.Item1;
                        SpeedVisibility = Visibility.Visible;
                        currentSelectedMedia = tuple.Item1;
                    }
                    //音乐
                    var audio = tuple.Item1.ContentData as AudioClipContent;
                    // A music clip enables speed and reverse but not quick split; for example,
                    // music with Item2 false ends with SpeedVisibility Visible and SplitEnabled
                    // false.
                    if (audio != null && audio.ClipData.RawModel.Category == SelneTro.Models.MediaType.Music)
                    {
                        speedSelectedItem = tuple.Item1;
                        SpeedVisibility = Visibility.Visible;
                        currentSelectedMedia = null;
                    }
                }
                else
                {
                    speedSelectedItem = null;
                    SpeedVisibility = Visibility.Collapsed;
                    currentSelectedMedia = null;
                }

                // For example, a null Item1 with Item2 true still enables split, while quick split
                // stays disabled because OnCanQucikSplit checks currentSelectedMedia.
                SplitEnabled = currentSelectedMedia != null || tuple.Item2;
            });
            
        }

        /// <summary>
        /// Stores the crop target; a null item makes OnCanCrop return false.
        /// </summary>
        private void StoryTimeSelectedItem(ITimeLineItem item)
        {
            timeSelectedItem = item;
        }


        /// <summary>
        /// Opens the menu without checking any selection.
        /// </summary>
        private void ExecuteSplit(object sender)
        {
           
                ShowSlipMenu = true;
           
        }

        /// <summary>
        /// 快速分割检测命令
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private bool OnCanQucikSplit(object sender)
        {
            return currentSelectedMedia != null;
        }


        /// <summary>
        /// 快速分割
        /// </summary>
        /// <param name="sender"></param>
        private async void ExecuteQucikSplit(object sender)
        {
            _logger?.Log(LogType.Info, "full split click.");
            if (currentSelectedMedia != null)
            {
                var model = currentSelectedMedia.ContentData as AddClipContent;
                if (model != null)
                {
                    // The main preview is paused before the modal split dialog opens.
                    ApiClient.PauseMainPreview();

                    // A new service for each click collects the dialog's results: VideoSliceSource
                    // holds the split pieces and VideoTrim holds the in and out points.
                    SplitTrimService service = new SplitTrimService();
                    var splitview = new SelneTro.SplitTrimModule.SplitTrimView(model, service);
                 
                    // Nothing is sent unless the dialog returns true.
                    if (await m_showModalBox.ShowModalBoxAsync(splitview))
                    {
                        //分片剪辑
                        if (splitview.Splited && service.VideoSliceSource != null && service.VideoSliceSource.Count > 0)
                        {
                            // Split pieces take precedence; the in/out trim branch runs only when
                            // no non-empty slice list was produced. The whole slice list goes out
                            // with the item under ExecuteSplitSections.
                            Tuple<ITimeLineItem, List<Tuple<int, int, string, string>>> tuple = new Tuple<ITimeLineItem, List<Tuple<int, int, string, string>>>(currentSelectedMedia, service.VideoSliceSource);
                            MessengerHelper.Send<Tuple<ITimeLineItem, List<Tuple<int, int, string, string>>>>(EnumType.TimeLineTokenType.ExecuteSplitSections, tuple);

                        }
                        else if (splitview.IsTrim == SplitType.InOut && service.VideoTrim != null)//i/o 剪裁     
                        {
                            // The In and Out strings are sent exactly as the service filled them,
                            // together with the item, under ExecuteTrim.
                            string videoIn = service.VideoTrim.In;
                            string videoOut = service.VideoTrim.Out;
                            Tuple<ITimeLineItem, string, string> tuple = new Tuple<ITimeLineItem, string, string>(currentSelectedMedia, videoIn, videoOut);
                            MessengerHelper.Send<Tuple<ITimeLineItem, string, string>>(EnumType.TimeLineTokenType.ExecuteTrim, tuple);
                        }

                    }
                }
            }


        }

        private bool OnCanSpeed(object sender)
        {
            // Speed needs the same video-or-music test as OnCanReverse, plus
            // SpeedUtil.CanExecutedSpeed for the item and the command parameter.
            bool flag = false;
            if (speedSelectedItem != null)
            {
                // AddClipContent is tested first; the audio test runs only when the content is not
                // an AddClipContent.
                var model = speedSelectedItem.ContentData as AddClipContent;
                if (model != null)
                {
                    flag = model.RawModel.Category == SelneTro.Models.MediaType.Videos;
                }
                else
                {
                    var audio = speedSelectedItem.ContentData as AudioClipContent;
                    if (audio != null)
                    {
                        flag = audio.ClipData.RawModel.Category == SelneTro.Models.MediaType.Music;
                    }
                }
                if (flag)
                {
                    flag = SpeedUtil.CanExecutedSpeed(speedSelectedItem, sender);
                }
            }
            return flag;
        }

        private void ExecuteSpeed(object sender)
        {
            // The item and the command parameter travel together; the speed change itself is done
            // by the subscriber to ExecuteSpeed.
            MessengerHelper.Send(EnumType.TimeLineTokenType.ExecuteSpeed, Tuple.Create(speedSelectedItem, sender));
        }

        /// <summary>
        /// Same category test as OnCanSpeed but without the SpeedUtil check.
        /// </summary>
        private bool OnCanReverse(object sender)
        {
            bool flag = false;
            if (speedSelectedItem != null)
            {
                var model = speedSelectedItem.ContentData as AddClipContent;
                if (model != null)
                {
                    flag = model.RawModel.Category == SelneTro.Models.MediaType.Videos;
                }
                else
                {
                    var audio = speedSelectedItem.ContentData as AudioClipContent;
                    if (audio != null)
                    {
                        flag = audio.ClipData.RawModel.Category == SelneTro.Models.MediaType.Music;
                    }
                }
            }
            return flag;
        }

        private void ExecuteReverse(object sender)
        {
            // The reversal is carried out by the subscriber to ExecuteReverse.
            MessengerHelper.Send(EnumType.TimeLineTokenType.ExecuteReverse, Tuple.Create(speedSelectedItem, sender));
        }


        private bool OnCanCrop(object sender)
        {
            if(timeSelectedItem == null)
            {
                return false;
            }
            // Crop requires a video-type item whose clip has an empty TextType and whose source is
            // not flagged IsNotFound.
            bool flag = timeSelectedItem.TimeLineItemType == TimeLineItemType.video && string.IsNullOrEmpty((timeSelectedItem.ContentData as AddClipContent).RawModel.TextType);
            var cbaseObj = timeSelectedItem.ContentData as AddClipContent;
            if (flag && cbaseObj.RawModel.IsNotFound)
            {
                flag = false;
            }
            return flag;
        }

        private async void ExecuteCrop(object sender)
        {
            _logger?.Log(LogType.Info, "crop click.");
            // The preview is paused before the crop dialog opens, as in quick split.
            ApiClient.PauseMainPreview();
            CropView cropView = new CropView(timeSelectedItem);

            if (await m_showModalBox.ShowModalBoxAsync((cropView)))
            {
                // On confirm, the item and the crop info from before and after the edit go out on
                // Messenger.Default under TakeCrop, not through the MessengerHelper timeline
                // tokens.
                MVVMLight.Messaging.Messenger.Default.Send(Tuple.Create(timeSelectedItem, cropView.OldCropInfo, cropView.NewCropInfo), MessageTokenType.TakeCrop);
            }
        }


    }

}
