using System.Windows;

namespace SelneTro.Themes
{
    /// <summary>
    /// Base of the program's plain windows (update check, full screen, error windows).
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
