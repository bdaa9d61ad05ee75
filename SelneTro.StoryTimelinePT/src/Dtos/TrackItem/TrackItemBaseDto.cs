/*
 * Adapts a TrackItemBaseModel to the ITimeLineItem interface by copying its frame indexes into the
 * interface's time fields. ConvertToTrackItemBaseDto is the only place that sets ContentData and
 * TimeLineItemType, since both have private setters.
 */
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem
{
    public class TrackItemBaseDto : ITimeLineItem
    {
        public string Title { get; set; }

        public double StartTime { get; set; }

        public double Duration { get; set; }

        public double Maximum { get; set; }

        public double StartTick { get; set; }

        public double EndTick { get; set; }

        public object ContentData { get; private set; }

        public TimeLineItemType TimeLineItemType { get; private set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Explicit ISelectable member with an empty body, so selection changes on this DTO update
        /// nothing else.
        /// </summary>
        void ISelectable.UpdateSelectedReleation()
        {
        }

        /// <summary>
        /// Values stay in frames: StartTime is the track start frame, StartTick and EndTick are the
        /// source range, and Maximum is the source total frame count. Duration counts both end
        /// frames, so a track range of 10 to 19 gives 19 - 10 + 1 = 10.
        /// </summary>
        public static ITimeLineItem ConvertToTrackItemBaseDto(TrackItemBaseModel trackItemBaseModel)
        {
            var trackItemBaseDto = new TrackItemBaseDto
            {
                Title = trackItemBaseModel.Name,
                StartTime = trackItemBaseModel.TrackStartFrameIndex,
                Duration = trackItemBaseModel.TrackEndFrameIndex - trackItemBaseModel.TrackStartFrameIndex + 1,
                Maximum = trackItemBaseModel.SourceTotalFrames,
                IsSelected = trackItemBaseModel.IsSelected,
                StartTick = trackItemBaseModel.SourceStartFrameIndex,
                EndTick = trackItemBaseModel.SourceEndFrameIndex,
                ContentData = trackItemBaseModel.ClipContent,
                TimeLineItemType = trackItemBaseModel.TrackItemType.ParseToTimeLineItemType()
            };
            return trackItemBaseDto;
        }
    }
}
