/*
 * Code-behind for the video tab page view that only loads its XAML.
 */
using SelneTro.MVVM;

namespace SelneTro.TemplateModulePT.Views.PropertyEdit
{
    /// <summary>
    /// VideoTabPageView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoTabPageView : View
    {
        public VideoTabPageView()
        {
            InitializeComponent();
        }
    }
}
