/*
 * Edits a clip's playback speed and reverse flag, with speed chosen as an index into the fixed
 * SpeedTicks table. Each real change to SpeedIndex or IsReverse builds a SpeedEditPropertiesModel
 * and saves it at once through the base SavePropertyEdit. Loading from a clip writes the backing
 * fields through SetProperty with explicit names, so bindings are notified without firing a save,
 * and records OldValue. Reset returns to the 1x tick with reverse off and then saves once.
 */
using SelneTro.Common.Base;
using SelneTro.Infrastructure.Helpers;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Base;
using SelneTro.Models.JsonModels;
using SelneTro.UICommon.Unitity.Speed;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.ViewModels;
using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    public class SpeedEditVM : PropertyEditBase
    {
        /// <summary>
        /// The clip given to the constructor; UpdatePropertyValue loads from its argument without
        /// replacing this field.
        /// </summary>
        private AddClipContent _clipContent;

        [TranslationAttribute("PropertyEdit_Speed_Label")]
        public string Speed_Label_Name { get; private set; }

        [TranslationAttribute("Common_Duration")]
        public string Duration_Name { get; private set; }

        [TranslationAttribute("PropertyEdit_Reverse")]
        public string Reverse_Name { get; private set; }

        [TranslationAttribute("PropertyEdit_Reverse_Speed")]
        public string Reverse_Speed_Name { get; private set; }

        [TranslationAttribute("Common_Reset")]
        public string Reset_Name { get; private set; }

        public override object EditContainer
        {
            get
            {
                return new SpeedEditView() { DataContext = this };
            }
        }

        public ICommand ResetCommand { get; private set; }

        private int _speedIndex;

        public int SpeedIndex
        {
            get { return _speedIndex; }
            set
            {
                // Saves only when the value actually changes, so setting the same index again does
                // nothing.
                if (SetProperty(ref _speedIndex, value))
                {
                    SavePropertyEdit();
                }
            }
        }

        private string _duration;

        public string Duration
        {
            get { return _duration; }
            private set
            {
                SetProperty(ref _duration, value);
            }
        }

        private bool _isReverse;

        public bool IsReverse
        {
            get { return _isReverse; }
            set
            {
                if (SetProperty(ref _isReverse, value))
                {
                    SavePropertyEdit();
                }
            }
        }

        private int _realSpeed;

        public int RealSpeed
        {
            get { return _realSpeed; }
            set
            {
                if (SetProperty(ref _realSpeed, value))
                {
                    // RealSpeed is an index and RealSpeedValue is the tick at that index; for
                    // example, index 6 gives 2. The index must be between 0 and MaxSpeed.
                    RealSpeedValue = SpeedTicks[value];
                }
            }
        }

        private double _realSpeedValue;

        public double RealSpeedValue
        {
            get { return _realSpeedValue; }
            set
            {
                SetProperty(ref _realSpeedValue, value);
            }
        }

        public List<double> SpeedTicks
        {
            get
            {
                // Built anew on every read. It holds 11 ascending ticks, with 1x at index 5.
                return new List<double>()
                {
                    0.01,
                    0.05,
                    0.1,
                    0.25,
                    0.5,
                    1,
                    2,
                    4,
                    8,
                    20,
                    50,
                };
            }
        }

        public int MaxSpeed
        {
            // With 11 ticks this is 10.
            get { return SpeedTicks.Count() - 1; }
        }

        public int MinSpeed
        {
            get { return 0; }
        }

        public SpeedEditVM(AddClipContent clipContent, ILog logger) : base(logger, clipContent)
        {
            TitleKey = "PropertyEdit_Speed";

            _clipContent = clipContent;

            ResetCommand = new CommandBase(DoReset, (param) =>
            {
                // Reset stays enabled unless the speed is already at the 1x tick and reverse is
                // off.
                return SpeedIndex != SpeedTicks.IndexOf(1) || IsReverse;
            });

            InitialPropertyVaule(_clipContent);
        }

        public void DoReset(object param)
        {
            // Writing the backing fields avoids the setters' saves, so the reset is saved only
            // once, below.
            SetProperty(ref _speedIndex, SpeedTicks.IndexOf(1), nameof(SpeedIndex));
            SetProperty(ref _isReverse, false, nameof(IsReverse));

            SavePropertyEdit();
        }

        private void InitialPropertyVaule(AddClipContent clipContent)
        {
            if (clipContent == null)
            {
                return;
            }

            // The clip's speed is later located in SpeedTicks with IndexOf, which matches doubles
            // exactly and returns -1 when no tick is equal.
            double sourceSpeed = SpeedUtil.GetSpeedValue(clipContent.Resource);

            int sourceOut = int.Parse(clipContent.Out);
            int sourceIn = int.Parse(clipContent.In);

            SetProperty(ref _isReverse, SpeedUtil.GetIsReverse(clipContent.Resource), nameof(IsReverse));

            // Duration is only shown and is never saved by this view model.
            SetProperty(ref _duration, TimeConverter.ConvertToString(clipContent.Duration), nameof(Duration)); 
            SetProperty(ref _speedIndex, SpeedTicks.IndexOf(sourceSpeed), nameof(SpeedIndex));

            // RealSpeedValue first takes the clip's raw speed. The RealSpeed assignment below
            // replaces it with the table value only when the index differs from the previous
            // RealSpeed.
            SetProperty(ref _realSpeedValue, sourceSpeed, nameof(RealSpeedValue));

            RealSpeed = SpeedIndex;

            // The baseline passed on with NewValue when saving; IsAudio is always false here.
            OldValue = new SpeedEditPropertiesModel
            {
                MediaIsReverse = IsReverse,
                MediaSpeed = sourceSpeed,
                IsAudio = false,
            };
        }

        public override void UpdatePropertyValue(object editClip)
        {
            // A non-AddClipContent argument becomes null, which InitialPropertyVaule ignores.
            InitialPropertyVaule(editClip as AddClipContent);
        }

        public override void SavePropertyEdit()
        {
            // The index is turned back into a speed value, so index 3 saves MediaSpeed 0.25.
            NewValue = new SpeedEditPropertiesModel
            {
                MediaIsReverse = IsReverse,
                MediaSpeed = SpeedTicks[SpeedIndex],
                IsAudio = false
            };
            base.SavePropertyEdit();
        }
    }
}
