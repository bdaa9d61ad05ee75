/*
 * Code-behind for this view. On each Loaded event it sets Focusable to true and moves keyboard
 * focus to itself, because Focus has no effect on an element that is not focusable.
 */
using System.Windows;
using System.Windows.Controls;
namespace SelneTro.PropertyEditModulePT.Views
{
    /// <summary>
    ///  魔法界面
    /// </summary>
    public partial class EffectPropertyEditView : UserControl
    {
        public EffectPropertyEditView()
        {
            InitializeComponent();
            this.Loaded += EffectPropertyEditView_Loaded;
        }

        private void EffectPropertyEditView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focusable = true;
            this.Focus();
        }
    }
}
