/*
 * The four edges and four corners of a resize, stored as ushort.
 */
namespace SelneTro.StoryTimelinePT.Models.Enum
{
    /// <summary>
    /// 调整大小方向
    /// </summary>
    public enum ResizeDirection : ushort
    {
        Left,
        Top,
        Right,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
