using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// VideoBasicEditView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoBasicEditView : UserControl
    {
        /// <summary>
        /// Video filters, effects, motions and sliders live in XAML only.
        /// </summary>
        public VideoBasicEditView()
        {
            InitializeComponent();
        }
    }
}
