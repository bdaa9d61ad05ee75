/*
 * Code-behind for the menu view: it loads its XAML and reports MenuVM as the view-model type that
 * the View base class asks for.
 */
using System;
using SelneTro.MVVM;

namespace WelteTra.Modules.MenuModule
{

    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : View
    {
        #region 实现父类中的抽象属性或方法

        protected override Type VMType
        {
            get
            {
                return typeof(ViewModels.MenuVM);
            }
        }

        #endregion


        public MenuView()
        {
            InitializeComponent();
        }
    }
}
