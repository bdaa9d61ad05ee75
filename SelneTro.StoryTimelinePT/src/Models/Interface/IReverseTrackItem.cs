/*
 * Exposes a reversed-playback flag that can be read and set.
 */
namespace SelneTro.StoryTimelinePT.Models.Interface
{
    /// <summary>
    /// 可倒放接口
    /// </summary>
    public interface IReverseTrackItem
    {
        bool IsReversed { get; set; }
    }
}
