/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.TemplateModulePT.Controls.CustomListBox
{
    /// <summary>
    /// TreeListBox.xaml 的交互逻辑
    /// </summary>
    public partial class TreeListBox : UserControl
    {
        public TreeListBox()
        {
            this.InitializeComponent();
        }
    }
}
