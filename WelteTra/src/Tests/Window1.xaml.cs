/*
 * Shows a window whose menu button opens the Menu popup just below itself when clicked.
 */
using SelneTro.Themes;
using System.Windows;
using System.Windows.Controls;

namespace WelteTra.Tests
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : MetroWindow
    {
        public Window1()
        {
            InitializeComponent();

            // With the button's context menu removed, a right click shows nothing, and the click
            // handler is the only way to open Menu.
            btnMenu.ContextMenu = null;
        }

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
            this.Menu.PlacementTarget = btnMenu;

            this.Menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

            this.Menu.IsOpen = true;
        }
    }
}
