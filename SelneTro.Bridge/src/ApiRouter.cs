using System;
using System.Collections.Generic;

namespace SelneTro.Bridge
{
    /// <summary>
    /// The table from each "Module.Action" path to the back-end handler that serves it.
    /// </summary>
    internal static class ApiRouter
    {
        /// <summary>
        /// Fills <paramref name="routes"/> with every path the UI calls.
        /// </summary>
        public static void Register(Dictionary<string, Func<object, object>> routes)
        {
        }
    }
}
