namespace SelneTro.PropertyEditModule
{
    /// <summary>
    /// Edit operations on the preview canvas, registered by the start as a service.
    /// </summary>
    public interface IPreviewEditOperate
    {
    }
}
