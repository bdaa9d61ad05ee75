using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    /// ElementsPropertyEditView.xaml 的交互逻辑: flip, rotation and scale of an animation sticker
    /// </summary>
    public partial class ElementsPropertyEditView : UserControl
    {
        public ElementsPropertyEditView()
        {
            InitializeComponent();
        }
    }
}
