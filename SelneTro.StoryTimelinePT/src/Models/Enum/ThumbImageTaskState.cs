/*
 * States of AudioThumbImageTask; Initialized is the default zero value.
 */
namespace SelneTro.StoryTimelinePT.Models.Enum
{
    /// <summary>
    /// 缓存task状态
    /// </summary>
    public enum ThumbImageTaskState
    {
        Initialized,
        Running,
        Completed,
        Cancelled
    }
}
