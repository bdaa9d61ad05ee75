using Newtonsoft.Json;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace SelneTro.ElementsManager
{
    /// <summary>
    /// One online material type of the online index: its config file and where to fetch it.
    /// </summary>
    public class OnlineMaterialType
    {
        public string Name { get; set; }

        /// <summary>Config file name, e.g. "effect.json".</summary>
        public string Config { get; set; }

        public string Url { get; set; }

        /// <summary>Changes whenever the config changes.</summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// Reads the online index (the onlineCatesConfig address): {"Types":[OnlineMaterialType...]}.
    /// </summary>
    public class OnlineMaterialTypeService
    {
        private readonly ILog _logger;

        public OnlineMaterialTypeService(ILog logger)
        {
            _logger = logger;
        }

        /// <summary>The online material types for this client version; empty when the index can't be read.</summary>
        public async Task<List<OnlineMaterialType>> LoadOnlineMaterialType(string url, string clientVersion)
        {
            try
            {
                using (var client = new WebClient())
                {
                    var json = await client.DownloadStringTaskAsync(new Uri($"{url}{(url.Contains("?") ? "&" : "?")}version={Uri.EscapeDataString(clientVersion)}"));
                    return JsonConvert.DeserializeObject<OnlineIndex>(json)?.Types ?? new List<OnlineMaterialType>();
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Warn, "load online material types fail.", ex);
                return new List<OnlineMaterialType>();
            }
        }

        private class OnlineIndex
        {
            public List<OnlineMaterialType> Types { get; set; }
        }
    }
}
