/*
 * Edits a main-video clip's flip, rotation and scale, and reports each change as a pair of
 * transform snapshots. InitPropertyValue loads the clip's animation values into private fields and
 * records them as OldValue. Each later change comes from a property setter, the flip command or
 * Reset; SavePropertyEdit then builds NewValue from the same fields and raises the base class's
 * event. Setters save only on a real change, while the commands write fields through SetProperty
 * directly, so one command produces one save. Offsets and alpha have no setter here: they pass
 * from the loaded values into each snapshot, and only Reset zeroes the offsets.
 */
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;
using SelneTro.UICommon.Helper;
using System.Windows.Input;
using SelneTro.Models.JsonModels;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.EditProperty;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class ElementsPropertyEditVM : PropertyEditBase
    {
        #region 进行用语言包
        /// <summary>
        /// 翻转
        /// </summary>
        [Translation("PropertyEdit_Flip")]
        public string Flip_Name { get; private set; }

        /// <summary>
        /// 旋转
        /// </summary>
        [Translation("PropertyEdit_Rotate")]
        public string Rotate_Name { get; private set; }

        /// <summary>
        /// 缩放
        /// </summary>
        [Translation("PropertyEdit_Scale")]
        public string Scale_Name { get; private set; }

        /// <summary>
        /// 重置
        /// </summary>
        [Translation("Common_Reset")]
        public string Reset_Name { get; private set; }
        #endregion

        public override object EditContainer
        {
            get { return new ElementsPropertyEditView { DataContext = this }; }
        }

        #region 参数
        private bool _flipH;
        public bool FlipH
        {
            get => _flipH;
            set
            {
                // SetProperty returns true only when the value differs, so setting the same value
                // again raises no save.
                if (SetProperty(ref _flipH, value))
                {
                    SavePropertyEdit();
                }
            }
        }

        private bool _flipV;

        public bool FlipV
        {
            get => _flipV;
            set
            {
                if (SetProperty(ref _flipV, value))
                {
                    SavePropertyEdit();
                }
            }
        }


        private double _rotate;

        public double Rotate
        {
            get => _rotate;
            set
            {
                if (SetProperty(ref _rotate, value))
                {
                    SavePropertyEdit();
                    // Only Rotate and Scale make a behaviour record through GaService, after the
                    // save; flips and Reset save without one.
                    GaService.RecordBehavior(new EditRotatePropertyGaModel());
                }
            }
        }

        /// <summary>
        /// Bounds exposed for binding. The Rotate setter does not enforce them, so a value outside
        /// 0–360 set in code is saved as it is.
        /// </summary>
        public int RotateMax => 360;

        public int RotateMin => 0;

        /// <summary>
        /// _scaleX and _scaleY are factors (1 = original size), and _scale is the same size as a
        /// percentage, so loading keeps _scale = _scaleX * 100.
        /// </summary>
        private double _scaleX = 1;
        private double _scaleY = 1;
        private double _scale = 100;
        private double _transformX;
        private double _transformY;
        private double _alpha = 1;

        public double Scale
        {
            get => _scale;
            set
            {
                if (SetProperty(ref _scale, value))
                {
                    // Converts the percentage to a factor: Scale 150 gives 1.5. This setter always
                    // gives X and Y the same factor.
                    _scaleX = Scale / 100;
                    _scaleY = Scale / 100;
                    SavePropertyEdit();
                    GaService.RecordBehavior(new EditScalePropertyGaModel());
                }
            }
        }

        /// <summary>
        /// Scale bounds in percent, which correspond to factors 0.01 to 4.0.
        /// </summary>
        public int ScaleMax => 400;

        public int ScaleMin => 1;

        private AddClipContent _clipContent;
        #endregion

        #region 翻转等Command 重置命令
        public ICommand FlipCommand { get; private set; }

        public ICommand ResetCommand { get; private set; }

        #endregion

        #region Construct

        internal ElementsPropertyEditVM(AddClipContent clipContent, ILog logger)
            : base(logger, clipContent)
        {
            TitleKey = "PropertyEdit_Elements_Property";
            _clipContent = clipContent;
            FlipCommand = new SelneTro.Models.Base.CommandBase(DoFlip);
            ResetCommand = new SelneTro.Models.Base.CommandBase(DoReset, CanReset);
            // Must come after _clipContent is assigned, because InitPropertyValue takes the Id for
            // OldValue from that field rather than from its argument.
            InitPropertyValue(_clipContent);
            ElementType = TimeLineItemType.MainVideo;
        }
        #endregion

        /// <summary>
        /// The parameter chooses the axis: "Horizontal" toggles FlipH and "Vertical" toggles FlipV.
        /// Any other value toggles nothing but still saves. Writing the field through SetProperty
        /// notifies the view without running the FlipH/FlipV setter, which would save a second
        /// time.
        /// </summary>
        private void DoFlip(object param)
        {
            if (param.ToString() == "Horizontal")
            {
                SetProperty(ref _flipH, !_flipH, nameof(FlipH));
            }
            else if (param.ToString() == "Vertical")
            {
                SetProperty(ref _flipV, !_flipV, nameof(FlipV));
            }

            SavePropertyEdit();
        }

        /// <summary>
        /// Restores no flip, 0° rotation, 100% scale (factors 1) and zero offsets, then saves once.
        /// Alpha keeps its loaded value.
        /// </summary>
        private void DoReset(object param)
        {
            SetProperty(ref _flipH, false, nameof(FlipH));
            SetProperty(ref _flipV, false, nameof(FlipV));
            SetProperty(ref _rotate, 0, nameof(Rotate));
            SetProperty(ref _scale, 100, nameof(Scale));
            _scaleX = 1;
            _scaleY = 1;
            _transformX = 0;
            _transformY = 0;
            SavePropertyEdit();
        }

        /// <summary>
        /// Compares only the four bound values with their defaults; the offsets are not part of the
        /// test.
        /// </summary>
        private bool CanReset(object param)
        {
            return FlipH || FlipV || Rotate != 0 || Scale != 100;
        }

        public override void UpdatePropertyValue(object editClip)
        {
            InitPropertyValue(editClip as AddClipContent);
            // InitPropertyValue writes the fields directly, so the UI is told here.
            OnPropertyChanged("FlipH");
            OnPropertyChanged("FlipV");
            OnPropertyChanged("Rotate");
            OnPropertyChanged("Scale");
        }

        /// <summary>
        /// Rotation is truncated to whole degrees, so 45.7 becomes 45. The displayed Scale comes
        /// from the X factor alone: Scale_X 0.5 with Scale_Y 0.8 shows 50. Fields are written
        /// directly, so loading triggers no save.
        /// </summary>
        private void InitPropertyValue(AddClipContent clipContent)
        {
            var animationModel = ElementHelper.GetAnimationProperty(clipContent);
            _flipH = animationModel.Flip_H;
            _flipV = animationModel.Flip_V;
            _rotate = (int)animationModel.Rotate;
            _scaleX = animationModel.Scale_X;
            _scaleY = animationModel.Scale_Y;
            _transformX = animationModel.Transform_X;
            _transformY = animationModel.Transform_Y;
            _alpha = animationModel.Alpha;
            _scale = _scaleX * 100;

            // Snapshot of the state as loaded. Every later save pairs it with a fresh NewValue, so
            // it stays the before-value until the next reload.
            var editPropertiesModel = new ResizeEditPropertiesModel();
            editPropertiesModel.Id = _clipContent.ID;
            editPropertiesModel.Flip_H = _flipH;
            editPropertiesModel.Flip_V = _flipV;
            editPropertiesModel.Scale_X = _scaleX;
            editPropertiesModel.Scale_Y = _scaleY;
            editPropertiesModel.Transform_X = _transformX;
            editPropertiesModel.Transform_Y = _transformY;
            editPropertiesModel.Rotate = _rotate;
            editPropertiesModel.Alpha = _alpha;
            OldValue = editPropertiesModel;

            // The loaded snapshot goes to the canvas editor only if a refresh handler is
            // registered; otherwise the call is skipped.
            DiagramCanvasEdit.EditContainer.Instance.RefreshEditView?.Invoke(OldValue);
        }


        public override void SavePropertyEdit()
        {
            // A new snapshot is built on every save, so OldValue and NewValue never share an
            // instance. It must be assigned before base.SavePropertyEdit, which sends whatever
            // NewValue holds.
            NewValue = new ResizeEditPropertiesModel
            {
                Flip_H = _flipH,
                Flip_V = _flipV,
                Scale_X = _scaleX,
                Scale_Y = _scaleY,
                Transform_X = _transformX,
                Transform_Y = _transformY,
                Rotate = _rotate,
                Alpha = _alpha
            };

            base.SavePropertyEdit();
        }

        #region 释放
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion
    }
}
