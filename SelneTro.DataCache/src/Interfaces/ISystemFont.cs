using SelneTro.Models.CustomerListBoxModel;
using System.Collections.Generic;

namespace SelneTro.DataCache.Interfaces
{
    /// <summary>
    /// Fonts installed on the machine, for the text font list.
    /// </summary>
    public interface ISystemFont
    {
        /// <summary>
        /// One item per installed font family (display and value = family name).
        /// </summary>
        List<CoustomerComboBoxItem> GetSystemFont();
    }
}
