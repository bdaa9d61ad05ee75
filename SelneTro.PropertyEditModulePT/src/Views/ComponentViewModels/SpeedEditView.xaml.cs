/*
 * Code-behind for the speed edit control; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// SpeedEditView.xaml 的交互逻辑
    /// </summary>
    public partial class SpeedEditView : UserControl
    {
        public SpeedEditView()
        {
            InitializeComponent();
        }
    }
}
