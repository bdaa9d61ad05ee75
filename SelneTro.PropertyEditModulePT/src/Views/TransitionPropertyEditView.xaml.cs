using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// TransitionPropertyEditView.xaml 的交互逻辑
    /// </summary>
    public partial class TransitionPropertyEditView : UserControl
    {
        /// <summary>
        /// Code-behind for the transition property edit control; it only loads the XAML content.
        /// </summary>
        public TransitionPropertyEditView()
        {
            InitializeComponent();
        }
    }
}
