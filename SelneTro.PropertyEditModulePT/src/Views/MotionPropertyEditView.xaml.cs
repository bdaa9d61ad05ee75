/*
 * Code-behind for this view. Its Loaded handler turns on Focusable before calling Focus, because
 * the call has no effect on a non-focusable element, so the view holds keyboard focus once shown.
 */
using System.Windows;
using System.Windows.Controls;
namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// MotionPropertyEditView.xaml 的交互逻辑
    /// </summary>
    public partial class MotionPropertyEditView : UserControl
    {
        public MotionPropertyEditView()
        {
            InitializeComponent();
            this.Loaded += MotionPropertyEditView_Loaded;
        }

        private void MotionPropertyEditView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focusable = true;
            this.Focus();
        }
    }
}
