/*
 * Code-behind for the menu view. VMType names MenuVM, and ClosingCheckProjectSave forwards a
 * closing event to it, returning false when DataContext is not a MenuVM.
 */
using SelneTro.MVVM;
using SelneTro.ProfessionalTrack.ViewModels.MenuModule;
using System;
using System.ComponentModel;

namespace SelneTro.ProfessionalTrack.Views.MenuModule
{
    /// <summary>
    /// MenuView.xaml 的交互逻辑
    /// </summary>
    public partial class MenuView : View
    {
        protected override Type VMType => typeof(MenuVM);

        public MenuView()
        {
            InitializeComponent();
        }

        public bool ClosingCheckProjectSave(CancelEventArgs e)
        {
            return (DataContext as MenuVM)?.ClosingCheckProjectSave(e)??false;
        }
    }
}
