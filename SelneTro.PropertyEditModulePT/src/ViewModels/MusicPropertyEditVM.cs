/*
 * Edits an audio clip's fade-in, fade-out and volume. The panel shows whole seconds and a
 * percentage, while the clip stores frame-based effects and a gain string. InitialMusicProperty
 * reads the effects and the clip length into fields and an OldValue snapshot. Each accepted
 * change, or Reset, builds NewValue in SavePropertyEdit and raises the base class's save event.
 * The fade setters keep fade-in plus fade-out within the clip length by lowering the other fade,
 * and Volume and VolumeEnable keep each other in step, so muted means volume 0.
 */
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;
using SelneTro.Models.Base;
using SelneTro.Models.JsonModels;
using SelneTro.GAService.Models.EditProperty;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class MusicPropertyEditVM : PropertyEditBase
    {
        private bool _isEditing;

        #region 本地化语言包
        /// <summary>
        /// 淡入
        /// </summary>
        [Translation("PropertyEdit_Fade_In")]
        public string Fade_In_Name { get; private set; }

        /// <summary>
        /// 淡出
        /// </summary>
        [Translation("PropertyEdit_Fade_Out")]
        public string Fade_Out_Name { get; private set; }

        /// <summary>
        /// 音量
        /// </summary>
        [Translation("PropertyEdit_Volume")]
        public string Volume_Name { get; private set; }

        /// <summary>
        /// 静音
        /// </summary>
        [Translation("Common_Mute")]
        public string Mute_Name { get; private set; }

        /// <summary>
        /// 取消静音
        /// </summary>
        [Translation("Common_Unmute")]
        public string Unmute_Name { get; private set; }

        /// <summary>
        /// 重置
        /// </summary>
        [Translation("Common_Reset")]
        public string Reset_Name { get; private set; }
        #endregion

        #region Command
        public ICommand ResetCommand { get; private set; }
        #endregion

        #region 参数
        /// <summary>
        /// The value 10 applies only until InitialMusicProperty, called from the constructor,
        /// replaces both maxima with the clip length in seconds.
        /// </summary>
        private int _fadeInMax = 10;

        public int FadeInMax
        {
            get => _fadeInMax;
            set => SetProperty(ref _fadeInMax, value);
        }

        private int _fadeInMin;

        public int FadeInMin
        {
            get => _fadeInMin;
            set => SetProperty(ref _fadeInMin, value);
        }

        private int _fadeIn;

        public int FadeIn
        {
            get => _fadeIn;
            set
            {
                if (SetProperty(ref _fadeIn, value))
                {
                    // Keeps FadeIn + FadeOut within FadeInMax by shrinking FadeOut. Example with
                    // max 10 and FadeOut 4: setting FadeIn to 8 gives 12 > 10, so FadeOut becomes
                    // 2. The FadeOut setter then sees 2 + 8 = 10, which is not over its max, so it
                    // does the save and its own behaviour record, and no fade-in record is made.
                    if (value + FadeOut > FadeInMax)
                    {
                        FadeOut = FadeInMax - value;
                    }
                    else
                    {
                        SavePropertyEdit();
                        GaService.RecordBehavior(new EditAudioFadeInPropertyGaModel());
                    }
                }
            }
        }

        private int _fadeOutMin;

        public int FadeOutMin
        {
            get => _fadeOutMin;
            set => SetProperty(ref _fadeOutMin, value);
        }

        private int _fadeOutMax = 10;

        public int FadeOutMax
        {
            get => _fadeOutMax;
            set => SetProperty(ref _fadeOutMax, value);
        }

        private int _fadeOut;

        public int FadeOut
        {
            get => _fadeOut;
            set
            {
                if (SetProperty(ref _fadeOut, value))
                {
                    // Mirrors the FadeIn rule against FadeOutMax. Both maxima are loaded from the
                    // same clip length, so the nested setter call does not clamp again.
                    if (value + FadeIn > FadeOutMax)
                    {
                        FadeIn = FadeOutMax - value;
                    }
                    else
                    {
                        SavePropertyEdit();
                        GaService.RecordBehavior(new EditAudioFadeOutPropertyGaModel());
                    }
                }
            }
        }

        private int _volume = 100;

        public int Volume
        {
            get => _volume;
            set
            {
                if (SetProperty(ref _volume, value))
                {
                    // Written through the field so the VolumeEnable setter does not run and set
                    // Volume again. Volume 0 shows as muted, and any other value as unmuted.
                    SetProperty(ref _VolumeEnable, value != 0, nameof(VolumeEnable));
                    SavePropertyEdit();
                }
            }
        }

        private bool _VolumeEnable = true;

        public bool VolumeEnable
        {
            get => _VolumeEnable;
            set
            {
                if (SetProperty(ref _VolumeEnable, value))
                {
                    // Muting sets 0. Unmuting sets 100 when the volume is 0 and otherwise keeps
                    // the current volume. The save happens in the Volume setter, so unmuting while
                    // Volume is already non-zero changes nothing and saves nothing.
                    Volume = value ? Volume == 0 ? 100 : Volume : 0;
                }
            }
        }

        private AddClipContent _audioClipData;
        #endregion

        internal MusicPropertyEditVM(AddClipContent timeLineItem, ILog logger)
            : base(logger, timeLineItem)
        {
            TitleKey = "PropertyEdit_Music_Property";
            ResetCommand = new SelneTro.Models.Base.CommandBase(DoReset, CanReset);
            InitialMusicProperty(timeLineItem);
            ElementType = TimeLineItemType.Music;
        }

        #region 重置命令相关处理
        /// <summary>
        /// Enabled while any value differs from the defaults: no fades and volume 100.
        /// </summary>
        public bool CanReset(object param)
        {
            return FadeIn != 0 || FadeOut != 0 || Volume != 100;
        }

        /// <summary>
        /// Fields are written directly, so a single save covers the whole reset and the clamping
        /// setters and behaviour records are skipped. VolumeEnable is set here because the Volume
        /// setter that normally syncs it does not run.
        /// </summary>
        public void DoReset(object param)
        {
            SetProperty(ref _fadeIn, 0, nameof(FadeIn));
            SetProperty(ref _volume, 100, nameof(Volume));
            SetProperty(ref _VolumeEnable, true, nameof(VolumeEnable));
            SetProperty(ref _fadeOut, 0, nameof(FadeOut));
            SavePropertyEdit();
        }
        #endregion
        #region 属性转换相关
        private void InitialMusicProperty(AddClipContent audioClipContent)
        {
            _audioClipData = audioClipContent;


            // Effects are matched by title, ignoring case, and only the first match is used. A
            // missing effect leaves the default: no fade, or gain "1".
            var fadeInEffect = _audioClipData.EffectIds.FirstOrDefault(a => a.Title.Equals("volumefadein", StringComparison.OrdinalIgnoreCase));
            int fadeInFrames = 0;
            int fadeOutFrames = 0;
            if (fadeInEffect != null)
            {
                // In and Out are inclusive frame numbers stored as strings, so In "0" and Out "59"
                // make 60 frames.
                fadeInFrames = int.Parse(fadeInEffect.Out) - int.Parse(fadeInEffect.In) + 1;
            }
            // Converts frames to whole seconds, rounding down: at a DefaultFps of 25, 60 frames
            // are 2.4 s and show as 2.
            SetProperty(ref _fadeIn, (int)Math.Floor(fadeInFrames / (double)FrameUtil.DefaultFps), nameof(FadeIn));

            var fadeOutEffect = _audioClipData.EffectIds.FirstOrDefault(a => a.Title.Equals("volumefadeout", StringComparison.OrdinalIgnoreCase));
            if (fadeOutEffect != null)
            {
                fadeOutFrames = int.Parse(fadeOutEffect.Out) - int.Parse(fadeOutEffect.In) + 1;
            }
            SetProperty(ref _fadeOut, (int)Math.Floor(fadeOutFrames / (double)FrameUtil.DefaultFps), nameof(FadeOut));

            var volumeEffect = _audioClipData.EffectIds.FirstOrDefault(a => a.Title.Equals("volume", StringComparison.OrdinalIgnoreCase));
            string volumeValue = "1";
            if (volumeEffect != null)
            {
                volumeValue = volumeEffect.Property["gain"].ToString();
            }
            var dvolume = double.Parse(volumeValue, CultureInfo.InvariantCulture);
            // The gain is parsed with the invariant culture, e.g. "0.75" -> 75. The fractional part
            // of the percentage is dropped.
            SetProperty(ref _volume, (int)(decimal.Parse(volumeValue, CultureInfo.InvariantCulture) * 100), nameof(Volume));
            SetProperty(ref _VolumeEnable, Volume != 0, nameof(VolumeEnable));

            // Both maxima are the clip length in whole seconds from its inclusive In/Out frames.
            // For example, In 0 and Out 249 at 25 fps give 250 frames, which is 10 s.
            SetProperty(ref _fadeOutMax, (int)Math.Floor((double.Parse(_audioClipData.Out) - double.Parse(_audioClipData.In) + 1) / FrameUtil.DefaultFps), nameof(FadeOutMax));
            SetProperty(ref _fadeInMax, (int)Math.Floor((double.Parse(_audioClipData.Out) - double.Parse(_audioClipData.In) + 1) / FrameUtil.DefaultFps), nameof(FadeInMax));

            // OldValue keeps the exact frame counts and the original gain string, not the rounded
            // seconds and percentage that are shown.
            OldValue = new AudioEditPropertiesModel(fadeInFrames, fadeOutFrames, volumeValue);

        }

        #endregion
        public override object EditContainer
        {
            get { return new MusicPropertyEditView { DataContext = this }; }
        }

        public bool IsEditing => _isEditing;

        /// <summary>
        /// Reloads through SetProperty, so the view is notified without extra calls, and OldValue
        /// is replaced with the newly loaded state.
        /// </summary>
        public override void UpdatePropertyValue(object editClip)
        {
            InitialMusicProperty(editClip as AddClipContent);
        }

        #region 保存属性改动
        public override void SavePropertyEdit()
        {

            // Seconds are turned back into frames, e.g. 2 s -> 50. Any frames below one second in
            // the loaded value are lost. Volume 75 -> "0.75", formatted with the invariant culture.
            NewValue = new AudioEditPropertiesModel(FadeIn * FrameUtil.DefaultFps, FadeOut * FrameUtil.DefaultFps, (Volume / 100.0).ToString(CultureInfo.InvariantCulture));
            base.SavePropertyEdit();
        }
        #endregion

        #region 释放
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
