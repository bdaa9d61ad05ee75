/*
 * ContentView is a canvas that rebuilds its editors from a PreviewEditEntity and reports finished
 * edits back out. LoadEditView disposes the previous editors, then LoadEdit builds one
 * DiagramEditBase per edit item through CreateDiagramEditBase and adds that editor's canvas items
 * to the canvas. When exactly one item is selected, that item's editor becomes current. Each
 * editor's ChangedCompleted is routed to ContentView.ChangedCompleted, which finds the owning
 * editor by canvas item and raises OnEditCompletedEvent with the clip and the editor's property
 * object. DiagramEditBase calls its abstract GetCanvasItem and GetProperty from its own
 * constructor, so subclass overrides run before the subclass constructor body.
 */
using SelneTro.BusinessControls.ClipContentViews.ElementEdit;
using SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit;
using SelneTro.BusinessControls.ClipContentViews.MediaEdit;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.BusinessControls.ClipContentViews
{
    /// <summary>
    /// Canvas that hosts every clip editor of one preview frame and forwards their completed edits.
    /// </summary>
    public class ContentView : DiagramCanvas
    {
        #region 属性和字段

        /// <summary>
        /// Editors read this through the GetAspectRatioModel delegate rather than a copy, so each
        /// call sees the value current at that moment.
        /// </summary>
        public AspectRatioModel AspectRatio { get; set; }

        /// <summary>
        /// Editor that owns the current selection, set by SetSelectedItem(string) and RefreshEdit.
        /// </summary>
        public DiagramEditBase EditManagement { get; private set; }

        public delegate void EditCompletedEventHandel(AddClipContent clipContent, object value);

        /// <summary>
        /// Raised once per finished edit on any tracked editor; the clip argument is null when the
        /// editor's content is not an AddClipContent.
        /// </summary>
        public event EditCompletedEventHandel OnEditCompletedEvent;


        private readonly ILog _logger = null;
        /// <summary>
        /// Editors currently shown, in ascending track order; this list owns them and Clear
        /// disposes them.
        /// </summary>
        private List<DiagramEditBase> _editManagementList;

        #endregion

        #region 构造方法

        /// <summary>
        /// 构造
        /// </summary>

        public ContentView()
        {
            // In the designer the constructor stops here, so the logger and the editor list stay
            // null.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            _logger = Application.Current.GetService<ILog>();
            // Clipping keeps items dragged past the edge from drawing outside the canvas, and a
            // Transparent brush, unlike a null background, lets empty canvas areas receive mouse
            // input.
            ClipToBounds = true;
            SnapsToDevicePixels = true;
            Background = System.Windows.Media.Brushes.Transparent;
            _editManagementList = new List<DiagramEditBase>();
            _logger = Application.Current.GetService<ILog>();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 加载编辑界面
        /// </summary>
        /// <param name="entity">添加的编辑控件</param>
        public void LoadEditView(PreviewEditEntity entity)
        {
            // Every load starts by disposing all previous editors, so nothing from the last frame
            // stays on the canvas.
            Clear();
            List<PreviewEditItemEntity> selecitonItems = entity.SelectionItemList;
            // A null selection list ends the load here, after clearing, even when EditItems has
            // content.
            if (selecitonItems == null)
                return;
            List<PreviewEditItemEntity> editItems = entity.EditItems;
            if (editItems != null && editItems.Count > 0)
            {
                LoadEdit(editItems, selecitonItems, entity.Frame);
                UpdateItemLayOut();
            }
            // SelectedItem is set by the canvas when LoadEdit selects an item; refreshing it lays
            // the item out and makes its editor current.
            if (selecitonItems.Count == 1)
            {
                if (SelectedItem != null)
                    RefreshEdit(SelectedItem);
            }
        }

        /// <summary>
        /// Finds the first editor whose timeline item has this ID, makes it current and selects its
        /// first canvas item; with no match nothing changes.
        /// </summary>
        public void SetSelectedItem(string clipId, int textNo = 0)
        {
            DiagramEditBase item = _editManagementList.FirstOrDefault(t => t.CurrentTimeLineItem.ID == clipId);

            if (item != null)
            {
                // Tracked editors always have at least one canvas item, because LoadEdit keeps
                // only those.
                CanvasItem selecteItem = item.CanvasItems.FirstOrDefault();
                this.EditManagement = item;
                this.SelectedItem = selecteItem;
                item.SetSelectionItem(selecteItem);
                if (selecteItem != null)
                {
                    selecteItem.UpdateLayoutLocation();
                }
            }
        }

        /// <summary>
        /// 获得画布长宽比模型
        /// </summary>
        /// <returns>画布长宽比模型</returns>
        private AspectRatioModel GetAspectRatioModel()
        {
            return AspectRatio;
        }

        /// <summary>
        /// 加载编辑界面
        /// </summary>
        /// <param name="editItems">时间线显示的剪辑内容列表</param>
        private void LoadEdit(List<PreviewEditItemEntity> editItems, List<PreviewEditItemEntity> selectionItemList, int frame)
        {
            List<CanvasItem> selecteditems = new List<CanvasItem>();
            // Sorting by track ID puts lower tracks first, and SetZIndex below stacks higher
            // tracks above them.
            editItems = editItems.OrderBy(t => t.Element.TrackID.GetTrackID()).ToList();
            foreach (PreviewEditItemEntity item in editItems)
            {
                // Unsupported element types return null and are skipped.
                DiagramEditBase editManagement = CreateDiagramEditBase(item, frame);//根据clip工厂创建编辑控件{CanvasItem}
                if (editManagement != null)
                {
                    // Editors that produce no canvas items are dropped and never tracked.
                    if (editManagement.CanvasItems.Count > 0)
                    {
                        int trackId = item.Element.TrackID.GetTrackID();
                        editManagement.ChangedCompleted += ChangedCompleted;
                        // Example: an item on track 2 gets a starting Z index of 12.
                        editManagement.SetZIndex(trackId + 10);

                        foreach (CanvasItem canvasItem in editManagement.CanvasItems)
                        {
                            AddItem(canvasItem);//将编辑控件添加到画布
                        }

                        _editManagementList.Add(editManagement);//监听
                        // A selection is picked up only when exactly one item is selected; the
                        // match uses the entity's Equals through List.Contains.
                        if (selectionItemList != null && selectionItemList.Count == 1)
                        {
                            if (selectionItemList.Contains(item))
                                selecteditems.Add(editManagement.CanvasItems.FirstOrDefault(s => s.SelectEnable));
                        }
                    }
                }
            }
            if (selecteditems.Count > 0)
            {
                CanvasItem selectionItem = selecteditems.FirstOrDefault();
                // Calls the canvas overload that takes a CanvasItem, not the clip-ID overload
                // above.
                SetSelectedItem(selectionItem);
            }
        }

        /// <summary>
        /// 刷新编辑界面
        /// </summary>
        /// <param name="selectionItem">编辑整休</param>
        private void RefreshEdit(CanvasItem selectionItem)
        {
            if (selectionItem == null)
                return;
            // Layout is updated even if no tracked editor owns the item.
            selectionItem.UpdateLayoutLocation();
            // The owning editor is found by reference equality of canvas items.
            DiagramEditBase item = _editManagementList.FirstOrDefault(t => t.CanvasItems.Exists(k => k == selectionItem));
            if (item != null)
            {
                this.EditManagement = item;
                item.SetSelectionItem(selectionItem);
            }
        }

        /// <summary>
        /// 创建相应的编辑整体
        /// </summary>
        /// <param name="item">编辑属性实体</param>
        /// <returns>编辑整体</returns>
        private DiagramEditBase CreateDiagramEditBase(PreviewEditItemEntity item, int frame)
        {
            // Maps MEDIA, ELEMENT and TEXT to their editors; every other type yields null.
            DiagramEditBase disbale = null;
            if (item.ElementType == TimeLineItemType.MEDIA)
            {
                disbale = new MediaEditManagement(this, item.ElementType, item.Element, frame, _logger, GetAspectRatioModel);
            }
            else if (item.ElementType == TimeLineItemType.ELEMENT)
            {
                disbale = new ElementEditManagement(this, item.ElementType , item.Element, frame, _logger, GetAspectRatioModel);
            }
            else if (item.ElementType == TimeLineItemType.TEXT)
            {
                disbale = new TextEditManagement(this, item.ElementType , item.Element, frame,  _logger, GetAspectRatioModel);
            }
            return disbale;
        }

        /// <summary>
        /// Removes each editor's items from the canvas, unsubscribes from the editor and disposes
        /// it; editors must be unsubscribed here because they hold the handler.
        /// </summary>
        private void Clear()
        {
            foreach (var item in _editManagementList)
            {
                foreach (var canvasItem in item.CanvasItems)
                {
                    this.Remove(canvasItem);
                    canvasItem.Dispose();
                }
                item.ChangedCompleted -= ChangedCompleted;
                item.Dispose();
            }
            _editManagementList.Clear();
        }

        #endregion

        #region 事件

        /// <summary>
        /// The sender is expected to be the changed CanvasItem; any other sender finds no owner and
        /// nothing is raised.
        /// </summary>
        private void ChangedCompleted(object sender, EventArgs e)
        {
            CanvasItem item = sender as CanvasItem;
            DiagramEditBase diagramEditBase = _editManagementList.FirstOrDefault(t => t.CanvasItems.Exists(k => k == item));
            if (diagramEditBase == null)
                return;
            AddClipContent clipContent = diagramEditBase.CurrentTimeLineItem as AddClipContent;
            // The property object comes from the owning editor, so its type depends on the editor
            // kind.
            object property = diagramEditBase.GetProperty(item);
            OnEditCompletedEvent?.Invoke(clipContent, property);
        }

        #endregion
    }

    /// <summary>
    /// Base for one clip's editor: owns that clip's canvas items and raises change, selection and
    /// text events for them.
    /// </summary>
    public abstract class DiagramEditBase
    {
        /// <summary>
        /// Stored by SetZIndex for subclasses that lay out their items from this base level.
        /// </summary>
        protected int startZIndex;
        protected ILog _logger;
        protected IFFmpeg _ffmpeg;
        private ContentBase currentTimeLineItem = null;
        protected List<CanvasItem> canvasItemList;
        /// <summary>
        /// Snapshot of the clip's properties taken at construction; null when
        /// GetProperty(ContentBase) is not overridden or returns another type.
        /// </summary>
        private Models.Model.PropertyEditModel.ResizeEditPropertiesModel _orginResizeModel;
        protected int _frame;
        /// <summary>
        /// Called on demand, so the aspect ratio is read when needed rather than fixed at
        /// construction.
        /// </summary>
        protected Func<AspectRatioModel> AspectRatioFunc;
        protected DiagramCanvas _diagramCanvas = null;

        public ContentBase CurrentTimeLineItem
        {
            get { return currentTimeLineItem; }
        }

        public TimeLineItemType ElementType { get; set; }

        #region 属性

        /// <summary>
        /// 装配编辑图形的列表
        /// </summary>
        public List<CanvasItem> CanvasItems
        {
            get
            {
                return canvasItemList;
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 编辑完成事件
        /// </summary>
        public event EventHandler ChangedCompleted;

        /// <summary>
        /// 选择改变事件
        /// </summary>
        public event EventHandler SelectionItemChanged;

        /// <summary>
        /// 选中字体改变事件
        /// </summary>
        public event EventHandler TextSelectionChanged;

        /// <summary>
        /// 字体视图布局改变事件
        /// </summary>
        public event EventHandler FontItemLayoutChanged;

        public Models.Model.PropertyEditModel.ResizeEditPropertiesModel OrginResizeModel { get => _orginResizeModel; }
        #endregion

        #region 构造方法

        /// <summary>
        /// 构造
        /// </summary>
        public DiagramEditBase(DiagramCanvas diagramCanvas, TimeLineItemType elementType, ContentBase timeLineItem,  int frame, ILog logger, Func<AspectRatioModel> aspectRatioFunc)
        {
            // These fields are assigned before GetCanvasItem runs, because that override executes
            // inside this base constructor and may read them.
            _frame = frame;
            _diagramCanvas = diagramCanvas;
            ElementType = elementType;
            _logger = logger;
            AspectRatioFunc = aspectRatioFunc;
            _ffmpeg = Application.Current.GetService<IFFmpeg>();
            this.currentTimeLineItem = timeLineItem;
            canvasItemList = new List<CanvasItem>();
            // Replaces the empty list with the override's result; subclass constructor bodies have
            // not run yet at this point.
            canvasItemList = this.GetCanvasItem(timeLineItem);
            // The as cast stores null when the property is not a ResizeEditPropertiesModel.
            InitProperty(this.GetProperty(timeLineItem) as Models.Model.PropertyEditModel.ResizeEditPropertiesModel);
        }

        #endregion


        #region 方法

        protected void InitProperty(Models.Model.PropertyEditModel.ResizeEditPropertiesModel editProperties)
        {
            this._orginResizeModel = editProperties;
        }

        /// <summary>
        /// 生成编辑图形
        /// </summary>
        /// <returns>编辑图形</returns>
        protected abstract List<CanvasItem> GetCanvasItem(ContentBase contentBase);
        /// <summary>
        /// 设置层级
        /// </summary>
        /// <param name="startIndex">起始层级值</param>
        public virtual void SetZIndex(int startIndex)
        {
            // Only records the value; overriding editors apply it to their items.
            startZIndex = startIndex;
        }

        /// <summary>
        /// 获得属性
        /// </summary>
        /// <returns>属性</returns>
        public abstract object GetProperty(CanvasItem canvasItem = null);

        /// <summary>
        ///根据item获得属性
        /// </summary>
        /// <returns>属性</returns>
        public virtual object GetProperty(ContentBase content) { return null; }


        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="property">属性</param>
        public abstract void SetProperty(object property);

        /// <summary>
        /// 设置选择框
        /// </summary>
        /// <param name="canvasItem">图形对象</param>
        protected virtual void SetSelectedItem(CanvasItem canvasItem)
        {
        }

        /// <summary>
        /// 运行编辑图形变化完成事件
        /// </summary>
        /// <param name="sender">触发的图形</param>
        /// <param name="e">参数</param>
        protected void RunChangedCompleted(object sender, EventArgs e)
        {
            // Subclasses must pass the changed CanvasItem as sender, since ContentView looks up
            // the owner by it.
            ChangedCompleted?.Invoke(sender, e);
        }

        /// <summary>
        /// 设置编辑选择整体
        /// </summary>
        /// <param name="item">编辑图形</param>
        public void SetSelectionItem(object item)
        {
            // Null and non-CanvasItem arguments are ignored and raise no event.
            if (item is CanvasItem)
            {
                SetSelectedItem((CanvasItem)item);
                SelectionItemChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// 运行文本选择改变事件
        /// </summary>
        /// <param name="sender">触发的图形</param>
        /// <param name="e">参数</param>
        protected void RunTextSelectionChanged(object sender, EventArgs e)
        {
            TextSelectionChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// 运行字体视图布局改变事件
        /// </summary>
        /// <param name="sender">触发的图形</param>
        /// <param name="e">参数</param>
        protected void RunFontItemLayoutChanged(object sender, EventArgs e)
        {
            FontItemLayoutChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                // Disposes and drops the items and the clip; afterwards CanvasItems and
                // CurrentTimeLineItem return null, so a disposed editor must not stay in
                // ContentView's list.
                canvasItemList?.ForEach(k =>
                {
                    k.Dispose();
                });
                canvasItemList?.Clear();
                this.canvasItemList = null;
                this.currentTimeLineItem = null;
            }
        }

        #endregion

    }
}
