/*
 * Backs the basic image panel of a clip, holding its flip, scale, rotation, offset, duration and
 * attached filter, effect and motion lists as bindable properties. InitializeData loads them from
 * the clip through the backing fields, so loading raises change notifications but saves nothing.
 * The Rotate, Scale and DurationSeconds setters, the flip and delete commands, reset and
 * apply-to-all all go through SaveEditProperties. It builds NewPropertyValue from the current
 * state and passes it, with OldPropertyValue from the last load, to the main-track or
 * attached-track image service call, chosen by the clip's TrackID.
 */
using SelneTro.GAService.Models.EditProperty;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    public class ImageBasicEditVm : PropertyEditBaseVm<AddClipContent, ImageBasicPropertiesModel>
    {
        private int _rotate;

        /// <summary>
        /// Scale is held as a percentage, so a stored Scale_X of 1.0 shows here as 100.
        /// </summary>
        private double _scale;
        /// <summary>
        /// Duration is shown in seconds rounded to one decimal, while the clip and the saved model
        /// count it in frames.
        /// </summary>
        private double _durationSeconds;

        /// <summary>
        /// True only for clips on "Track1"; set on every load.
        /// </summary>
        private bool _canApplyAll;
        public ImageBasicEditVm(ILog logger, AddClipContent clipContent) : base(logger, clipContent)
        {
            TitleKey = "PropertyEdit_Basic";
            InitializeData(clipContent);
        }

        public bool CanApplyAll
        {
            get => _canApplyAll;
            set
            {
                SetProperty(ref _canApplyAll, value);
            }
        }

        [Translation("PropertyEdit_Filters")]
        public string Filters_Name { get; private set; }

        [Translation("PropertyEdit_Effects")]
        public string Effects_Name { get; private set; }

        [Translation("PropertyEdit_Motion")]
        public string Motion_Name { get; private set; }

        [Translation("Common_Duration")]
        public string Duration_Name { get; private set; }

        [Translation("PropertyEdit_Apply_To_All")]
        public string Apply_To_All_Name { get; private set; }

        [Translation("PropertyEdit_Flip")]
        public string Flip_Name { get; private set; }

        [Translation("PropertyEdit_Flip_Horizontal_ToolTip")]
        public string Flip_Horizontal_ToolTip_Name { get; private set; }

        [Translation("PropertyEdit_Flip_Vertical_ToolTip")]
        public string Flip_Vertical_ToolTip_Name { get; private set; }

        [Translation("PropertyEdit_Rotate")]
        public string Rotate_Name { get; private set; }
        [Translation("PropertyEdit_Scale")]
        public string Scale_Name { get; private set; }

        [Translation("Common_Reset")]
        public string Reset_Name { get; private set; }

        [Translation("Common_Delete")]
        public string Delete_ToolTip_Name { get; private set; }

        /// <summary>
        /// Each read creates a new view whose DataContext is this instance.
        /// </summary>
        public override object EditContainer => new ImageBasicEditView()
        {
            DataContext = this
        };

        public int Rotate
        {
            set
            {
                // SetProperty returns true only when the value actually changed, so an unchanged
                // value neither saves nor records an analytics event.
                if (SetProperty(ref _rotate, value))
                {
                    SaveEditProperties();

                    GaService.RecordBehavior(new EditRotatePropertyGaModel());
                }
            }
            get => _rotate;
        }

        public double DurationSeconds
        {
            set
            {
                if (SetProperty(ref _durationSeconds, value))
                {
                    SaveEditProperties();
                }
            }
            get => _durationSeconds;
        }

        /// <summary>
        /// The flip flags raise no change notification; only the flip commands and loading change
        /// them, and each command saves right away.
        /// </summary>
        public bool IsHorizontalFlip { get; set; }

        public bool IsVerticalFlip { get; set; }

        public double Scale
        {
            set
            {
                if (SetProperty(ref _scale, value))
                {
                    SaveEditProperties();

                    GaService.RecordBehavior(new EditScalePropertyGaModel());
                }
            }
            get => _scale;
        }

        /// <summary>
        /// The offsets are carried over unchanged from the loaded model into every save; only reset
        /// sets them to zero.
        /// </summary>
        public double TransformX { get; set; }
        public double TransformY { get; set; }

        private ObservableCollection<AddFilterContent> _filters;

        public ObservableCollection<AddFilterContent> Filters
        {
            get => _filters;
            set
            {
                SetProperty(ref _filters, value);
            }
        }

        private ObservableCollection<AddFilterContent> _effects;

        public ObservableCollection<AddFilterContent> Effects
        {
            get => _effects;
            set
            {
                SetProperty(ref _effects, value);
            }
        }
        private ObservableCollection<AddFilterContent> _motions;

        public ObservableCollection<AddFilterContent> Motions
        {
            get => _motions;
            set
            {
                SetProperty(ref _motions, value);
            }
        }
        #region Commands

        /// <summary>
        /// Each read returns a new RelayCommand instance.
        /// </summary>
        public ICommand HorizontalFlipCmd => new RelayCommand(HorizontalFlipCmdHandler);

        public ICommand VerticalFlipCmd => new RelayCommand(VerticalFlipCmdHandler);

        public ICommand DeleteFilterCmd => new RelayCommand<AddFilterContent>(DeleteFilterCmdHandler);

        public ICommand DeleteEffectCmd => new RelayCommand<AddFilterContent>(DeleteEffectCmdHandler);

        public ICommand DeleteMotionCmd => new RelayCommand<AddFilterContent>(DeleteMotionCmdHandler);

        #endregion
        /// <summary>
        /// SaveEditProperties copies these collections, so the item must be removed first for the
        /// saved model to leave it out.
        /// </summary>
        private void DeleteMotionCmdHandler(AddFilterContent model)
        {
            Motions.Remove(model);
            SaveEditProperties();
        }

        private void DeleteFilterCmdHandler(AddFilterContent model)
        {
            Filters.Remove(model);
            SaveEditProperties();
        }

        private void DeleteEffectCmdHandler(AddFilterContent model)
        {
            Effects.Remove(model);
            SaveEditProperties();
        }

        private void HorizontalFlipCmdHandler()
        {
            IsHorizontalFlip = !IsHorizontalFlip;
            SaveEditProperties();
        }

        private void VerticalFlipCmdHandler()
        {
            IsVerticalFlip = !IsVerticalFlip;
            SaveEditProperties();
        }

        private void InitializeData(AddClipContent clipContent)
        {
            if (clipContent == null)
            {
                return;
            }

            // IsApplyAll is cleared on every load so the initial model is built as a single-clip
            // edit.
            CanApplyAll = clipContent.TrackID == "Track1";
            IsApplyAll = false;

            // OldPropertyValue is the before-state passed with every later save until the next
            // load.
            OldPropertyValue = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(EditClipContent,IsApplyAll);

            IsHorizontalFlip = OldPropertyValue.ResizeEditProperties.Flip_H;
            IsVerticalFlip = OldPropertyValue.ResizeEditProperties.Flip_V;
            // Only Scale_X is read; saving writes the same value to both axes, so a loaded 1.25
            // becomes 125.
            var scale = OldPropertyValue.ResizeEditProperties.Scale_X * 100.0;
            // Assigning the backing field instead of Scale keeps loading from saving and from
            // recording a scale event.
            SetProperty(ref _scale, scale, nameof(Scale));
            // The cast truncates any fraction, so a stored 45.7 loads as 45.
            var rotate = (int)OldPropertyValue.ResizeEditProperties.Rotate;
            SetProperty(ref _rotate, rotate, nameof(Rotate));
            TransformX = OldPropertyValue.ResizeEditProperties.Transform_X;
            TransformY = OldPropertyValue.ResizeEditProperties.Transform_Y;

            // EffectIds is split by RawModel._Type into filters, 3D effects and motions; entries
            // of any other type land in none of the lists and so are not in the saved lists.
            var filters = clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.FilterVideo);
            Filters = new ObservableCollection<AddFilterContent>();
            foreach (var filter in filters)
            {
                Filters.Add(filter);
            }

            var effects = clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Image3d);
            Effects = new ObservableCollection<AddFilterContent>();
            foreach (var effect in effects)
            {
                Effects.Add(effect);
            }

            var motions = clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Motion);
            Motions = new ObservableCollection<AddFilterContent>();
            foreach (var motion in motions)
            {
                Motions.Add(motion);
            }

            // Frames divided by DefaultFps give seconds; with a rate of 30, 152 frames is 5.066…,
            // rounded to 5.1.
            var durationSeconds = Math.Round(TimeSpan.FromSeconds(clipContent.Duration / (double)FrameUtil.DefaultFps).TotalSeconds, 1);
            SetProperty(ref _durationSeconds, durationSeconds, nameof(DurationSeconds));
        }

        public override void UpdatePropertyValue(object editClip)
        {
            if (editClip is AddClipContent clipContent)
            {
                InitializeData(clipContent);

                // After reloading, any handler attached to RefreshEditView gets the freshly loaded
                // resize properties; with none attached nothing is called.
                DiagramCanvasEdit.EditContainer.Instance.RefreshEditView?.Invoke(OldPropertyValue.ResizeEditProperties);
            }
        }

        protected override void SaveEditProperties()
        {
            // Seconds go back to frames by rounding; 5.1 s at 30 fps is 153 frames.
            var duration = (int)Math.Round(DurationSeconds * FrameUtil.DefaultFps, 0);

            // A fresh model is built from the clip each time and then overwritten with the panel's
            // values, so fields not set below keep what the clip holds.
            NewPropertyValue = ImageBasicPropertiesModel.CreateImageBasicPropertiesModel(EditClipContent, IsApplyAll);
            NewPropertyValue.Duration = duration;

            // Dividing by 100 turns the percentage back into a factor, written to both axes so
            // scaling stays uniform.
            NewPropertyValue.ResizeEditProperties.Scale_X = Scale / 100;
            NewPropertyValue.ResizeEditProperties.Scale_Y = Scale / 100;
            NewPropertyValue.ResizeEditProperties.Rotate = Rotate;
            NewPropertyValue.ResizeEditProperties.Flip_H = IsHorizontalFlip;
            NewPropertyValue.ResizeEditProperties.Flip_V = IsVerticalFlip;
            NewPropertyValue.ResizeEditProperties.Transform_X = TransformX;
            NewPropertyValue.ResizeEditProperties.Transform_Y = TransformY;
            // ToList copies the current items, so later edits to the collections do not change a
            // model already handed to the service.
            NewPropertyValue.Motions = Motions.ToList();
            NewPropertyValue.Filters = Filters.ToList();
            NewPropertyValue.Effects = Effects.ToList();

            // Clips on "Track1" use the main-track service call; every other TrackID uses the
            // attached-track call.
            if (EditClipContent.TrackID == "Track1")
            {
                SingletonBase<ServiceFactory>.Instance.ImageService.SetMainTrackImageBasicProperties(EditClipContent, OldPropertyValue, NewPropertyValue);
            }
            else
            {
                SingletonBase<ServiceFactory>.Instance.ImageService.SetAttachTrackImageBasicProperties(EditClipContent, OldPropertyValue, NewPropertyValue);
            }
        }

        protected override bool CanResetCmdHandler()
        {
            // Since && binds tighter than ||, the Track1 test applies only to the duration term;
            // flip, rotation and a scale off 100 by more than 0.01 enable reset on any track.
            return IsHorizontalFlip || IsVerticalFlip || Rotate != 0 || Math.Abs(Scale - 100) > 0.01 || Math.Abs(DurationSeconds - 5) > 0.01 && EditClipContent.TrackID == "Track1";
        }

        protected override void ResetCmdHandler()
        {
            IsHorizontalFlip = false;
            IsVerticalFlip = false;
            // Resetting through the backing fields skips the per-setter saves and analytics, so
            // one save runs at the end.
            SetProperty(ref _rotate, 0, nameof(Rotate));
            SetProperty(ref _scale, 100, nameof(Scale));
            if (EditClipContent.TrackID == "Track1")
            {
                // Duration returns to 5 seconds only for clips on "Track1"; other clips keep their
                // current duration.
                SetProperty(ref _durationSeconds, 5, nameof(DurationSeconds));
            }
            TransformX = 0;
            TransformY = 0;

            SaveEditProperties();
        }

        protected override void ApplyToAllCmdCmdHandler()
        {
            // IsApplyAll is true only for this one save, so the model it builds carries the
            // apply-to-all flag, and it is cleared again before the base handler runs.
            IsApplyAll = true;
            SaveEditProperties();
            IsApplyAll = false;
            base.ApplyToAllCmdCmdHandler();
        }
    }
}
