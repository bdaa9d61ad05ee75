using Newtonsoft.Json;
using SelneTro.GAService.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Permission;
using System;

namespace SelneTro.GAService.Impl
{
    /// <summary>
    /// Turns behaviour models into analytics records and tags web links with the source and edition.
    /// </summary>
    public class GAServiceImpl : IGAService
    {
        private readonly ILog _logger;
        private readonly IRegister _register;
        private readonly IRecordGA _recordGA;

        public GAServiceImpl(ILog logger, IRegister register, IRecordGA recordGA)
        {
            _logger = logger;
            _register = register;
            _recordGA = recordGA;
        }

        public void RecordBehavior(object behavior)
        {
            if (behavior == null)
            {
                return;
            }
            try
            {
                // The event kind is the runtime type name, so renaming a model class renames its
                // event. The payload is the object's JSON.
                _recordGA.Record(behavior.GetType().Name, JsonConvert.SerializeObject(behavior));
            }
            catch (Exception ex)
            {
                // Any failure is logged at debug level and swallowed, so the caller carries on.
                _logger?.Log(LogType.Debug, "record behavior fail.", ex);
            }
        }

        public string ConvertToUrl(string url, string source)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            // The out value of IsRegister is discarded. A missing register counts as "free".
            var edition = _register != null && _register.IsRegister(out _) ? "registered" : "free";
            var medium = string.IsNullOrEmpty(source) ? "software" : source;
            // A query string that is already there is extended. For example, "page?x=1" with
            // source "menu" becomes
            // "page?x=1&utm_source=client&utm_medium=menu&utm_campaign=free".
            var separator = url.Contains("?") ? "&" : "?";
            return $"{url}{separator}utm_source=client&utm_medium={Uri.EscapeDataString(medium)}&utm_campaign={edition}";
        }
    }
}
