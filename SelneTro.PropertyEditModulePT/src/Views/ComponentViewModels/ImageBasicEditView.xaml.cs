/*
 * Code-behind for the image basic edit control; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// ImageBasicEditView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageBasicEditView : UserControl
    {
        public ImageBasicEditView()
        {
            InitializeComponent();
        }
    }
}
