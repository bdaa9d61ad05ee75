/*
 * Code-behind for the video colour-edit user control; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using SelneTro.Common.Base;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using System.Windows.Controls;


namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// VideoColorEditView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoColorEditView : UserControl
    {
        public VideoColorEditView()
        {
            InitializeComponent();
        }
    }
}
