/*
 * Code-behind for the filter view. Every time it loads, it makes itself focusable and then takes
 * keyboard focus, since WPF ignores Focus on elements that are not focusable.
 */
using System.Windows;
using System.Windows.Controls;
namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// 滤镜界面
    /// </summary>
    public partial class FilterPropertyEditView : UserControl
    {
        public FilterPropertyEditView()
        {
            InitializeComponent();
            this.Loaded += FilterPropertyEditView_Loaded;
        }

        private void FilterPropertyEditView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focusable = true;
            this.Focus();
        }
    }
}
