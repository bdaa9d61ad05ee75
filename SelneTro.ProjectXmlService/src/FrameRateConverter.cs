using SelneTro.LogFactory.ITF;

namespace SelneTro.ProjectXmlService
{
    /// <summary>
    /// Frame-rate <see cref="IMltXmlConverter"/>.
    /// </summary>
    internal class FrameRateConverter : IMltXmlConverter
    {
        private readonly ILog _logger;

        public FrameRateConverter(ILog logger)
        {
            _logger = logger;
        }
    }
}
