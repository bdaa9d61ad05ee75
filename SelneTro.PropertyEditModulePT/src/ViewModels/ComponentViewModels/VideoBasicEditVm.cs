/*
 * Edits the basic transform of one video clip (rotation, uniform scale, horizontal and vertical
 * flip, transform offsets) and lists the filters, effects and motions attached to it.
 * InitializeData takes a snapshot of the clip as OldPropertyValue and loads the view-model fields
 * from it without triggering saves. Each user change through the Rotate and Scale setters, the
 * flip and delete commands, or reset ends in SaveEditProperties. That method builds a fresh model
 * from the clip, overwrites it with the current view-model state, and passes the old and new
 * models to the video service. UpdatePropertyValue repeats the load for a new clip state and
 * refreshes the canvas.
 */
using SelneTro.Common.Base;
using SelneTro.GAService.Models.EditProperty;
using SelneTro.GAService.ITF;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    /// <summary>
    /// 视频基础属性编辑VM
    /// </summary>
    public class VideoBasicEditVm : PropertyEditBaseVm<AddClipContent, VideoBasicPropertiesModel>
    {
        private double _left;
        private double _top;

        /// <summary>
        /// 滤镜
        /// </summary>
        [Translation("PropertyEdit_Filters")]
        public string Filters_Name { get; private set; }

        /// <summary>
        /// 效果
        /// </summary>
        [Translation("PropertyEdit_Effects")]
        public string Effects_Name { get; private set; }

        /// <summary>
        /// 动作
        /// </summary>
        [Translation("PropertyEdit_Motion")]
        public string Motion_Name { get; private set; }

        /// <summary>
        /// 翻转
        /// </summary>
        [Translation("PropertyEdit_Flip")]
        public string Flip_Name { get; private set; }

        /// <summary>
        /// 翻转:水平镜像
        /// </summary>
        [Translation("PropertyEdit_Flip_Horizontal_ToolTip")]
        public string Flip_Horizontal_ToolTip_Name { get; private set; }

        /// <summary>
        /// 翻转:垂直镜像
        /// </summary>
        [Translation("PropertyEdit_Flip_Vertical_ToolTip")]
        public string Flip_Vertical_ToolTip_Name { get; private set; }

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
        /// 删除
        /// </summary>
        [Translation("Common_Delete")]
        public string Delete_ToolTip_Name { get; private set; }

        /// <summary>
        /// 重置
        /// </summary>
        [Translation("Common_Reset")]
        public string Reset_Name { get; private set; }

        /// <summary>
        /// 视频基础属性编辑构造函数
        /// </summary>
        /// <param name="clipContent">编辑片段内容对象</param>
        /// <param name="logger">日志对象</param>
        public VideoBasicEditVm(AddClipContent clipContent, ILog logger) :
            base(logger, clipContent)
        {
            // Data is loaded in the constructor, before EditContainer creates the view, so
            // bindings start with populated values and collections.
            TitleKey = "PropertyEdit_Basic";            
            InitializeData(clipContent);
        }

        /// <summary>
        /// 编辑面板内容
        /// </summary>
        public override object EditContainer => new VideoBasicEditView { DataContext = this };

        #region 绑定属性

        private int _rotate;

        /// <summary>
        /// 旋转值，0-360
        /// </summary>
        public int Rotate
        {
            get => _rotate;
            set
            {
                // SetProperty reports a change only when the value differs, so assigning the same
                // rotation neither saves nor records analytics.
                if (SetProperty(ref _rotate, value))
                {
                    SaveEditProperties();
                    // Analytics are recorded after the save, once per accepted change.
                    GaService.RecordBehavior(new EditRotatePropertyGaModel());
                }
            }
        }

        /// <summary>
        /// 是否水平翻转，默认为false
        /// </summary>
        public bool IsHorizontalFlip { get; set; }

        /// <summary>
        /// 是否垂直翻转，默认为false
        /// </summary>
        public bool IsVerticalFlip { get; set; }

        private double _scale;

        /// <summary>
        /// 视频画布大小缩放
        /// </summary>
        public double Scale
        {
            get => _scale;

            set
            {
                // Scale is a percentage here, where 100 means original size; SaveEditProperties
                // divides it by 100, so 150 becomes 1.5 on both axes. As with Rotate, an unchanged
                // value skips the save and the analytics.
                if (SetProperty(ref _scale, value))
                {
                    SaveEditProperties();
                    GaService.RecordBehavior(new EditScalePropertyGaModel());
                }
            }
        }

        /// <summary>
        /// Transform X 旋转；缩放；滤镜等造成位置变化后，在画布中两者的差值，有向
        /// 画布中点为原点
        /// </summary>
        public double TransformX { get; set; }

        /// <summary>
        /// Transform Y 旋转；缩放；滤镜等造成位置变化后，在画布中两者的差值，有向
        /// 画布中点为原点
        /// </summary>
        public double TransformY { get; set; }


        /// <summary>
        /// Filters, Effects and Motions hold the clip's EffectIds split by material type, and each
        /// load replaces them with new collections.
        /// </summary>
        private ObservableCollection<AddFilterContent> _filters;

        /// <summary>
        /// 已添加滤镜
        /// </summary>
        public ObservableCollection<AddFilterContent> Filters
        {
            get => _filters;
            set => SetProperty(ref _filters, value);
        }

        private ObservableCollection<AddFilterContent> _effects;

        /// <summary>
        /// 已添加效果
        /// </summary>
        public ObservableCollection<AddFilterContent> Effects
        {
            get => _effects;
            set => SetProperty(ref _effects, value);
        }

        private ObservableCollection<AddFilterContent> _motions;

        /// <summary>
        /// 已添加动作
        /// </summary>
        public ObservableCollection<AddFilterContent> Motions
        {
            get => _motions;
            set => SetProperty(ref _motions, value);
        }

        /// <summary>
        /// 水平翻转命令
        /// </summary>
        public ICommand HorizontalFlipCmd => new RelayCommand(HorizontalFlipCmdHandler);

        /// <summary>
        /// 垂直翻转命令
        /// </summary>
        public ICommand VerticalFlipCmd => new RelayCommand(VerticalFlipCmdHandler);

        /// <summary>
        /// 删除已添加滤镜
        /// </summary>
        public ICommand DeleteFilterCmd => new RelayCommand<AddFilterContent>(DeleteFilterCmdHandler);

        /// <summary>
        /// 删除已添加效果
        /// </summary>
        public ICommand DeleteEffectCmd => new RelayCommand<AddFilterContent>(DeleteEffectCmdHandler);

        /// <summary>
        /// 删除已添加动作
        /// </summary>
        public ICommand DeleteMotionCmd => new RelayCommand<AddFilterContent>(DeleteMotionCmdHandler);

        #endregion 绑定属性

        /// <summary>
        /// 删除已添加滤镜
        /// </summary>
        /// <param name="model"></param>
        private void DeleteFilterCmdHandler(AddFilterContent model)
        {
            // Removes the item from this view-model list, not from clipContent.EffectIds directly;
            // the save that follows passes the shortened list in NewPropertyValue. Remove ignores
            // an item that is not in the list, and the save still runs.
            Filters.Remove(model);
            SaveEditProperties();
        }

        /// <summary>
        /// 删除已添加动作
        /// </summary>
        /// <param name="model"></param>
        private void DeleteMotionCmdHandler(AddFilterContent model)
        {
            // Same pattern as the filter delete: the shortened Motions list reaches the service
            // through the save.
            Motions.Remove(model);
            SaveEditProperties();
        }

        /// <summary>
        /// 删除已添加效果
        /// </summary>
        /// <param name="model"></param>
        private void DeleteEffectCmdHandler(AddFilterContent model)
        {
            // Same pattern as the filter delete, applied to Effects.
            Effects.Remove(model);
            SaveEditProperties();
        }

        /// <summary>
        /// 图像水平翻转
        /// </summary>
        private void HorizontalFlipCmdHandler()
        {
            // Each call toggles, so two clicks restore the original orientation; the new state is
            // saved at once.
            IsHorizontalFlip = !IsHorizontalFlip;
            SaveEditProperties();
        }

        /// <summary>
        /// 图像垂直翻转
        /// </summary>
        private void VerticalFlipCmdHandler()
        {
            IsVerticalFlip = !IsVerticalFlip;
            SaveEditProperties();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="clipContent"></param>
        private void InitializeData(AddClipContent clipContent)
        {
            // A null clip leaves every field as it was.
            if (clipContent == null)
            {
                return;
            }
            IsApplyAll = false;  //别的地方控制数据
            // Baseline snapshot taken before editing; every later save passes it as the old value
            // alongside the rebuilt new one.
            OldPropertyValue = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(clipContent, IsApplyAll);
            IsHorizontalFlip = OldPropertyValue.ResizeEditProperties.Flip_H;
            IsVerticalFlip = OldPropertyValue.ResizeEditProperties.Flip_V;
            // Converts the model's scale factor to a percentage, so 0.75 becomes 75; only Scale_X
            // is read, and saving writes the same value to both axes.
            var scale = OldPropertyValue.ResizeEditProperties.Scale_X * 100;
            // Writing the backing field through SetProperty with the property name notifies the
            // view without running the Scale setter, so loading does not save or record analytics;
            // the rotate line below works the same way.
            SetProperty(ref _scale, scale, nameof(Scale));
            // The cast to int truncates toward zero, so 45.7 becomes 45.
            var rotate = (int)OldPropertyValue.ResizeEditProperties.Rotate;
            SetProperty(ref _rotate, rotate, nameof(Rotate));
            TransformX = OldPropertyValue.ResizeEditProperties.Transform_X;
            TransformY = OldPropertyValue.ResizeEditProperties.Transform_Y;

            // Items whose type is not Filter, Effect or Motion appear in none of the three lists.
            // RawModel is read for every item, so each entry must have one.
            var filter = clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Filter);
            // New collections are assigned through the setters so bindings pick up the replaced
            // instances.
            Filters = new ObservableCollection<AddFilterContent>();
            foreach (var item in filter)
            {
                Filters.Add(item);
            }

            var effect = clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Effect);
            Effects = new ObservableCollection<AddFilterContent>();
            foreach (var item in effect)
            {
                Effects.Add(item);
            }
            var motion = clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Motion);
            Motions = new ObservableCollection<AddFilterContent>();
            foreach (var item in motion)
            {
                Motions.Add(item);
            }
        }

        /// <summary>
        /// 更新属性值
        /// </summary>
        /// <param name="editClip"></param>
        public override void UpdatePropertyValue(object editClip)
        {
            // Anything that is not an AddClipContent, including null, is ignored.
            if (!(editClip is AddClipContent clipContent))
            {
                return;
            }
            InitializeData(clipContent);
            // Once the fields are reloaded, the canvas is redrawn from the fresh resize
            // properties, provided RefreshEditView has been set.
            DiagramCanvasEdit.EditContainer.Instance.RefreshEditView?.Invoke(OldPropertyValue.ResizeEditProperties);
        }

        /// <summary>
        /// 保存基础属性核心方法
        /// </summary>
        protected override void SaveEditProperties()
        {
            // Starts from the clip's current state through EditClipContent and then overwrites
            // only the parts this panel edits; the remaining values come from what
            // CreateVideoBasicPropertiesModel reads.
            NewPropertyValue = VideoBasicPropertiesModel.CreateVideoBasicPropertiesModel(EditClipContent, IsApplyAll);
            // Converts the percentage back to a factor for both axes: a Scale of 120 gives Scale_X
            // and Scale_Y of 1.2.
            NewPropertyValue.ResizeEditProperties.Scale_X = Scale / 100;
            NewPropertyValue.ResizeEditProperties.Scale_Y = Scale / 100;
            NewPropertyValue.ResizeEditProperties.Rotate = Rotate;
            NewPropertyValue.ResizeEditProperties.Flip_H = IsHorizontalFlip;
            NewPropertyValue.ResizeEditProperties.Flip_V = IsVerticalFlip;
            NewPropertyValue.ResizeEditProperties.Transform_X = TransformX;
            NewPropertyValue.ResizeEditProperties.Transform_Y = TransformY;
            // ToList copies the current collections, so later edits in the panel do not change the
            // model already handed to the service.
            NewPropertyValue.Motions = Motions.ToList();
            NewPropertyValue.Filters = Filters.ToList();
            NewPropertyValue.Effects = Effects.ToList();
            // The service receives the clip, the baseline from the last load and the rebuilt model
            // on every save.
            ServiceFactory.Instance.VideoService.SetBasicProperties(EditClipContent, OldPropertyValue, NewPropertyValue);
        }

        /// <summary>
        /// 重置命令是否可执行
        /// </summary>
        protected override bool CanResetCmdHandler() => IsHorizontalFlip || IsVerticalFlip || Rotate != 0 || Math.Abs(Scale - 100) > 0.01;

        /// <summary>
        /// 重置命令处理程序
        /// </summary>
        protected override void ResetCmdHandler()
        {                      
            // Fields are written directly rather than through the Rotate and Scale setters, so
            // reset ends in one save instead of up to three and records no rotate or scale
            // analytics.
            IsHorizontalFlip = false;
            IsVerticalFlip = false;
            SetProperty(ref _rotate, 0, nameof(Rotate));
            SetProperty(ref _scale, 100, nameof(Scale));
            // The transform offsets are zeroed too, although CanResetCmdHandler does not check
            // them.
            TransformX = 0;
            TransformY = 0;            
            SaveEditProperties();
        }
    }
}
