// Stand-in for the outside ad service (not rebuilt): it loads no ad, so the project window shows none.
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.AdvertService
{
    /// <summary>
    /// Ad messages for the project window; the stand-in never has one.
    /// </summary>
    public class AdvertMessageService : IAdMessageService
    {
        private readonly ILog _logger;

        public AdvertMessageService(ILog logger)
        {
            _logger = logger;
        }

        /// <summary>Null until LoadMessage has run.</summary>
        public AdMessageModel AdMessage { get; private set; }

        public void LoadMessage()
        {
            AdMessage = new AdMessageModel { IsThereAMessage = false };
            _logger?.Log(LogType.Debug, "ad stand-in: no ad message.");
        }

        public string GetAdMessage()
        {
            return string.Empty;
        }
    }
}
