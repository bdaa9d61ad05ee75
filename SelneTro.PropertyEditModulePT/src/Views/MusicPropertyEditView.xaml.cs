using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// MusicPropertyEditView.xaml 的交互逻辑: fades and volume of an audio clip
    /// </summary>
    public partial class MusicPropertyEditView : UserControl
    {
        public MusicPropertyEditView()
        {
            InitializeComponent();
        }
    }
}
