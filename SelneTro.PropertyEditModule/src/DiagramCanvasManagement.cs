namespace SelneTro.PropertyEditModule
{
    /// <summary>
    /// The preview canvas's edit operations that the start registers as <see cref="IPreviewEditOperate"/>.
    /// </summary>
    public class DiagramCanvasManagement : IPreviewEditOperate
    {
    }
}
