/*
 * Keeps an in-memory clipboard of timeline clips and replays it at the playhead. Copy empties the
 * buffer and refuses a selection of more than one item. Otherwise it converts each selected clip
 * by its concrete type into a CopyPasteContent. A clip on the scene track also brings along the
 * clips on other tracks that start within its frame span. Paste pauses playback, clones every
 * buffered entry with the current frame as its begin time, and sends the list through the
 * "PTProject.CopyPaste" API call. The buffer is not emptied by Paste, so one copy can be pasted
 * repeatedly until ClearCopyPaste or the next Copy.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Project;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SelneTro.DependencyInjection;

namespace SelneTro.StoryTimelinePT.Service.Track.Impl
{
    class CopyPasteService : ICopyPasteService
    {
        /// <summary>
        /// Id that marks the scene track. Only clips on it gather related clips, and clips on it
        /// are never gathered as related clips.
        /// </summary>
        private const string SCENE_TRACK_ID = "Track1";

        private readonly ILog _logger = Application.Current.GetService<ILog>();
        private readonly IGAService _gaService = Application.Current.GetService<IGAService>();
        /// <summary>
        /// Shared buffer written by Copy and read by Paste and ExistsCopy. Paste never sends these
        /// entries themselves, only clones of them.
        /// </summary>
        private List<CopyPasteContent> _pasteContent = new List<CopyPasteContent>();

        void ICopyPasteService.ClearCopyPaste()
        {
            _pasteContent.Clear();
        }

        bool ICopyPasteService.Paste()
        {

            try
            {
                List<CopyPasteContent> copyPasteContents = new List<CopyPasteContent>();

                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _gaService?.RecordBehavior(new GaClipPaste());
                // The frame is read after the pause call, so the begin time is taken from the
                // paused playhead.
                int beginTime = SingletonBase<ServiceFactory>.Instance.PlayerService.GetCurrentFrameIndex();

                // 粘贴位置设置不考虑原轨道数据，只考虑当前时间点，自动适配轨道
                foreach (CopyPasteContent copyPasteContent in _pasteContent)
                {
                    // Cloning leaves the stored entries untouched, so pasting at frame 300 and
                    // later at frame 50 both start from the same copied data.
                    CopyPasteContent copyItem = copyPasteContent.Clone();
                    copyItem.PasteBeginTime = beginTime;
                    copyPasteContents.Add(copyItem);
                }

                _logger.Log(LogType.Info, "CopyPaste begin");
                RequestEntity requestEntity = new RequestEntity()
                {
                    Path = "PTProject.CopyPaste",
                    Data = copyPasteContents
                };
                // An exception from pausing, reading the frame or this call is logged and yields
                // false. With an empty buffer an empty list is still sent and true is returned.
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, "CopyPaste finished");

                return true;
            }
            catch (Exception err)
            {
                _logger.Log(LogType.Error, "CopyPaste err", err);
            }

            return false;
        }

        void ICopyPasteService.Copy(ObservableCollection<TrackBaseModel> Tracks)
        {
            // Clearing happens before the selection check, so a refused multi-selection leaves
            // nothing to paste and ExistsCopy then returns false.
            _pasteContent.Clear();

            var selected = SingletonBase<ServiceFactory>.Instance.SelectionService.GetSelected();
            // Two or more selected items copy nothing. An empty selection skips the loop and also
            // leaves the buffer empty.
            if (selected.Count > 1)
            {
                return;
            }

            _gaService?.RecordBehavior(new GaClipCopy());

            // 对于软件内部的复制粘贴，不考虑原轨道数据，只考虑起始时间和片段长度，自动适配轨道
            foreach (var item in selected)
            {
                // A selected object that is not a TrackItemBaseModel becomes null here, matches no
                // type check in GenerateCopyItem, and is skipped.
                TrackItemBaseModel trackItem = item as TrackItemBaseModel;
                CopyPasteContent copyItem = GenerateCopyItem(trackItem);
                if (copyItem != null)
                {
                    copyItem.RelationalClips = CopyRelationalClips(trackItem, Tracks);
                    _pasteContent.Add(copyItem);
                }
            }
        }

        /// <summary>
        /// Picks the converter matching the clip's concrete model type. Any other type, or null,
        /// returns null, and callers drop that item.
        /// </summary>
        private CopyPasteContent GenerateCopyItem(TrackItemBaseModel trackItem)
        {
            if (trackItem is VideoTrackItemModel)
            {
                return VideoTrackItemModel.ConvertToCopyPaste(trackItem as VideoTrackItemModel);
            }
            else if (trackItem is ImageTrackItemModel)
            {
                return ImageTrackItemModel.ConvertToCopyPaste(trackItem as ImageTrackItemModel);
            }
            else if (trackItem is AudioTrackItemModel)
            {
                return AudioTrackItemModel.ConvertToCopyPaste(trackItem as AudioTrackItemModel);
            }
            else if (trackItem is ElementTrackItemModel)
            {
                return ElementTrackItemModel.ConvertToCopyPaste(trackItem as ElementTrackItemModel);
            }
            else if (trackItem is TextTrackItemModel)
            {
                return TextTrackItemModel.ConvertToCopyPaste(trackItem as TextTrackItemModel);
            }
            else if (trackItem is EffectTrackItemModel)
            {
                return EffectTrackItemModel.ConvertToCopyPaste(trackItem as EffectTrackItemModel);
            }
            else if (trackItem is FilterTrackItemModel)
            {
                return FilterTrackItemModel.ConvertToCopyPaste(trackItem as FilterTrackItemModel);
            }
            else if (trackItem is MotionTrackItemModel)
            {
                return MotionTrackItemModel.ConvertToCopyPaste(trackItem as MotionTrackItemModel);
            }
            return null;
        }
        // 根据复合轨已有素材复制
        private List<CopyPasteContent> CopyRelationalClips(TrackItemBaseModel trackItem, ObservableCollection<TrackBaseModel> Tracks)
        {
            List<CopyPasteContent> copyPasteContents = new List<CopyPasteContent>();

            // Clips on any other track get an empty related list.
            if (trackItem.TrackId == SCENE_TRACK_ID)
            {
                IEnumerable<TrackItemBaseModel> relationTrackItem = Tracks.SelectMany(t => t.TrackItems);
                int beginTime = trackItem.TrackStartFrameIndex;
                int endTime = trackItem.TrackEndFrameIndex;
                // Bounds are inclusive on the start frame only. For a scene clip spanning frames
                // 100 to 250, a clip starting at 250 is taken, while one starting at 90 is not,
                // even though it overlaps the span.
                foreach (TrackItemBaseModel item in relationTrackItem.Where(t =>
                    t.TrackId != SCENE_TRACK_ID &&
                    t.TrackStartFrameIndex >= beginTime &&
                    t.TrackStartFrameIndex <= endTime)
                    )
                {
                    CopyPasteContent copyItem = GenerateCopyItem(item);
                    if (copyItem != null)
                    {
                        copyPasteContents.Add(copyItem);
                    }
                }
            }

            return copyPasteContents;
        }

        bool ICopyPasteService.ExistsCopy()
        {
            // True whenever the last Copy stored at least one clip and nothing has cleared it
            // since.
            return _pasteContent.Count > 0;
        }
    }
}
