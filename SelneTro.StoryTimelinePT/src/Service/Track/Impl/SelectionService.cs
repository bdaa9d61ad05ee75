/*
 * Keeps the timeline's current selection as an ordered list of selectable items and keeps each
 * item's IsSelected flag matching that list. Single, list, range, select-all and clear operations
 * all edit this one list. They then report the change through a shared set of notifiers.
 * UpdateSelect sends track-item DTOs to the common track-item service and refreshes preview
 * editing. NotifyMaterialModule broadcasts the selected track items over the messenger, and
 * SetTimeLineFocus announces the change and hands keyboard input to the timeline. The operations
 * differ in which notifiers they call, and range selection places material tracks first and audio
 * tracks after them in one index space.
 */
using SelneTro.Models.Interfaces.ProfessionalTrack;
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Common.Base;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Common;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Common;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using SelneTro.Models.Model.ProfessionalTrack.Enum;

namespace SelneTro.StoryTimelinePT.Service.Track.Impl
{
    /// <summary>
    /// 框选服务
    /// </summary>
    internal class SelectionService : ISelectionService
    {
        /// <summary>
        /// 选中list
        /// </summary>
        private readonly List<ISelectable> _selectedList = new List<ISelectable>();

        /// <summary>
        /// 批量选中
        /// </summary>
        private bool _isDragSelection;

        /// <summary>
        /// 获取被选中的list
        /// </summary>
        /// <returns></returns>
        IList<ISelectable> ISelectionService.GetSelected()
        {
            // Returns the live internal list rather than a copy, so callers see later changes and
            // any change they make alters the selection itself.
            return _selectedList;
        }

        /// <summary>
        /// 单个选中的item，并触发属性消息
        /// </summary>
        /// <param name="itemSelectable"></param>
        void ISelectionService.SingleSelectedAndNotify(ISelectable itemSelectable)
        {
            ISelectable firstItem = null;
            // firstItem is set only when exactly one item is selected. With zero or several
            // selected it stays null, so any non-null argument counts as a change and turns
            // preview editing off.
            if (_selectedList.Count == 1)
            {
                firstItem = _selectedList[0];
            }

            if (itemSelectable != firstItem)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewEditService.SwitchPreviewEdit(false);
            }
            // Flags are cleared in a loop first and the list is pruned afterwards with RemoveAll,
            // because removing entries inside the foreach would break the enumeration. RemoveAll
            // then drops every entry whose flag is now false.
            foreach (var selectedItem in _selectedList)
            {
                selectedItem.IsSelected = false;
            }
            _selectedList.RemoveAll(s => !s.IsSelected);

            // A null argument empties the selection and returns without sending any notification.
            if (itemSelectable == null) return;
            itemSelectable.IsSelected = true;
            _selectedList.Add(itemSelectable);

            // Only track items trigger UpdateSelect. Any other selectable is added without
            // notification.
            if (itemSelectable is TrackItemBaseModel)
            {
                UpdateSelect();
            }
        }

