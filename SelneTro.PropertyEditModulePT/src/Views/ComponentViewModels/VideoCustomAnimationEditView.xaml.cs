using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// VideoCustomAnimationEditView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoCustomAnimationEditView : UserControl
    {
        /// <summary>
        /// Hosts position and size sliders for video animation; no code-behind logic.
        /// </summary>
        public VideoCustomAnimationEditView()
        {
            InitializeComponent();
        }
    }
}
