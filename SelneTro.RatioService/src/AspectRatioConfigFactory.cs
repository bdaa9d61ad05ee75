using SelneTro.LogFactory.ITF;

namespace SelneTro.RatioService
{
    /// <summary>
    /// Creates the <see cref="IAspectRatioConfig"/>.
    /// </summary>
    public static class AspectRatioConfigFactory
    {
        public static IAspectRatioConfig CreateInstance(ILog logger)
        {
            return new AspectRatioConfig(logger);
        }
    }
}
