/*
 * Holds the timeline ruler's zoom state and converts between frame indices and canvas positions.
 * The constructor fills an eleven-entry zoom table (levels 0 to 10) and reads the extension width
 * before any setter runs. Setting Scale applies a table entry, whose FramePerUnit assignment
 * re-runs AutoSize to recompute EndFrameIndex from DisplayWidth, RealEndFrameIndex and the
 * extension, and then invokes CenterPlayLineByZoomInOrOut. ZoomToFit works the other way: it
 * derives FramePerUnit from RealEndFrameIndex and DisplayWidth and writes the matching level into
 * the scale field without applying the table.
 */
using SelneTro.Config.ITF;
using SelneTro.Config.Model;
using SelneTro.DependencyInjection;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Models.Track
{
    /// <summary>
    /// 时间刻度模型
    /// </summary>
    public class TrackTimeTickModel : TranslationViewModel
    {
        /// <summary>
        /// 时间轴延长线宽度
        /// </summary>
        private int _timeLineExtensionWidth;

        public TimeLineVm TimeLineVm { get; set; }

        /// <summary>
        /// 开始帧号
        /// </summary>
        private int _startFrameIndex;

        /// <summary>
        /// 结束帧号
        /// </summary>
        private int _endFrameIndex;

        /// <summary>
        /// 每单位帧数
        /// </summary>
        private double _framePerUnit;

        /// <summary>
        /// 每秒帧数
        /// </summary>
        private double _fps;

        /// <summary>
        /// 播放线对应帧号
        /// </summary>
        private double _playLineFrameIndex;

        /// <summary>
        /// 是否允许分割
        /// </summary>
        private bool _canSplit;

        /// <summary>
        /// 放大或缩小后的更新播放线
        /// </summary>
        public Action<int> CenterPlayLineByZoomInOrOut { get; set; }

        /// <summary>
        /// 开始帧号
        /// </summary>
        public int StartFrameIndex
        {
            get => _startFrameIndex;
            set => SetProperty(ref _startFrameIndex, value);
        }

        /// <summary>
        /// 结束帧号
        /// </summary>
        public int EndFrameIndex
        {
            get => _endFrameIndex;
            set => SetProperty(ref _endFrameIndex, value);
        }

        /// <summary>
        /// 每单位帧数
        /// </summary>
        public double FramePerUnit
        {
            get => _framePerUnit;
            set
            {
                SetProperty(ref _framePerUnit, value);
                // AutoSize runs after every assignment, whether or not the value changed, so any
                // FramePerUnit write (zoom table, ZoomToFit or an initializer) replaces
                // EndFrameIndex.
                AutoSize();
            }
        }

        //真实的最后一帧
        private int _realEndFrameIndex = 0;

        /// <summary>
        /// 真实的最后一帧
        /// </summary>
        public int RealEndFrameIndex
        {
            get => _realEndFrameIndex;
            set => SetProperty(ref _realEndFrameIndex, value);
        }

        /// <summary>
        /// 每秒帧数
        /// </summary>
        public double Fps
        {
            get => _fps;
            set => SetProperty(ref _fps, value);
        }

        /// <summary>
        /// 播放线对应帧号
        /// </summary>
        public double PlayLineFrameIndex
        {
            get => _playLineFrameIndex;
            set => SetProperty(ref _playLineFrameIndex, value);
        }

        /// <summary>
        /// 是否允许分割
        /// </summary>
        public bool CanSplit
        {
            get => _canSplit;
            set => SetProperty(ref _canSplit, value);
        }

        /// <summary>
        /// Divisor in CalFramePerUint's key, so it has to be set before Scale; Default assigns it
        /// first.
        /// </summary>
        public double MaxScale { get; set; }

        public double MinScale { get; set; }

        /// <summary>
        /// 缩放
        /// </summary>
        private double _scale;

        /// <summary>
        /// 缩放
        /// </summary>
        public double Scale
        {
            get => _scale;
            set
            {
                SetProperty(ref _scale, value);
                // The table is applied before the callback, so the callback runs with FramePerUnit
                // and EndFrameIndex already at the new level.
                CalFramePerUint();

                // The play line frame is truncated, so 120.7 is passed as 120.
                CenterPlayLineByZoomInOrOut?.Invoke((int)PlayLineFrameIndex);
            }
        }

        /// <summary>
        /// 时间刻度左偏移
        /// </summary>
        private double _timeTickMarginLeft;

        /// <summary>
        /// 时间刻度左偏移
        /// </summary>
        public double TimeTickMarginLeft
        {
            get => _timeTickMarginLeft;
            set => SetProperty(ref _timeTickMarginLeft, value);
        }

        /// <summary>
        /// 显示区域起始宽度
        /// </summary>
        private double _displayStartWidth;

        /// <summary>
        /// 显示区域起始宽度
        /// </summary>
        public double DisplayStartWidth
        {
            get => _displayStartWidth;
            set => SetProperty(ref _displayStartWidth, value);
        }

        /// <summary>
        /// 显示区域宽度
        /// </summary>
        private double _displayWidth;

        /// <summary>
        /// 显示区域宽度
        /// </summary>
        public double DisplayWidth
        {
            get => _displayWidth;
            set => SetProperty(ref _displayWidth, value);
        }

        /// <summary>
        /// 时间刻度文字展示间距
        /// </summary>
        private double _timeTickTextDisplayInterval;

        /// <summary>
        /// 时间刻度文字展示间距
        /// </summary>
        public double TimeTickTextDisplayInterval
        {
            get => _timeTickTextDisplayInterval;
            set => SetProperty(ref _timeTickTextDisplayInterval, value);
        }

        /// <summary>
        /// 单位刻度之间距离
        /// </summary>
        private double _widthPerTimeTick;

        /// <summary>
        /// 单位刻度之间距离
        /// </summary>
        public double WidthPerTimeTick
        {
            get => _widthPerTimeTick;
            set => SetProperty(ref _widthPerTimeTick, value);
        }

        /// <summary>
        /// Zoom levels keyed 0 to 10; SetZoomToFitScale indexes keys 0 to 10 directly.
        /// </summary>
        private readonly Dictionary<int, FramePerUnitConfig> _dicFramePerUnit = new Dictionary<int, FramePerUnitConfig>();

        public TrackTimeTickModel()
        {
            // Both run before any object-initializer setter, so AutoSize already sees the
            // configured extension; when the config service or its AppConfig is null the extension
            // is 500 units.
            InitFramePerUnit();
            AppConfig appConfig = Application.Current.GetService<IReadonlyConfig>()?.Get<AppConfig>();
            if (appConfig != null) _timeLineExtensionWidth = appConfig.TimeLineExtensionWidth;
            else _timeLineExtensionWidth = 500;
        }

        /// <summary>
        ///计算单位比例换算用帧数
        /// </summary>
        private void CalFramePerUint()
        {
            // The key is the scale as tenths of MaxScale, truncated: Scale 4 of 10 gives 4, and so
            // does 4.9. A key outside 0 to 10 matches nothing and leaves the current settings as
            // they are.
            var key = (int)((Scale / MaxScale) * 10);
            if (_dicFramePerUnit.TryGetValue(key, out FramePerUnitConfig value))
            {
                TimeTickTextDisplayInterval = value.TimeTickTextDisplayInterval;
                WidthPerTimeTick = value.WidthPerTimeTick;
                FramePerUnit = value.FramePerUnit;
            }
        }

        /// <summary>
        /// 初始化缩放比例参数
        /// </summary>
        private void InitFramePerUnit()
        {
            // Each level spreads databaseFrame frames over timeTick ticks of width units, so
            // FramePerUnit = databaseFrame / (timeTick × width), computed in double through width:
            // level 0 gives 3750 / 120 = 31.25, level 4 gives 250 / 240 ≈ 1.042.
            var databaseFrame = 3750;
            var timeTick = 5;
            var width = 24d;
            var unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(0, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 1500;
            timeTick = 10;
            width = 8d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(1, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 750;
            timeTick = 5;
            width = 16d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(2, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 500;
            timeTick = 20;
            width = 8d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(3, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 250;
            timeTick = 10;
            width = 24d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(4, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 125;
            timeTick = 5;
            width = 40d;
            unit = databaseFrame / (timeTick * width);
            // Levels 5 and 6 both come to 0.625 (125 / 200 and 50 / 80), so the values fall from
            // level 0 to 10 without strictly decreasing.
            _dicFramePerUnit.Add(5, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 50;
            timeTick = 10;
            width = 8d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(6, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 25;
            timeTick = 5;
            width = 16d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(7, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 10;
            timeTick = 10;
            width = 8d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(8, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 5;
            timeTick = 5;
            width = 24d;
            unit = databaseFrame / (timeTick * width);
            _dicFramePerUnit.Add(9, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });

            databaseFrame = 5;
            timeTick = 5;
            width = 40d;
            unit = databaseFrame / (timeTick * width);
            // Level 10 is the smallest, 5 / 200 = 0.025, so one frame spans 40 canvas units.
            _dicFramePerUnit.Add(10, new FramePerUnitConfig { TimeTickTextDisplayInterval = timeTick, WidthPerTimeTick = width, FramePerUnit = unit });
        }

        /// <summary>
        /// 适应整个区域
        /// </summary>
        public void ZoomToFit()
        {
            var width = RealEndFrameIndex;//意义是真实视频的长度
            var displayWidth = DisplayWidth;
            // A zero real length returns with nothing changed.
            if (width == 0)
            {
                return;
            }
            //帧数变为真实的多20
            width += 20;
            // This value is replaced below, because assigning FramePerUnit runs AutoSize; the 10 /
            // 10 tick settings stay, since the table is only matched, not applied.
            EndFrameIndex = width;

            TimeTickTextDisplayInterval = 10;
            // Int over double keeps the fraction: 1000 frames on a 1000-wide display gives 1.0,
            // while a DisplayWidth of 0 gives positive infinity, which matches level 0.
            var frameIndex = width / displayWidth;
            WidthPerTimeTick = 10;
            var framePerUnit = frameIndex;
            FramePerUnit = framePerUnit;

            SetZoomToFitScale(framePerUnit);
        }

        /// <summary>
        /// Picks the first level whose FramePerUnit is at or below the given value, else 10. For
        /// 1.0, levels 0 to 4 (31.25 down to 1.042) are larger; at level 4 the next-level check
        /// sets 5 since 0.625 ≤ 1.0 &lt; 1.042, then level 5 matches and breaks.
        /// </summary>
        private void SetZoomToFitScale(double framePerUnit)
        {
            for (var i = 0; i <= 10; i++)
            {
                var currentPerUnit = _dicFramePerUnit[i].FramePerUnit;
                if (framePerUnit >= currentPerUnit)
                {
                    // The field is written instead of Scale, so CalFramePerUint does not run and
                    // the fitted FramePerUnit is kept; the notification below updates bindings.
                    _scale = i;
                    break;
                }

                if (i == 10)
                {
                    _scale = i;
                    break;
                }

                if (_dicFramePerUnit.TryGetValue(i + 1, out var value))
                {
                    var nextPerUnit = value.FramePerUnit;
                    if (framePerUnit < currentPerUnit && framePerUnit >= nextPerUnit)
                    {
                        _scale = i + 1;
                    }
                }
            }
            OnPropertyChanged(nameof(Scale));

            CenterPlayLineByZoomInOrOut?.Invoke((int)PlayLineFrameIndex);
        }

        /// <summary>
        /// 默认设置：1500帧，每秒25帧，缩放级别4（最大10，最小0）
        /// </summary>
        public static TrackTimeTickModel Default => new TrackTimeTickModel
        {
            StartFrameIndex = 0,
            EndFrameIndex = 1500,

            Fps = 25,
            FramePerUnit = 1,
            TimeTickTextDisplayInterval = 10,
            WidthPerTimeTick = 10,
            PlayLineFrameIndex = 0,
            CanSplit = false,
            MaxScale = 10,
            MinScale = 0,
            Scale = 4,
            TimeTickMarginLeft = 0.1
        };

        /// <summary>
        /// 将帧号转换为时间刻度左偏移
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        public double ParseFrameIndexToCanvasLeft(int frameIndex)
        {
            // Frames divided by FramePerUnit plus the margin: frame 250 at level 4 with margin 0.1
            // lands at 240.1. NaN falls back to 1 and 0; a zero FramePerUnit is kept, giving
            // infinity, or NaN for frame 0.
            var framePerUnit = double.IsNaN(FramePerUnit) ? 1 : FramePerUnit;
            var timeTickMarginLeft = double.IsNaN(TimeTickMarginLeft) ? 0 : TimeTickMarginLeft;
            return frameIndex / framePerUnit + timeTickMarginLeft;
        }

        /// <summary>
        /// 将时间刻度左偏移转换为帧号
        /// </summary>
        /// <param name="canvasLeft"></param>
        /// <returns></returns>
        public int ParseCanvasLeftToFrameIndex(double canvasLeft)
        {
            // Inverse of ParseFrameIndexToCanvasLeft: 240.1 with margin 0.1 at level 4 gives 250.
            // Only zero is replaced by 1 here.
            var framePerUnit = FramePerUnit;
            if (framePerUnit == 0)
            {
                framePerUnit = 1;
            }

            // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            return (int)Math.Round((canvasLeft - TimeTickMarginLeft) * framePerUnit);
        }

        /// <summary>
        /// Extends the ruler past whichever is further, the visible width or the real content, then
        /// adds the extension. With FramePerUnit 1, margin 0, extension 500, RealEndFrameIndex 1000
        /// and a width that converts to 800 frames: offset is 20, 1000 is not below 780 so the end
        /// is 1020, and the 20-frame gap is under 500, giving 1520.
        /// </summary>
        public void AutoSize()
        {
            var viewEndFrameIndex = ParseFramesWidthConver.ParseWidthToFrames(DisplayWidth, FramePerUnit);
            var offsetCanvasLeft = 20d + TimeTickMarginLeft;
            // The margin is subtracted inside the conversion, leaving exactly 20 units in frames
            // at the current zoom.
            var offsetFrameIndex = ParseCanvasLeftToFrameIndex(offsetCanvasLeft);
            var endFrameIndex = RealEndFrameIndex < (viewEndFrameIndex - offsetFrameIndex) ? (viewEndFrameIndex - offsetFrameIndex) : (RealEndFrameIndex + offsetFrameIndex);
            var timeLineExtensionFrameIndex = ParseCanvasLeftToFrameIndex(_timeLineExtensionWidth + TimeTickMarginLeft);
            // Adding rather than assigning leaves at least the extension's frame count beyond
            // RealEndFrameIndex whenever this branch runs.
            if (endFrameIndex - RealEndFrameIndex < timeLineExtensionFrameIndex)
            {
                endFrameIndex += timeLineExtensionFrameIndex;
            }

            EndFrameIndex = endFrameIndex;
        }
    }
}