        /// <summary>
        /// 单个选中的item，并更新属性
        /// </summary>
        /// <param name="itemSelectable"></param>
        void ISelectionService.SingleSelectedAndPropertyNotify(ISelectable itemSelectable)
        {
            ISelectable firstItem = null;
            if (_selectedList.Count == 1)
            {
                firstItem = _selectedList[0];
            }
            if (firstItem != itemSelectable)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewEditService.SwitchPreviewEdit(false);
            }
            _selectedList.ForEach(item =>
            {
                item.IsSelected = false;
            });
            _selectedList.RemoveAll(s => !s.IsSelected);
            if (itemSelectable == null) return;
            itemSelectable.IsSelected = true;
            _selectedList.Add(itemSelectable);
            // Unlike SingleSelectedAndNotify, every non-null item leads to property,
            // material-module and focus notifications whatever its type, and UpdatePreviewEdit is
            // not run.
            NotifyProperty();
            NotifyMaterialModule();
            // 重置轨道操作焦点
            SetTimeLineFocus();
        }

        /// <summary>
        /// 选中并触发属性通知
        /// </summary>
        /// <param name="itemSelectable"></param>
        void ISelectionService.SelectedAndNotify(ISelectable itemSelectable)
        {
            // The flag is set before the duplicate check, so an item already in the list is
            // flagged again but triggers no UpdateSelect. A null argument throws here.
            itemSelectable.IsSelected = true;
            if (_selectedList.Contains(itemSelectable)) return;
            _selectedList.Add(itemSelectable);
            UpdateSelect();
        }

        /// <summary>
        /// 选中并触发属性通知
        /// </summary>
        /// <param name="itemSelectableList"> 选中的list </param>
        void ISelectionService.SelectedAndNotify(IList<ISelectable> itemSelectableList)
        {
            // Items already in the list are skipped. UpdateSelect runs once after the loop, even
            // when the argument list is empty.
            foreach (var itemSelectable in itemSelectableList)
            {
                itemSelectable.IsSelected = true;
                if (!_selectedList.Contains(itemSelectable))
                {
                    _selectedList.Add(itemSelectable);
                }
            }
            UpdateSelect();
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        /// <param name="itemSelectable"> 选中的item </param>
        void ISelectionService.UnSelected(ISelectable itemSelectable)
        {
            itemSelectable.IsSelected = false;
            // Remove returns false for an item that is not in the list, and UpdateSelect still
            // runs either way.
            _selectedList.Remove(itemSelectable);
            UpdateSelect();
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        /// <param name="itemSelectableList"> 取消选中的list </param>
        void ISelectionService.SingleUnSelected(IList<ISelectable> itemSelectableList)
        {
            // Flags and list change without any notification. A caller can send one afterwards
            // through NotifySelected.
            foreach (var itemSelectable in itemSelectableList)
            {
                itemSelectable.IsSelected = false;
                _selectedList.Remove(itemSelectable);
            }
        }

        /// <summary>
        /// 取消所有被选中值
        /// </summary>
        void ISelectionService.ClearSelectedAndNotify()
        {
            foreach (var selectedItem in _selectedList)
            {
                selectedItem.IsSelected = false;
            }
            _selectedList.RemoveAll(s => !s.IsSelected);

            // 切换预览画面
            SingletonBase<ServiceFactory>.Instance.PreviewEditService.SwitchPreviewEdit(false);
            // UpdateSelect ends in SetTimeLineFocus, which already sends the main-track change
            // message, so that message is sent again by the next call.
            UpdateSelect();
            NotifyMainTrackItemSelectChange();
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="itemSelectableList"> 全选list </param>
        void ISelectionService.SelectAll(IList<ISelectable> itemSelectableList)
        {
            // This drops only the entries still flagged as selected, and their flags stay true.
            // Each incoming item is then appended without a Contains check.
            _selectedList.RemoveAll(s => s.IsSelected);
            foreach (var itemSelectable in itemSelectableList)
            {
                itemSelectable.IsSelected = true;
                _selectedList.Add(itemSelectable);
            }
            UpdateSelect();
        }

        /// <summary>
        /// 选中轨道从A到B
        /// </summary>
        /// <param name="beginTrackItem">开始轨道item</param>
        /// <param name="endTrackItem">结束轨道item</param>
        void ISelectionService.Selected(TrackItemBaseModel beginTrackItem, TrackItemBaseModel endTrackItem)
        {
            //保持筛选完清空所有的isSelected状态
            foreach (var selectedItem in _selectedList)
            {
                selectedItem.IsSelected = false;
            }
            _selectedList.RemoveAll(s => !s.IsSelected);

            // GetTrackIndex returns 0 when an item's track is not found, so such an item is
            // treated as lying on track 0.
            int beginTrackIndex = GetTrackIndex(beginTrackItem);
            int endTrackIndex = GetTrackIndex(endTrackItem);
            int minTrackIndex, maxTrackIndex;
            TrackItemBaseModel minIndexTrackItem;//下表小的那个
            TrackItemBaseModel maxIndexTrackItem;//下表大的那个
            // Orders the two ends by track index and keeps each item paired with its index. Equal
            // indexes take the else branch.
            if (beginTrackIndex > endTrackIndex)
            {
                minTrackIndex = endTrackIndex;
                maxTrackIndex = beginTrackIndex;

                minIndexTrackItem = endTrackItem;
                maxIndexTrackItem = beginTrackItem;
            }
            else
            {
                minTrackIndex = beginTrackIndex;
                maxTrackIndex = endTrackIndex;

                minIndexTrackItem = beginTrackItem;
                maxIndexTrackItem = endTrackItem;
            }
            var selectList = new List<ISelectable>();
            //如果在同一个轨道
            if (minTrackIndex == maxTrackIndex)
            {
                var currentIndexTrackItemList =
                    GetTrackItemList(minTrackIndex);
                // Within one track the ends are ordered by start frame. Example: with begin at
                // frames 50-60 and end at 10-20, they swap so the range runs from start 10 to end
                // 60. An item at 30-40 is included, but one at 55-70 is not, because its end
                // passes 60.
                if (minIndexTrackItem.TrackStartFrameIndex > maxIndexTrackItem.TrackStartFrameIndex)
                {
                    var temp = minIndexTrackItem;
                    minIndexTrackItem = maxIndexTrackItem;
                    maxIndexTrackItem = temp;
                }
                selectList.AddRange(currentIndexTrackItemList.Where(s => s.TrackStartFrameIndex >= minIndexTrackItem.TrackStartFrameIndex && s.TrackEndFrameIndex <= maxIndexTrackItem.TrackEndFrameIndex));
            }
            else
            {
                //x小的轨道从x起点开始
                var minIndexTrackItemList =
                 GetTrackItemList(minTrackIndex);
                // On the lower-index track, items starting at or after the lower end's start frame
                // are taken, wherever they end.
                selectList.AddRange(minIndexTrackItemList.Where(s => s.TrackStartFrameIndex >= minIndexTrackItem.TrackStartFrameIndex));
                //轨道x之间的所有对象
                for (int i = minTrackIndex + 1; i < maxTrackIndex; i++)
                {
                    // Each track strictly between the two ends contributes all its items. A locked
                    // track contributes none, because GetTrackItemList returns an empty list for
                    // it.
                    var currentIndexTrackItemList = GetTrackItemList(i);
                    selectList.AddRange(currentIndexTrackItemList);
                }
                //x大的以x终点结束
                var maxIndexTrackItemList = GetTrackItemList(maxTrackIndex);
                // On the higher-index track, items ending at or before the upper end's end frame
                // are taken, wherever they start.
                selectList.AddRange(maxIndexTrackItemList.Where(s => s.TrackEndFrameIndex <= maxIndexTrackItem.TrackEndFrameIndex));
            }
            // 执行选中
            (this as ISelectionService).Selected(selectList);
            // The begin item is moved to, or added at, the end of the list, so it is always the
            // last entry. This holds even when its track is locked and the range skipped it.
            if (_selectedList.Contains(beginTrackItem))
            {
                _selectedList.Remove(beginTrackItem);
            }
            _selectedList.Add(beginTrackItem);
            UpdateSelect();
        }

        /// <summary>
        /// 获取轨道item所在轨道的索引
        /// </summary>
        /// <returns></returns>
        private int GetTrackIndex(TrackItemBaseModel beginTrackItem)
        {
            // Audio items are looked up in the audio track service and all other types in the
            // material track service. A missing track leaves the index at 0.
            var trackIndex = 0;

            if (beginTrackItem.TrackItemType == TrackItemType.Audio)
            {
                var track = SingletonBase<ServiceFactory>.Instance.AudioTrackService
                    .GetTrackById(beginTrackItem.TrackId);
                if (track != null)
                {
                    trackIndex = track.Index;
                }
            }
            else
            {
                var track = SingletonBase<ServiceFactory>.Instance.MaterialTrackService
                    .GetTrackById(beginTrackItem.TrackId);
                if (track != null)
                {
                    trackIndex = track.Index;
                }

            }

            return trackIndex;
        }

        /// <summary>
        /// 根据索引获取轨道Item的集合
        /// </summary>
        /// <returns></returns>
        private IList<TrackItemBaseModel> GetTrackItemList(int trackIndex)
        {
            var trackItemList = new List<TrackItemBaseModel>();
            // Material tracks occupy indexes 0 to GetMaxCount() - 1, and any higher index is
            // looked up among audio tracks. Example: with a count of 5, index 4 is a material
            // track and index 5 an audio track.
            var maxTrackIndex = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetMaxCount() - 1;
            if (trackIndex > maxTrackIndex)
            {
                var audioTrack = SingletonBase<ServiceFactory>.Instance.AudioTrackService
               .GetAllTracks().FirstOrDefault(s => s.Index == trackIndex);
                if (audioTrack != null)
                {
                    // A locked track yields an empty list, so its items are never range-selected.
                    // Otherwise the track's own TrackItems collection is returned, not a copy.
                    if (audioTrack.IsLocked) return trackItemList;
                    return audioTrack.TrackItems;
                };
            }
            else
            {
                var materialTrack = SingletonBase<ServiceFactory>.Instance.MaterialTrackService
             .GetAllTracks().FirstOrDefault(s => s.Index == trackIndex);
                if (materialTrack != null)
                {
                    if (materialTrack.IsLocked) return trackItemList;
                    return materialTrack.TrackItems;
                };
            }


            // An index with no matching track also yields an empty list.
            return trackItemList;
        }

        /// <summary>
        /// 单个选中的item
        /// </summary>
        /// <param name="itemSelectable"></param>
        void ISelectionService.SingleSelected(ISelectable itemSelectable)
        {
            foreach (var selectedItem in _selectedList)
            {
                selectedItem.IsSelected = false;
            }
            _selectedList.RemoveAll(s => !s.IsSelected);

            // No null check, no preview-edit switch and no UpdateSelect happen here. Only the
            // material module and timeline focus are notified.
            itemSelectable.IsSelected = true;
            _selectedList.Add(itemSelectable);
            NotifyMaterialModule();
            // 重置轨道操作焦点
            SetTimeLineFocus();
        }
        /// <summary>
        /// 选中
        /// </summary>
        /// <param name="itemSelectableList"> 选中的list </param>
        void ISelectionService.Selected(IList<ISelectable> itemSelectableList)
        {
            foreach (var itemSelectable in itemSelectableList)
            {
                itemSelectable.IsSelected = true;
                if (!_selectedList.Contains(itemSelectable))
                {
                    _selectedList.Add(itemSelectable);
                }
            }
            // The common track-item service and preview editing are not updated by this overload.
            NotifyMaterialModule();
            // 重置轨道操作焦点
            SetTimeLineFocus();
        }

        /// <summary>
        /// 取消所以选中
        /// </summary>
        void ISelectionService.ClearSelected()
        {

            // Clears both flags and list without notifying anyone.
            foreach (var selectedItem in _selectedList)
            {
                selectedItem.IsSelected = false;
            }
            _selectedList.RemoveAll(s => !s.IsSelected);
        }

        /// <summary>
        /// 开始批量框选
        /// </summary>
        public void BeginDragSelection()
        {
            // The guard makes a repeated begin or end call a no-op.
            if (_isDragSelection) return;

            _isDragSelection = true;
        }

        /// <summary>
        /// 结束批量框选
        /// </summary>
        public void EndDragSelection()
        {
            if (!_isDragSelection) return;

            _isDragSelection = false;
        }

        /// <summary>
        /// 选中需要通知缩略图选中框位置变化
        /// </summary>
        void ISelectionService.NotifySelected()
        {
            // Lets callers that changed the selection through the quieter operations send the full
            // set of notifications.
            UpdateSelect();
        }

        /// <summary>
        /// 更新选中TrackItem状态
        /// </summary>
        private void UpdateSelect()
        {
            // DTOs are built only for TrackItemBaseModel entries, in list order. Other selectables
            // are left out of the service notification.
            var result = new List<TrackItemSelectedNotifyDto>();
            foreach (var selectable in _selectedList)
            {
                if (selectable is TrackItemBaseModel trackItemBaseModel)
                {
                    var selectedItem = new TrackItemSelectedNotifyDto()
                    {
                        Id = trackItemBaseModel.Id,
                        TrackItemType = trackItemBaseModel.TrackItemType,
                    };
                    result.Add(selectedItem);
                }
            }
            // 更新预览画面的编辑状态
            UpdatePreviewEdit();
            SingletonBase<ServiceFactory>.Instance.CommonTrackItemService
                .NotifySelected(result);

            NotifyMaterialModule();
            // 重置轨道操作焦点
            SetTimeLineFocus();
        }

        /// <summary>
        /// 主轨道TrackItem选择状态切换，触发缩略图选中框位置变化
        /// </summary>
        private void NotifyMainTrackItemSelectChange()
        {
            // The payload is an empty string. Receivers registered on this token react to the
            // message itself.
            Messenger.Default.Send<string>("", TimeLineTokenType.NotifyMainTrackItemSelectChange);
        }

        private void UpdatePreviewEdit()
        {
            // Only selected items that are TrackItemBaseModel are considered; any other ISelectable
            // in the list is skipped here.
            var selectedItems = _selectedList.OfType<TrackItemBaseModel>().ToList();
            var curIndex = SingletonBase<ServiceFactory>.Instance.PlayerService.GetCurrentFrameIndex();
            // With zero or several track items selected, nothing is done here, so preview editing
            // is neither updated nor switched off.
            if (selectedItems.Count() == 1)
            {
                var firstItem = selectedItems.First();
                SingletonBase<ServiceFactory>.Instance.PreviewEditService.UpdatePreviewEdit(curIndex, firstItem.Id, false);
            }
        }

        private void NotifyMaterialModule()
        {
            IList<ITrackItem> selectTrackItems = new List<ITrackItem>();
            _selectedList.ForEach(s =>
            {
                if (s is ITrackItem trackItem)
                {
                    selectTrackItems.Add(trackItem);
                }
            });
            // The list is sent even when empty, so receivers also learn when the selection was
            // cleared.
            Messenger.Default.Send(selectTrackItems, TimeLineTokenType.TrackItemSelectList);
        }

        /// <summary>
        /// 通知属性列表
        /// </summary>
        public void NotifyProperty(bool doubClick = false)
        {
            // Builds the same DTOs as UpdateSelect plus the DoubClick flag, but does no preview,
            // material-module or focus update.
            var result = new List<TrackItemSelectedNotifyDto>();
            foreach (var selectable in _selectedList)
            {
                if (selectable is TrackItemBaseModel trackItemBaseModel)
                {
                    var selectedItem = new TrackItemSelectedNotifyDto()
                    {
                        Id = trackItemBaseModel.Id,
                        TrackItemType = trackItemBaseModel.TrackItemType,
                        DoubClick = doubClick
                    };
                    result.Add(selectedItem);
                }
            }

            SingletonBase<ServiceFactory>.Instance.CommonTrackItemService
                .NotifySelected(result);
        }

        ///  重置轨道操作焦点
        private void SetTimeLineFocus()
        {

            // The change message is sent every time. Keyboard input is requested only when
            // something is selected, so an empty selection leaves focus where it was.
            NotifyMainTrackItemSelectChange();
            // 判断是否存在选中项
            if (!_selectedList.Any())
            {
                return;
            }
            // 存在选中项时让轨道接受键盘事件
            Messenger.Default.Send<object>(null, TimeLineTokenType.GetKeyBoardEvent);
        }

    }
}
