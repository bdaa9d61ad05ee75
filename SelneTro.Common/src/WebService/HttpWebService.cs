using SelneTro.LogFactory.ITF;

namespace SelneTro.Common.WebService
{
    /// <summary>
    /// <see cref="IWebService"/> over HTTP.
    /// </summary>
    public class HttpWebService : IWebService
    {
        private readonly ILog _logger;

        public HttpWebService(ILog logger)
        {
            _logger = logger;
        }
    }
}
