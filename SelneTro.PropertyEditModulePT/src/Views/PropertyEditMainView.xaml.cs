/*
 * Routes track events to the property edit area and exposes static delegates, so other code can
 * update properties and report finished edits. The constructor does nothing more in the designer.
 * Otherwise it stores itself as Instance and binds the delegates to the view model and to a
 * handler that saves through ApiClient. OnProjectOperEvent dispatches by event type. A selection
 * change refreshes the editor through the view model, and the other handled types set visibility,
 * aspect ratio or an HTML object refresh on the EditContainer singleton.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.PropertyEditModulePT.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// PropertyEditMainView.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyEditMainView : View
    {
        private PropertyEditVM _ViewModel;
        public static PropertyEditMainView Instance { get; private set; }
        protected override Type VMType => typeof(PropertyEditVM);

        public PropertyEditMainView()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Each new view replaces the previous Instance.
            Instance = this;
            // The lines below dereference _ViewModel, so DataContext must already be a
            // PropertyEditVM at this point.
            _ViewModel = DataContext as PropertyEditVM;
            ActionUpdateProperty = _ViewModel.UpdatePropertyValue;
            ActionEditCompletedEvent = RaiseEditCompletedEvent;
            ActionUpdatePropertyEdit = _ViewModel.UpdatePropertyEdit;
        }
        public static System.Action<object> ActionUpdateProperty;
        public static System.Func<RefreshPropertyEditEntity, Task> ActionUpdatePropertyEdit;

        /// <summary>
        /// Event types not matched below are ignored.
        /// </summary>
        public async Task OnProjectOperEvent(ProfessionalTrackEventEntity operEntity)
        {
            if (operEntity.EventType == ProfessionalTrackEventType.GraphicSelectedChange)
            {
                await UpdatePropertyEdit(operEntity);
            }
            else if (operEntity.EventType == ProfessionalTrackEventType.SetEditContainerShowStatus)
            {
                // EventData must be a boxed bool; any other payload throws InvalidCastException at
                // the cast.
                EditContainer.Instance.IsShowEditView = (bool)operEntity.EventData;
            }
            else if (operEntity.EventType == ProfessionalTrackEventType.SetTimelineSelectionChange)
            {
                SetEditViewAspectRatio(operEntity);
            }
            else if (operEntity.EventType == ProfessionalTrackEventType.RefreshHtmlObjectEdit)
            {
                await EditContainer.Instance.RefreshHtmlObjectEdit(operEntity.EventData as ContentBase);
            }
        }

        private async Task UpdatePropertyEdit(ProfessionalTrackEventEntity operEntity)
        {
            // A payload of any other type reaches the view model as null.
            var changeEntity = (operEntity?.EventData as RefreshPropertyEditEntity);

            await ActionUpdatePropertyEdit?.Invoke(changeEntity);
        }
        private void SetEditViewAspectRatio(ProfessionalTrackEventEntity operEntity)
        {
            // The as cast sets AspectRatio to null when the payload is not an AspectRatioModel.
            var ratioModel = operEntity.EventData as SelneTro.Models.Model.RatioModel.AspectRatioModel;
            EditContainer.Instance.AspectRatio = ratioModel;
        }

        /// <summary>
        /// 编辑完成后的回调事件
        /// </summary>
        internal static System.Action<TimeLineItemType, object, AbstractPropertiesModel, AbstractPropertiesModel>
            ActionEditCompletedEvent;

        private void RaiseEditCompletedEvent(TimeLineItemType elementType, object editClip,
            AbstractPropertiesModel newValue,
            AbstractPropertiesModel orginValue)
        {  // 保存
            // The original value is passed before the new one here, which is the reverse of the
            // delegate's parameter order.
            ApiClient.SavePropertyEdit(editClip, orginValue, newValue, elementType);
        }
    }
}
