using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// VideoPropertyEditView.xaml 的交互逻辑: one tab per edit of the clip
    /// </summary>
    public partial class VideoPropertyEditView : UserControl
    {
        public VideoPropertyEditView()
        {
            InitializeComponent();
        }
    }
}
