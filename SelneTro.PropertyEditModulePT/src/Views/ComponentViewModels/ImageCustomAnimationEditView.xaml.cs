/*
 * Code-behind for the image custom animation edit control; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// ImageCustomAnimationEditView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageCustomAnimationEditView : UserControl
    {
        public ImageCustomAnimationEditView()
        {
            InitializeComponent();
        }
    }
}
