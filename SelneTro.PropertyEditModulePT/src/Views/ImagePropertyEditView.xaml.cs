using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// ImagePropertyEditView.xaml 的交互逻辑: one tab per edit of the clip
    /// </summary>
    public partial class ImagePropertyEditView : UserControl
    {
        public ImagePropertyEditView()
        {
            InitializeComponent();
        }
    }
}
