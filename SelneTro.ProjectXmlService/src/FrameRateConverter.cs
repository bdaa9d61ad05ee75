namespace SelneTro.ProjectXmlService
{
    /// <summary>
    /// Frame-rate <see cref="IMltXmlConverter"/>.
    /// </summary>
    internal class FrameRateConverter : IMltXmlConverter
    {
    }
}
