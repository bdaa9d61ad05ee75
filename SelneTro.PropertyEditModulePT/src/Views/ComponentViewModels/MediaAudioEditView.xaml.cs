using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// MediaAudioEditView.xaml 的交互逻辑: fades and volume of a video's sound
    /// </summary>
    public partial class MediaAudioEditView : UserControl
    {
        public MediaAudioEditView()
        {
            InitializeComponent();
        }
    }
}
