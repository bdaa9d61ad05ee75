using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Materials added in one batch to the simple-mode timeline, by kind.
    /// </summary>
    public class BatchMaterialAddEntity
    {
        public BatchMediaAddEntity Media { get; set; }
        public BatchAudioAddEntity Audio { get; set; }
        public BatchTimedAddEntity Text { get; set; }
        public BatchTimedAddEntity Animation { get; set; }
        public BatchIndexedAddEntity Effect { get; set; }
        public BatchIndexedAddEntity Motion { get; set; }
        public BatchIndexedAddEntity Trans { get; set; }
    }

    /// <summary>
    /// Media added at a clip index; TitleIndex places a title among them.
    /// </summary>
    public class BatchMediaAddEntity
    {
        public List<MaterialModel> Materials { get; set; } = new List<MaterialModel>();
        public int Index { get; set; }
        public int TitleIndex { get; set; }
    }

    /// <summary>
    /// Audio laid end to end from StartTime.
    /// </summary>
    public class BatchAudioAddEntity
    {
        public List<MaterialModel> Materials { get; set; } = new List<MaterialModel>();
        public int Index { get; set; }
        public int StartTime { get; set; }
    }

    /// <summary>
    /// One material placed at a time on a track level (text, animation).
    /// </summary>
    public class BatchTimedAddEntity
    {
        public MaterialModel Material { get; set; }
        public int StartTime { get; set; }
        public int Duration { get; set; }
        public int TrackLevel { get; set; }
    }

    /// <summary>
    /// One material applied to the clip at Index (effect, motion, transition).
    /// </summary>
    public class BatchIndexedAddEntity
    {
        public MaterialModel Material { get; set; }
        public int Index { get; set; }
    }
}
