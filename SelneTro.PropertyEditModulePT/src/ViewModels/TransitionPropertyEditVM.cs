/*
 * Editor for a transition between clips, exposing its mode and duration with localized labels.
 * Each user change to either value builds a new snapshot from the current values and saves it
 * through the base class. Initialization and external refreshes set the backing fields directly,
 * with change notification, so they do not save. Reset returns to CrossFade with a duration of 1.
 * Apply-to-all saves once with the apply-all flag raised.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;
using System;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class TransitionPropertyEditVm : PropertyEditBaseVm<TransitionContent, TransitionPropertiesModel>
    {
        private string _displayName;
        private double _duration;
        private TransitionType _transitionMode;

        [Translation("PropertyEdit_Name")]
        public string Name_Name { get; private set; }

        [Translation("Common_Duration")]
        public string Duration_Name { get; private set; }

        [Translation("PropertyEdit_Transition_Mode")]
        public string Transition_Mode_Name { get; private set; }

        [Translation("PropertyEdit_Overlap")]
        public string Overlap_Name { get; private set; }

        [Translation("PropertyEdit_Prefix")]
        public string Prefix_Name { get; private set; }

        [Translation("PropertyEdit_Postfix")]
        public string Postfix_Name { get; private set; }


        [Translation("Common_Reset")]
        public string Reset_Name { get; private set; }

        [Translation("PropertyEdit_Apply_To_All")]
        public string Apply_To_All_Name { get; private set; }


        public TransitionPropertyEditVm(ILog logger, TransitionContent editClip) : base(logger, editClip)
        {
            this.TitleKey = "PropertyEdit_Transition_Property";
            this.ElementType = TimeLineItemType.Transition;
            // The title shown in the editor comes from the transition's raw model.
            this.DisplayName = editClip.RawModel.DisplayName;
            // Loads the starting mode and duration and records them as the before-edit snapshot.
            this.InitializeTransitionProperty(editClip);

        }

        /// <summary>
        /// 获取 转场模式
        /// </summary>
        public TransitionType TransitionMode
        {
            get => this._transitionMode;
            set
            {
                // Saves only when the value actually changed, so rebinding the same value does not
                // create an edit.
                if (SetProperty(ref this._transitionMode, value))
                {
                    this.SavePropertyEdit();
                }
            }
        }

        /// <summary>
        /// 获取转场时长最大值
        /// </summary>
        public double DurationMax => 2;

        /// <summary>
        /// 获取转场时长最小值
        /// </summary>
        public double DurationMin => 0.3;

        /// <summary>
        /// 获取 转场时长
        /// </summary>
        public double Duration
        {
            get => this._duration;
            set
            {
                if (SetProperty(ref this._duration, value))
                {
                    this.SavePropertyEdit();
                }
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public override object EditContainer => new TransitionPropertyEditView()
        {
            DataContext = this
        };

        protected override void SaveEditProperties()
        {
        }

        protected override bool CanResetCmdHandler()
        {
            // Reset is enabled while the duration is not exactly 1 or the mode is not CrossFade;
            // for example, 1.5 with CrossFade enables it, and 1 with CrossFade disables it.
            return Math.Abs(this.Duration - 1d) != 0d ||
                   this.TransitionMode != TransitionType.CrossFade;
        }

        protected override void ResetCmdHandler()
        {
            // The fields are set directly with change notification, bypassing the property setters
            // that would each save, so the reset produces a single save at the end.
            this.SetProperty(ref this._transitionMode, TransitionType.CrossFade, nameof(this.TransitionMode));
            this.SetProperty(ref this._duration, 1d, nameof(this.Duration));
            this.SavePropertyEdit();
        }

        protected override void ApplyToAllCmdCmdHandler()
        {
            //设置为应用所有才保存
            this.IsApplyAll = true;
            // The flag is raised only around this save, so the snapshot carries true while later
            // ordinary edits carry false.
            this.SavePropertyEdit();
            this.IsApplyAll = false;
            base.ApplyToAllCmdCmdHandler();
        }

        private void InitializeTransitionProperty(TransitionContent transitionContent)
        {
            if (transitionContent == null)
            {
                return;
            }

            this.IsApplyAll = false;
            // Setting the fields with change notification updates the view without going through
            // the setters, so loading values never triggers a save.
            this.SetProperty(ref this._transitionMode, transitionContent.TransitionType,
                nameof(this.TransitionMode));
            this.SetProperty(ref this._duration,
                transitionContent.TranTime,
                nameof(this.Duration));
            // The before-edit snapshot always carries a false apply-all flag, whatever the flag's
            // value was.
            this.OldPropertyValue = new TransitionPropertiesModel(transitionContent.TranTime,
                transitionContent.TransitionType, false);
            this.OldValue = this.OldPropertyValue;
        }

        public override void UpdatePropertyValue(object editClip)
        {
            if (editClip is TransitionContent content)
            {
                if (this.EditClip is TransitionContent transitionContent)
                {
                    if (content.ID == transitionContent.ID)
                    {
                        // The editor is re-read from the incoming object once its ID matches the
                        // clip being edited.
                        this.InitializeTransitionProperty(content);
                    }
                }
            }
        }

        public override void SavePropertyEdit()
        {
            // The snapshot captures the current duration, mode and apply-all flag just before the
            // base class saves it.
            this.NewPropertyValue = new TransitionPropertiesModel(this.Duration, this.TransitionMode, this.IsApplyAll);
            this.NewValue = this.NewPropertyValue;
            base.SavePropertyEdit();
        }
    }
}
