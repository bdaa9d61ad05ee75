using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// ImageColorEditView.xaml 的交互逻辑: LUT and colour of an image clip
    /// </summary>
    public partial class ImageColorEditView : UserControl
    {
        public ImageColorEditView()
        {
            InitializeComponent();
        }
    }
}
