/*
 * Plain code-behind for a media material UserControl that only loads its XAML.
 */
using System.Windows.Controls;

namespace SelneTro.TemplateModulePT.Views.Materials
{
    /// <summary>
    /// MediaMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class MediaMaterialView : UserControl
    {
        public MediaMaterialView()
        {
            InitializeComponent();
        }
    }
}
