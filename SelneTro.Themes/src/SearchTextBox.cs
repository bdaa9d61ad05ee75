using System.Windows.Controls;

namespace SelneTro.Themes
{
    /// <summary>
    /// The search box of lists: every edit raises TextChanged, which runs the search.
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
