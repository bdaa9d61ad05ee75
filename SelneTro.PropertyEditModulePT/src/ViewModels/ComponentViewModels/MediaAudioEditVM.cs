/*
 * Backs the audio panel of a clip: it reads fade-in, fade-out and volume from the clip's effect
 * entries titled volumefadeIn, volumefadeOut and volume (case-insensitive), turning frame spans
 * into whole seconds and gain into a percentage. Loading writes the backing fields, so it saves
 * nothing; the FadeIn, FadeOut and Volume setters and reset call SavePropertyEdit. That method
 * converts back to frames and a gain ratio and hands NewValue to the base class, next to OldValue
 * captured at load. The fade setters keep the sum of both fades within the clip length in whole
 * seconds.
 */
using System;
using System.Globalization;
using System.Linq;
using SelneTro.Common.Utls;
using System.Windows.Input;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.Translation;
using SelneTro.GAService.Models.EditProperty;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;
using SelneTro.LogFactory.ITF;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    public class MediaAudioEditVM : PropertyEditBase
    {
        private AddClipContent _clipContent;

        public MediaAudioEditVM(AddClipContent clipContent, ILog logger) : base(logger, clipContent)
        {
            TitleKey = "PropertyEdit_Audio";
            _clipContent = clipContent;
            // CanReset decides when the reset command is enabled.
            ResetCommand = new CommandBase(DoReset, CanReset);
            InitialPropertyVaule(_clipContent);
        }

        private void InitialPropertyVaule(AddClipContent clipContent)
        {
            if (clipContent == null)
            {
                return;
            }

            var fadeInFilter = clipContent.EffectIds.FirstOrDefault(a => a.Title.Equals("volumefadeIn", StringComparison.OrdinalIgnoreCase));
            int fadeInDelt = 0, fadeOutDelt = 0;
            string volumeString = "1";

            if (fadeInFilter != null)
            {
                // The span is inclusive: In "0" and Out "29" give 30 frames; int.Parse throws if
                // either is not an integer.
                fadeInDelt = (int.Parse(fadeInFilter.Out) - int.Parse(fadeInFilter.In)) + 1;
            }

            // Floor drops partial seconds, so 45 frames at 30 fps shows as 1.
            SetProperty(ref _fadeIn,(int)Math.Floor(fadeInDelt / (double)FrameUtil.DefaultFps) , nameof(FadeIn));

            var fadeOutFilter = clipContent.EffectIds.FirstOrDefault(a => a.Title.Equals("volumefadeOut", StringComparison.OrdinalIgnoreCase));
            if (fadeOutFilter != null)
            {
                fadeOutDelt = (int.Parse(fadeOutFilter.Out) - int.Parse(fadeOutFilter.In)) + 1;
            }

            SetProperty(ref _fadeOut, (int)Math.Floor(fadeOutDelt / (double)FrameUtil.DefaultFps), nameof(FadeOut));

            // For VideoAudio clips the volume shows as 0, is disabled, and the old value stores
            // gain "0".
            if (clipContent.Type == ClipType.VideoAudio.ToString())
            {
                SetProperty(ref _volume, 0, nameof(Volume));
                SetProperty(ref _VolumeEnable, false, nameof(VolumeEnable));
                volumeString = "0";
            }
            else
            {
                var filter = clipContent.EffectIds.FirstOrDefault(a => a.Title.Equals("volume", StringComparison.OrdinalIgnoreCase));
                if (filter != null)
                {
                    volumeString = filter.Property["gain"].ToString();
                }
                // The gain text is parsed with the invariant culture and scaled to percent, "0.5"
                // giving 50; the int cast truncates any fraction.
                SetProperty(ref _volume, (int)(decimal.Parse(volumeString, CultureInfo.InvariantCulture) * 100), nameof(Volume));
                SetProperty(ref _VolumeEnable, Volume != 0, nameof(VolumeEnable));
            }

            // Both maxima are the clip length in whole seconds; In 0 and Out 299 at 30 fps give
            // 10.
            SetProperty(ref _fadeOutMax, (int)Math.Floor(((double.Parse(clipContent.Out) - double.Parse(clipContent.In)) + 1) / FrameUtil.DefaultFps), nameof(FadeOutMax));
            SetProperty(ref _fadeInMax, (int)Math.Floor(((double.Parse(clipContent.Out) - double.Parse(clipContent.In)) + 1) / FrameUtil.DefaultFps), nameof(FadeInMax));

            // The old value keeps the fades in raw frames, not the rounded seconds shown, plus the
            // gain text.
            OldValue = new AudioEditPropertiesModel(fadeInDelt, fadeOutDelt, volumeString);
        }

        public override void UpdatePropertyValue(object editClip)
        {
            // A non-clip argument becomes null, and the load then returns without changing
            // anything.
            AddClipContent clipContent = editClip as AddClipContent;
            InitialPropertyVaule(clipContent);
        }

        [Translation("PropertyEdit_Fade_In")]
        public string Fade_In_Name { get; private set; }
        [Translation("PropertyEdit_Fade_Out")]
        public string Fade_Out_Name { get; private set; }
        [Translation("PropertyEdit_Volume")]
        public string Volume_Name { get; private set; }
        [Translation("Common_Mute")]
        public string Mute_ToolTip_Name { get; private set; }
        [Translation("Common_Unmute")]
        public string Unmute_ToolTip_Name { get; private set; }
        [Translation("Common_Reset")]
        public string Reset_Name { get; private set; }

        public override object EditContainer => new MediaAudioEditView()
        {
            DataContext = this
        };

        public ICommand ResetCommand { get; private set; }

        /// <summary>
        /// Both maxima default to 10 until a clip is loaded.
        /// </summary>
        private int _fadeInMax = 10;
        public int FadeInMax
        {
            get { return _fadeInMax; }
            set
            {
                SetProperty(ref _fadeInMax, value);
            }
        }

        private int _fadeInMin;
        public int FadeInMin
        {
            get { return _fadeInMin; }
            set
            {
                SetProperty(ref _fadeInMin, value);
            }
        }

        private int _fadeIn;
        public int FadeIn
        {
            get { return _fadeIn; }
            set
            {
                if (SetProperty(ref _fadeIn, value))
                {
                    // If the fades would exceed the maximum, FadeOut is lowered and its own setter
                    // saves, so returning here avoids a second save and the fade-in event; with a
                    // maximum of 10 and FadeOut 6, setting 7 drops FadeOut to 3.
                    if (value + FadeOut > FadeInMax)
                    {
                        FadeOut = FadeInMax - value;
                        return;
                    }
                    SavePropertyEdit();

                    GaService.RecordBehavior(new EditAudioFadeInPropertyGaModel());
                }
            }
        }

        private int _fadeOutMax = 10;
        public int FadeOutMax
        {
            get { return _fadeOutMax; }
            set
            {
                SetProperty(ref _fadeOutMax, value);
            }
        }

        private int _fadeOutMin;
        public int FadeOutMin
        {
            get { return _fadeOutMin; }
            set
            {
                SetProperty(ref _fadeOutMin, value);
            }
        }

        private int _fadeOut;
        public int FadeOut
        {
            get { return _fadeOut; }
            set
            {
                if (SetProperty(ref _fadeOut, value))
                {
                    // Mirrors FadeIn: an overflow lowers FadeIn, whose setter then does the
                    // saving.
                    if (value + FadeIn > FadeOutMax)
                    {
                        FadeIn = FadeOutMax - value;
                        return;
                    }
                    SavePropertyEdit();

                    GaService.RecordBehavior(new EditAudioFadeOutPropertyGaModel());
                }
            }
        }

        private int _volume = 100;
        public int Volume
        {
            get { return _volume; }
            set
            {
                if (SetProperty(ref _volume, value))
                {
                    // VolumeEnable is set through its backing field so its setter does not write
                    // Volume back.
                    SetProperty(ref _VolumeEnable, value != 0, nameof(VolumeEnable));
                    SavePropertyEdit();
                }
            }
        }
        private bool _VolumeEnable = true;
        public bool VolumeEnable
        {
            get { return _VolumeEnable; }
            set
            {
                if (SetProperty(ref _VolumeEnable, value))
                {
                    // Enabling restores 100 if the volume was 0 and keeps any other value;
                    // disabling sets 0; the Volume setter then saves.
                    Volume = value ? Volume == 0 ? 100 : Volume : 0;
                }
            }
        }
        public bool CanReset(object param)
        {
            return FadeIn != 0 || FadeOut != 0 || Volume != 100;
        }

        public void DoReset(object param)
        {
            // The backing fields bypass the fade clamping and the per-setter saves, so reset saves
            // once.
            SetProperty(ref _fadeIn, 0, nameof(FadeIn));
            SetProperty(ref _volume, 100, nameof(Volume));
            SetProperty(ref _VolumeEnable, true, nameof(VolumeEnable));
            SetProperty(ref _fadeOut, 0, nameof(FadeOut));
            SavePropertyEdit();
        }

        public override void SavePropertyEdit()
        {
            // Seconds times DefaultFps give frames and the percentage becomes an invariant-culture
            // ratio, so 50 is saved as "0.5".
            NewValue = new AudioEditPropertiesModel(FadeIn * FrameUtil.DefaultFps, FadeOut * FrameUtil.DefaultFps, (Volume / 100.0).ToString(CultureInfo.InvariantCulture));
            base.SavePropertyEdit();
        }
    }
}
