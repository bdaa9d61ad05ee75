/*
 * Builds a flat clip record from an AddClipContent. From copies the IDs and Duration, takes
 * SourceFileAddress and FpsLength from the clip's RawModel, keeps that RawModel too, and turns the
 * string In and Out marks into integers.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.TemplateModulePT.Models
{
    /// <summary>
    /// 媒体片段
    /// </summary>
    public class ClipContentModel
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        public string SourceFileAddress { get; set; }

        public int FpsLength;

        // 偏移帧
        public int In { get; set; }

        public int Out { get; set; }

        public int Duration { get; set; }

        /// <summary>
        /// 原始Model
        /// </summary>
        public MaterialModel RawModel { get; set; }

        /// <summary>
        /// RawModel must be set. int.Parse throws if In or Out is not a whole number; for example
        /// "12" gives 12.
        /// </summary>
        public static ClipContentModel From(AddClipContent clipContent)
        {
            return new ClipContentModel()
            {
                Id = clipContent.ID,
                TrackId = clipContent.TrackID,
                SourceFileAddress = clipContent.RawModel.SourceFileAddress,
                FpsLength = clipContent.RawModel.FpsLength,
                In = int.Parse(clipContent.In),
                Out = int.Parse(clipContent.Out),
                Duration = clipContent.Duration,
                RawModel = clipContent.RawModel,
            };
        }
    }
}
