/*
 * Code-behind that only loads the panel's XAML-defined layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// FontStyleView.xaml 的交互逻辑
    /// </summary>
    public partial class FontStyleView : UserControl
    {
        public FontStyleView()
        {
            InitializeComponent();
        }
    }
}
