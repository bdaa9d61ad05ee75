using SelneTro.LogFactory.ITF;

namespace SelneTro.ProjectXmlService
{
    /// <summary>
    /// Creates the <see cref="IMltXmlConverter"/> that handles the project frame rate.
    /// </summary>
    public static class FrameRateConverterFactory
    {
        public static IMltXmlConverter CreateConverter(ILog logger)
        {
            return new FrameRateConverter();
        }
    }
}
