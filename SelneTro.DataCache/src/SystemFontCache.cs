/*
 * Lists the font families installed on the machine for a font picker, reading them from the system
 * at most once per instance. The names are built lazily on the first call and kept for the
 * instance's life. Each call then wraps the cached names in new combo-box items.
 */
using SelneTro.DataCache.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.CustomerListBoxModel;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;

namespace SelneTro.DataCache
{
    /// <summary>
    /// Reads the installed font families once and hands out copies of the list.
    /// </summary>
    internal class SystemFontCache : ISystemFont
    {
        #region Fields
        private readonly ILog _logger;
        /// <summary>
        /// Built on the first GetSystemFont call; this Lazy constructor runs LoadFamilies only once
        /// even when threads race. Because LoadFamilies catches its own errors, an empty list from
        /// a failed load is cached too and is never retried.
        /// </summary>
        private readonly Lazy<List<string>> _families;
        #endregion

        #region Constructor
        public SystemFontCache(ILog logger)
        {
            _logger = logger;
            _families = new Lazy<List<string>>(LoadFamilies);
        }
        #endregion

        #region ISystemFont
        public List<CoustomerComboBoxItem> GetSystemFont()
        {
            // Each call builds a new list of new items with the same name as display and value, so
            // a caller can change what it gets without touching the cache.
            return _families.Value.Select(name => new CoustomerComboBoxItem(name, name)).ToList();
        }
        #endregion

        private List<string> LoadFamilies()
        {
            try
            {
                using (var fonts = new InstalledFontCollection())
                {
                    // Blank family names are dropped and repeated names kept once, so the list
                    // holds unique, non-empty names.
                    return fonts.Families.Select(f => f.Name).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "Load system fonts fail.", ex);
                // A failure is logged and gives an empty list, which the Lazy then keeps for every
                // later call.
                return new List<string>();
            }
        }
    }
}
