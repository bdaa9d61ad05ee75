using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.Bridge
{
    /// <summary>
    /// The one door from the UI parts to the back end: routes a request by its path to the
    /// handler registered for it.
    /// </summary>
    public class Entry
    {
        #region Fields
        private static readonly Lazy<Entry> _instance = new Lazy<Entry>(() => new Entry());
        private readonly Dictionary<string, Func<object, object>> _routes = new Dictionary<string, Func<object, object>>();
        #endregion

        #region Properties
        /// <summary>
        /// The entry the whole program shares.
        /// </summary>
        public static Entry Instance => _instance.Value;
        #endregion

        #region Constructor
        private Entry()
        {
            new ApiRouter().Register(_routes);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs the handler of <paramref name="request"/>'s path; an unknown path or a failing
        /// handler answers <see cref="ResponseCode.Fail"/> with the reason in Msg.
        /// </summary>
        public ResponseEntity CallApi(RequestEntity request)
        {
            if (request?.Path == null || !_routes.TryGetValue(request.Path, out var handler))
            {
                return new ResponseEntity { Code = (int)ResponseCode.Fail, Msg = "Unknown path: " + request?.Path };
            }
            try
            {
                var result = handler(request.Data);
                return result as ResponseEntity ?? new ResponseEntity { Code = (int)ResponseCode.Sucess, Data = result };
            }
            catch (Exception ex)
            {
                return new ResponseEntity { Code = (int)ResponseCode.Fail, Msg = ex.Message };
            }
        }

        /// <summary>
        /// <see cref="CallApi"/> on a worker thread.
        /// </summary>
        public Task<ResponseEntity> CallApiAsync(RequestEntity request)
        {
            return Task.Run(() => CallApi(request));
        }

        /// <summary>
        /// Opens a project; the handler's task finishes when the project is loaded.
        /// </summary>
        public async Task<ResponseEntity> OpenProject(RequestEntity request)
        {
            var response = CallApi(request);
            if (response.IsSuccess() && response.Data is Task<ResponseEntity> opening)
            {
                return await opening;
            }
            return response;
        }
        #endregion
    }
}
