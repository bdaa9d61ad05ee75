/*
 * Backs the color panel for an image clip. It holds contrast, saturation, brightness and the
 * selected 3D LUT, loads them from an AddClipContent, and writes each change through the image
 * service. InitializeData fills the fields at construction, on UpdatePropertyValue and whenever a
 * CurrentSelectedClip message arrives, and it writes the backing fields directly so that loading
 * never saves. User edits go through the property setters, which call SaveEditProperties. That
 * method builds a new model, compares it with the OldPropertyValue snapshot to decide whether to
 * refresh the canvas, and then hands both to the service.
 */
using SelneTro.Bll.Services;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;
using SelneTro.Translation;
using SelneTro.UICommon.EnumType;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MVVMLight.Messaging;
using LanguageExtend = SelneTro.Translation.LanguageExtend;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    /// <summary>
    /// 素材色彩属性
    /// </summary>
    public class ImageColorEditVm : PropertyEditBaseVm<AddClipContent, ImageColorPropertiesModel>
    {
        #region private property

        /// <summary>
        /// The backing fields keep unrounded values. The public getters round them to one decimal,
        /// so the rounded value is what gets saved and compared.
        /// </summary>
        private float _brightness;
        private float _contrast;
        private LutDisplayModel _currentLut;
        private float _saturation;

        #endregion private property

        /// <summary>
        /// Order matters here. The none entry is added first so it is always in the list, then the
        /// cached LUT files, and then InitializeData adds the clip's own LUTs and picks the current
        /// one from the filled list.
        /// </summary>
        public ImageColorEditVm(ILog logger, AddClipContent editClip) : base(logger, editClip)
        {
            TitleKey = "PropertyEdit_Color";
            logger.Log(LogType.DEBUG, "color edit vm initializing");
            LutCollection = new ObservableCollection<LutDisplayModel>();
            LutCollection.Add(new LutDisplayModel
            {
                Label = CubeLUTFilesService.NoneLut,
                Value = CubeLUTFilesService.NoneLut,
                TitleKey = "PropertyEdit_LUT_None"
            });
            InitializeLutCollection();
            InitializeData(editClip);
            // After construction, every CurrentSelectedClip message reloads the panel from the
            // newly selected clip. A null clip is ignored by InitializeData.
            Messenger.Default.Register<AddClipContent>(this, TimeLineTokenType.CurrentSelectedClip,
                InitializeData);
            logger.Log(LogType.DEBUG, "color edit vm initialized");
        }

        #region translation properties

        [Translation("PropertyEdit_Contrast")]
        public string Contrast_Name { get; private set; }

        [Translation("PropertyEdit_Saturation")]
        public string Saturation_Name { get; private set; }

        [Translation("PropertyEdit_Brightness")]
        public string Brightness_Name { get; private set; }

        [Translation("PropertyEdit_3D_LUT")] public string LUT3D_Name { get; private set; }

        [Translation("Common_Reset")] public string Reset_Name { get; private set; }

        [Translation("PropertyEdit_Apply_To_All")]
        public string Apply_To_All_Name { get; private set; }

        [Translation("Common_Delete")]
        public string Delete_ToolTip_Name { get; private set; }

        #endregion translation properties

        #region override property

        /// <summary>
        /// Each read creates a new view bound to this view model.
        /// </summary>
        public override object EditContainer => new ImageColorEditView
        {
            DataContext = this
        };

        #endregion override property
        
        /// <summary>
        /// Holds the none entry, the cached LUT files and any LUTs listed on a loaded clip. Entries
        /// are matched by Label, not by path.
        /// </summary>
        public ObservableCollection<LutDisplayModel> LutCollection { get; }

        /// <summary>
        ///     3D Luts
        /// </summary>
        public LutDisplayModel CurrentLut
        {
            get => _currentLut;
            set
            {
                // Saves only when the selection actually changed. Loading and reset bypass this
                // setter by writing _currentLut directly.
                if (SetProperty(ref _currentLut, value))
                {
                    SaveEditProperties();
                }
            }
        }

        /// <summary>
        ///     对比度
        /// </summary>
        public float Contrast
        {
            // Rounded to one decimal on every read: a stored 12.34 reads as 12.3, and that 12.3 is
            // what SaveEditProperties sends.
            get => (float) Math.Round(_contrast,1);
            set
            {
                if (SetProperty(ref _contrast, value))
                {
                    //Save
                    SaveEditProperties();
                }
            }
        }

        /// <summary>
        ///     饱和度
        /// </summary>
        public float Saturation
        {
            get => (float) Math.Round(_saturation, 1);
            set
            {
                if (SetProperty(ref _saturation, value))
                {
                    //Save
                    SaveEditProperties();
                }
            }
        }

        /// <summary>
        ///     亮度
        /// </summary>
        public float Brightness
        {
            get => (float) Math.Round(_brightness, 1);
            set
            {
                if (SetProperty(ref _brightness, value))
                {
                    //Save
                    SaveEditProperties();
                }
            }
        }

        #region contrast, saturation, brightness range

        /// <summary>
        /// All three sliders share the same BscUtil bounds.
        /// </summary>
        public int ContrastMax => BscUtil.BscMax;

        public int ContrastMin => BscUtil.BscMin;

        public int SaturationMax => BscUtil.BscMax;

        public int SaturationMin => BscUtil.BscMin;

        public int BrightnessMax => BscUtil.BscMax;

        public int BrightnessMin => BscUtil.BscMin;

        #endregion contrast, saturation, brightness range
        
        /// <summary>
        /// A new RelayCommand is created on each access.
        /// </summary>
        public ICommand DeleteLut3DCmd => new RelayCommand(DeleteLut3DCmdHandler, CanDeleteLut3DCmdHandler);

        #region private actions

        private bool CanDeleteLut3DCmdHandler()
        {
            // Delete is enabled only while a LUT other than the none entry is selected.
            return CurrentLut.Label != CubeLUTFilesService.NoneLut;
        }

        private void DeleteLut3DCmdHandler()
        {
            // Assigns through the setter rather than the field, so switching back to the none
            // entry is saved.
            CurrentLut = LutCollection.FirstOrDefault(t => t.Label == CubeLUTFilesService.NoneLut);
        }

        private void InitializeData(AddClipContent editClip)
        {
            // With a null clip, the current values and the snapshot stay as they were.
            if (editClip == null)
            {
                return;
            }

            this.IsApplyAll = false;
            
            // The snapshot is built from EditClipContent, not from the editClip argument, and
            // before the fields below are loaded. SaveEditProperties compares against it.
            OldPropertyValue = ImageColorPropertiesModel.CreateImageColorPropertiesModel(this.EditClipContent, this.IsApplyAll);

            // Writing the backing fields with an explicit property name raises change notification
            // without running the setters, so loading a clip triggers no save.
            SetProperty(ref _contrast, editClip.AttributeInfo.Contrast, nameof(Contrast));
            SetProperty(ref _saturation, editClip.AttributeInfo.Saturation, nameof(Saturation));
            SetProperty(ref _brightness, editClip.AttributeInfo.Brightness, nameof(Brightness));

            // 处理 LUTS
            foreach (var lut in (List<object>)editClip.AttributeInfo.LUTS)
            {
                // Each LUTS entry is treated as a file path, and its name without extension
                // becomes the label: luts/Warm.cube gives Warm. A label already in the list has
                // its Value replaced by this path, and a new label is appended.
                var lutPath = lut.ToString();
                var lutName = Path.GetFileNameWithoutExtension(lutPath);
                var row = LutCollection.ToList().FirstOrDefault(s => s.Label == lutName);
                if (row == null)
                {
                    LutCollection.Add(new LutDisplayModel {Label = lutName, Value = lutPath});
                }
                else
                {
                    row.Value = lutPath;
                }
            }

            // Matches the clip's LUT3D against the labels. When nothing matches, the none entry is
            // selected instead.
            var lutItem = LutCollection.FirstOrDefault(s => s.Label == editClip.AttributeInfo.LUT3D);

            lutItem = lutItem ?? LutCollection.FirstOrDefault(t => t.Label == CubeLUTFilesService.NoneLut);
            SetProperty(ref _currentLut, lutItem, nameof(CurrentLut));
        }

        /// <summary>
        /// Adds one entry per cached LUT file, with the cache key as Label and the cached value as
        /// Value.
        /// </summary>
        private void InitializeLutCollection()
        {
            var list = CubeLUTFilesService.GetCache();
            foreach (var item in list)
            {
                LutCollection.Add(new LutDisplayModel {Label = item.Key, Value = item.Value});
            }
        }

        #region override actions

        /// <summary>
        /// Anything other than an AddClipContent is ignored.
        /// </summary>
        public override void UpdatePropertyValue(object editClip)
        {
            var clip = editClip as AddClipContent;
            if (clip != null)
            {
                InitializeData(clip);
            }
        }

        protected override bool CanResetCmdHandler()
        {
            // Uses the rounded getters, so a contrast of 0.04 reads as 0 and does not enable reset
            // on its own.
            return Contrast != 0 || Saturation != 0 || Brightness != 0 || CurrentLut.Label != CubeLUTFilesService.NoneLut;
        }

        /// <summary>
        ///     重置事件
        /// </summary>
        protected override void ResetCmdHandler()
        {
            // The fields are reset directly so the setters do not each save. One
            // SaveEditProperties call follows, carrying all four values.
            SetProperty(ref _contrast, 0f, nameof(Contrast));
            SetProperty(ref _saturation, 0f, nameof(Saturation));
            SetProperty(ref _brightness, 0f, nameof(Brightness));
            SetProperty(ref _currentLut, LutCollection.FirstOrDefault(t => t.Label == CubeLUTFilesService.NoneLut), nameof(CurrentLut));
            SaveEditProperties();
        }

        /// <inheritdoc />
        protected override void ApplyToAllCmdCmdHandler()
        {
            // IsApplyAll is true only for this save, so the model built inside carries the
            // apply-all flag. It is cleared before the base handler runs.
            this.IsApplyAll = true;
            SaveEditProperties();
            this.IsApplyAll = false;
            base.ApplyToAllCmdCmdHandler();
        }

        /// <inheritdoc />
        protected override void SaveEditProperties()
        {           
            // A fresh model is built from the clip on each save and then overwritten with the
            // current rounded values and the selected LUT.
            NewPropertyValue = ImageColorPropertiesModel.CreateImageColorPropertiesModel(this.EditClipContent, this.IsApplyAll);
            
            NewPropertyValue.Contrast = Contrast;
            NewPropertyValue.Saturation = Saturation;
            NewPropertyValue.Brightness = Brightness;
            NewPropertyValue.LutItem = new LabelledValue<string>(CurrentLut.Label, CurrentLut.Value);

            // The canvas is refreshed only when some value differs from the snapshot. For example,
            // a contrast of 12.3 against a snapshot of 12.3, with nothing else changed, skips the
            // refresh.
            if (Math.Abs(NewPropertyValue.Contrast - OldPropertyValue.Contrast) > 0
                || Math.Abs(NewPropertyValue.Saturation - OldPropertyValue.Saturation) > 0
                || Math.Abs(NewPropertyValue.Brightness - OldPropertyValue.Brightness) > 0
                || NewPropertyValue.LutItem.Value != OldPropertyValue.LutItem.Value)
            {
                DiagramCanvasEdit.EditContainer.Instance.RefreshEditView?.Invoke(NewPropertyValue);
            }

            // The service is called on every save, whether or not the refresh ran, and receives
            // both the snapshot and the new values.
            SingletonBase<ServiceFactory>.Instance.ImageService.SetColorProperties(this.EditClipContent, this.OldPropertyValue, this.NewPropertyValue);
        }
        #endregion
        #endregion private actions
    }
}
