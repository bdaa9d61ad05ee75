/*
 * Defines the material track kind: it reports TrackType.Material and passes its id unchanged to
 * TrackBaseModel, exposing its allowed item types through a get-only override.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;

namespace SelneTro.StoryTimelinePT.Models.Track
{
    /// <summary>
    /// 素材轨道（非素材面板中的轨道，是视频、音频、图片、文字、贴纸、特效、滤镜类型的轨道）分为两类：
    /// Ⅰ主轨道 和 Ⅱ普通轨道
    /// 普通轨道分为两类：
    /// Ⅱ.Ⅰ可视轨道(包括特效轨道)[Z轴]
    /// Ⅱ.Ⅱ音频轨道[X-Y轴]
    /// </summary>
    public class MaterialTrackModel : TrackBaseModel
    {
        public MaterialTrackModel(string id) : base(id)
        {
        }

        public override TrackType TrackType => TrackType.Material;

        public override TrackItemType[] AllowTrackItemTypes { get; }
    }
}
