/*
 * Carries a batch split request from the timeline and converts it into the BatchSplitClipEntity
 * used by the operation flow; a crop-edit DTO in the same file is converted the same way.
 * BatchSplitDto holds one split frame shared by all listed items. Each item becomes one
 * SplitClipEntity, with its track item type mapped through ParseToTimeLineItemType.
 */
using System.Collections.Generic;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.Track
{
    public class BatchSplitDto
    {
        public BatchSplitDto()
        {
            // Starting with an empty list lets callers add items without a null check.
            BatchSplitItems = new List<BatchSplitItemDto>();
        }

        public int SplitFrameIndex { get; set; }

        public IList<BatchSplitItemDto> BatchSplitItems { get; set; }

        /// <summary>
        /// SplitFrameIndex is copied into SplitTime unchanged. A null or empty item list gives an
        /// entity with an empty Clips list, never a null one. Items are added in list order, one
        /// clip per item, duplicates included.
        /// </summary>
        public static BatchSplitClipEntity ConvertToBatchSplitClipEntity(BatchSplitDto batchSplitDto)
        {
            var batchSplitClipEntity = new BatchSplitClipEntity
            {
                SplitTime = batchSplitDto.SplitFrameIndex,
                Clips = new List<SplitClipEntity>()
            };
            if (batchSplitDto.BatchSplitItems != null && batchSplitDto.BatchSplitItems.Count > 0)
            {
                foreach (var item in batchSplitDto.BatchSplitItems)
                {
                    var splitItem = new SplitClipEntity
                    {
                        ID = item.Id,
                        TrackId = item.TrackId,
                        ElementType = item.TrackItemType.ParseToTimeLineItemType()
                    };
                    batchSplitClipEntity.Clips.Add(splitItem);
                }
            }
            return batchSplitClipEntity;
        }
    }

    public class BatchSplitItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        public TrackItemType TrackItemType { get; set; }
    }

    public class VideoOrImageCropEditDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        public string RatioMode { get; set; }

        public string Left { get; set; }

        public string Top { get; set; }

        public string Right { get; set; }

        public string Bottom { get; set; }

        /// <summary>
        /// Copies the crop edges as strings with no parsing or range check, so their format is
        /// whatever the caller supplied.
        /// </summary>
        public CropEditEntity ConvertToCropEditEntity()
        {
            return new CropEditEntity()
            {
                ID = Id,
                TrackId = TrackId,
                RatioMode = RatioMode,
                Left = Left,
                Top = Top,
                Right = Right,
                Bottom = Bottom
            };
        }
    }
}
