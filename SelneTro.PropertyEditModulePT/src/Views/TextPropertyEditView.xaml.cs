using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// TextPropertyEditView.xaml 的交互逻辑: one tab per edit of the clip
    /// </summary>
    public partial class TextPropertyEditView : UserControl
    {
        public TextPropertyEditView()
        {
            InitializeComponent();
        }
    }
}
