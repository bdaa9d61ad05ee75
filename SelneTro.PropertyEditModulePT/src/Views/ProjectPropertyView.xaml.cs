using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// ProjectPropertyView.xaml 的交互逻辑: the open project's information
    /// </summary>
    public partial class ProjectPropertyView : UserControl
    {
        public ProjectPropertyView()
        {
            InitializeComponent();
        }
    }
}
