/*
 * Defines the audio track kind: it reports TrackType.Audio, accepts only Audio track items and
 * passes its id unchanged to TrackBaseModel.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;

namespace SelneTro.StoryTimelinePT.Models.Track
{
    /// <summary>
    /// 音频轨道
    /// </summary>
    public class AudioTrackModel : TrackBaseModel
    {
        public AudioTrackModel(string id) : base(id)
        {
        }

        public override TrackType TrackType => TrackType.Audio;

        public override TrackItemType[] AllowTrackItemTypes { get; } = new[]
        {
            TrackItemType.Audio
        };
    }
}
