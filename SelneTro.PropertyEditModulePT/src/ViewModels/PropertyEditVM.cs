/*
 * Holds the one property editor shown for the current timeline selection and swaps it as the
 * selection changes. UpdatePropertyEdit routes each request: no selection gives the project
 * editor, several items give a multiple-selection placeholder, and one item either builds a new
 * editor chosen by element type or pushes fresh values into the existing one. A new editor is
 * built only when ReloadEdit is set and the current editor is not already bound to an element with
 * the same ID. The class also listens for material download refresh messages and stops listening
 * in Dispose.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using SelneTro.Translation;
using MVVMLight.Messaging;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.PropertyEditModulePT.Models;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class PropertyEditVM : TranslationViewModel
    {
        public PropertyEditVM(ILog logger)
        {
            this._logger = logger;
            // A null entity takes the empty-selection path, which creates the project editor and
            // contains no await, so that editor is in place when the constructor returns.
            this.UpdatePropertyEdit(null);
            // Paired with the Unregister call in Dispose; the handler refreshes only the project
            // editor.
            Messenger.Default.Register<string>(this, MessageTokenType.RefreshMaterialDownloadState, this.RefreshProjectInfo);
        }

        /// <summary>
        /// The setter only raises change notification; disposing the previous editor is left to
        /// CreateNewEdit and SetTextPropertyEdit.
        /// </summary>
        private PropertyEditBase _currentEdit;
        public PropertyEditBase CurrentEdit
        {
            get => this._currentEdit;
            set => SetProperty(ref this._currentEdit, value);
        }

        private ILog _logger { get; set; }

        internal void UpdatePropertyValue(object editClip)
        {
            // A null clip is dropped unless a text editor is showing; any other clip is handed to
            // the current editor, which checks the ID itself.
            if (editClip == null && !(_currentEdit is TextPropertyEditVm))
            {
                return;
            }
            this._currentEdit?.UpdatePropertyValue(editClip);
        }

        /// <summary>
        /// 刷新编辑框
        /// </summary>
        /// <param name="editEntity">刷新编辑框实体</param>
        public async Task UpdatePropertyEdit(RefreshPropertyEditEntity editEntity)
        {
            List<PropertyEditEntity> elements = editEntity?.EditItems;
            // Zero, null or more than one item all lead to SetEmpty, which then tells them apart;
            // for example, three selected items give the multiple-selected placeholder.
            if (elements == null || elements.Count == 0 || elements.Count > 1)
            {
                // 清除画布选中元素
                EditContainer.Instance.ClearHtmlObjectSelection();
                this.SetEmpty(elements);
            }
            else if (editEntity.ReloadEdit && !this.EditExist(elements))
            {
                await this.CreateNewEdit(elements);
            }
            else
            {
                this.RefreshPropertyEdit(elements);
            }
        }
        /// <summary>
        /// 构建编辑框
        /// </summary>
        /// <param name="elements">构建编辑框实体</param>
        private async Task CreateNewEdit(List<PropertyEditEntity> elements)
        {
            // Captured before the switch so the previous editor is disposed only after a
            // replacement has been assigned.
            var oldEdit = this.CurrentEdit;
            PropertyEditEntity item = elements.First();
            // Each case picks the editor class for the element type; text is the only case
            // awaited, because its editor needs async initialization before it is shown.
            switch (item.ElementType)
            {
                case TimeLineItemType.Video:
                    this.SetMediaPropertyEdit(item);
                    break;
                case TimeLineItemType.Animation:
                    this.SetAnimationPropertyEdit(item);
                    break;
                case TimeLineItemType.Text:
                    await this.SetTextPropertyEdit(item);
                    break;
                case TimeLineItemType.Audio:
                    this.SetAudioPropertyEdit(item);
                    break;
                case TimeLineItemType.Filter:
                    this.SetFilterPropertyEdit(item);
                    break;
                case TimeLineItemType.Motion:
                    this.SetMotionPropertyEdit(item);
                    break;
                case TimeLineItemType.Effect:
                    this.SetEffectPropertyEdit(item);
                    break;
                case TimeLineItemType.Transition:
                    this.SetTransitionPropertyEdit(item);
                    break;
                default:
                    break;
            }

            oldEdit?.Dispose();
        }

        /// <summary>
        /// 传入的控件是否已经存在了
        /// </summary>
        /// <param name="elements">刷新属性编辑框实体</param>
        private bool EditExist(List<PropertyEditEntity> elements)
        {
            // Only the first item is checked, since UpdatePropertyEdit calls this with exactly one
            // item.
            var item = elements.First();
            switch (item.ElementType)
            {
                case TimeLineItemType.Text:
                case TimeLineItemType.Animation:
                case TimeLineItemType.Video:
                case TimeLineItemType.Audio:
                    // Clip-based types match when both the new element and the current editor's
                    // clip are AddClipContent with equal IDs; a different content type counts as
                    // not existing.
                    if (item.Element is AddClipContent newClip)
                    {
                        if (this.CurrentEdit?.EditClip is AddClipContent existClip)
                        {
                            if (newClip.ID == existClip.ID)
                            {
                                return true;
                            }
                        }
                    }

                    break;
                case TimeLineItemType.Filter:
                case TimeLineItemType.Motion:
                case TimeLineItemType.Effect:
                    // Filter, motion and effect match the same way, but compare AddFilterContent
                    // IDs.
                    if (item.Element is AddFilterContent newFilter)
                    {
                        if (this.CurrentEdit?.EditClip is AddFilterContent existFilter)
                        {
                            if (newFilter.ID == existFilter.ID)
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case TimeLineItemType.Transition:
                    // Transitions never count as existing, so each reload request for a transition
                    // builds a fresh editor.
                    return false;
                default:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// 设置转场编辑框
        /// </summary>
        /// <param name="item">属性编辑项数据</param>
        private void SetTransitionPropertyEdit(PropertyEditEntity item)
        {
            if (item.Element is TransitionContent content)
            {
                this.CurrentEdit = new TransitionPropertyEditVm(this._logger, content);
            }
        }

        /// <summary>
        /// 设置动作编辑框
        /// </summary>
        /// <param name="item">属性编辑项数据</param>
        private void SetMotionPropertyEdit(PropertyEditEntity item)
        {
            if (item.Element is AddFilterContent filterContent)
            {
                this.CurrentEdit = new MotionPropertyEditVm(this._logger, filterContent);
            }
        }

        /// <summary>
        /// 设置滤镜编辑框
        /// </summary>
        /// <param name="item">属性编辑项数据</param>
        private void SetFilterPropertyEdit(PropertyEditEntity item)
        {
            if (item.Element is AddFilterContent filterContent)
            {
                this.CurrentEdit = new FilterPropertyEditVm(this._logger, filterContent);
            }
        }

        /// <summary>
        /// 设置特效编辑框
        /// </summary>
        /// <param name="item">属性编辑项数据</param>
        private void SetEffectPropertyEdit(PropertyEditEntity item)
        {
            if (item.Element is AddFilterContent filterContent)
            {
                this.CurrentEdit = new EffectPropertyEditVm(this._logger, filterContent);
            }
        }

        /// <summary>
        /// 刷新属性编辑框
        /// </summary>
        /// <param name="elements">刷新属性编辑框实体</param>
        private void RefreshPropertyEdit(List<PropertyEditEntity> elements)
        {
            // The refresh reaches the editor only when its clip is a ContentBase whose ID equals
            // the incoming element's ID; any other element is ignored.
            var item = elements.First();
            if (this.CurrentEdit != null)
            {
                if (this.CurrentEdit.EditClip is ContentBase existClip)
                {
                    if (existClip.ID == item.Element.ID)
                    {
                        if (this.CurrentEdit is TextPropertyEditVm textPropertyEdit)
                        {
                            int? segmentIndex = null;
                            // The segment index comes from the "segmentIndex" key of the item's
                            // JSON text data; failing that, a double click selects segment 0;
                            // otherwise it stays null.
                            if (item.TextDataModel != null && item.TextDataModel.ContainsKey("segmentIndex"))
                            {
                                segmentIndex = item.TextDataModel["segmentIndex"].ToObject<int?>();
                            }
                            // 如果是双击文字素材
                            else if (item.DoubClick)
                            {
                                segmentIndex = 0;
                            }
                            textPropertyEdit.UpdatePropertyValue(item.Element, segmentIndex);
                        }
                        else
                        {
                            // Non-text editors get the element alone, without a segment index.
                            this.CurrentEdit?.UpdatePropertyValue(item.Element);
                        }
                    }
                }
            }
        }

        private void RefreshProjectInfo(string msg)
        {
            // The message text is not used; only the project editor is refreshed, passing null as
            // its clip.
            if (this.CurrentEdit is ProjectPropertyVm)
            {
                this.CurrentEdit.UpdatePropertyValue(null);
            }
        }

        /// <summary>
        /// 构建为空的编辑框
        /// </summary>
        /// <param name="elements">构建编辑框实体</param>
        private void SetEmpty(List<PropertyEditEntity> elements)
        {
            // 构建项目编辑框
            if (elements == null || elements.Count == 0)
            {
                // No selection shows the project-level editor.
                this.CurrentEdit = new ProjectPropertyVm(this._logger);
            }
            else if (elements.Count > 1)
            {
                // Several selected items show a placeholder instead of editing any one of them.
                this.CurrentEdit = new EmptyPropertyEditVM(EmptyType.MultipleSelected, this._logger);
            }
        }

        /// <summary>
        /// 设置多媒体编辑框
        /// </summary>
        /// <param name="propertyEditEntity">属性编辑项数据</param>
        private void SetMediaPropertyEdit(PropertyEditEntity propertyEditEntity)
        {
            var content = propertyEditEntity.Element as AddClipContent;
            // 如果是图片
            if (content.RawModel.Category == MediaType.Pictures)
            {
                this.CurrentEdit = new ImagePropertyEditVm(content, this._logger);
            }
            else
            {
                this.CurrentEdit = new VideoPropertyEditVM(content, this._logger);
            }
        }

        /// <summary>
        /// 设置音频属性
        /// </summary>
        /// <param name="propertyEditEntity">属性编辑项数据</param>
        private void SetAudioPropertyEdit(PropertyEditEntity propertyEditEntity)
        {
            var content = propertyEditEntity.Element as AddClipContent;
            this.CurrentEdit = new MusicPropertyEditVM(content, this._logger);
        }

        /// <summary>
        /// 构建动画属性
        /// </summary>
        /// <param name="propertyEditEntity">属性编辑项数据</param>
        private void SetAnimationPropertyEdit(PropertyEditEntity propertyEditEntity)
        {
            var element = propertyEditEntity.Element as AddClipContent;
            this.CurrentEdit = new ElementsPropertyEditVM(element, this._logger);
        }

        /// <summary>
        /// 构建文字属性
        /// </summary>
        /// <param name="propertyEditEntity">属性编辑项数据</param>
        private async Task SetTextPropertyEdit(PropertyEditEntity propertyEditEntity)
        {
            // The current editor is disposed before the await, so it is already torn down while
            // the new text editor initializes.
            this.CurrentEdit?.Dispose();
            var element = propertyEditEntity.Element as AddClipContent;
            // The item's JSON text data, when present, is converted to a TextSegmentDataModel for
            // the new editor; otherwise null is passed.
            var textPropertyEditVm = new TextPropertyEditVm(element, this._logger, propertyEditEntity.TextDataModel?.ToObject<TextSegmentDataModel>());
            var initResult = await textPropertyEditVm.Initialize();
            // If initialization fails, CurrentEdit is cleared so the editor disposed above is no longer shown.
            if (initResult)
            {
                CurrentEdit = textPropertyEditVm;
            }
            else
            {
                CurrentEdit = null;
            }
        }
        public override void Dispose(bool disposing)
        {
            // Matches the registration made in the constructor, so this view model stops receiving
            // refresh messages once disposed.
            Messenger.Default.Unregister<string>(this, MessageTokenType.RefreshMaterialDownloadState, this.RefreshProjectInfo);
            base.Dispose(disposing);
        }
    }
}
