using SelneTro.LogFactory.ITF;

namespace SelneTro.Common.WebService
{
    /// <summary>
    /// <see cref="IWebService"/> over HTTP.
    /// </summary>
    public class HttpWebService : IWebService
    {
        public HttpWebService(ILog logger)
        {
        }
    }
}
