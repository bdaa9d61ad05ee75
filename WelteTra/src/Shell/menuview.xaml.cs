using System.Windows;
using System.Windows.Controls;

namespace WelteTra.Shell
{
    /// <summary>
    /// MenuView.xaml 的交互逻辑
    /// </summary>
    public partial class MenuView : UserControl
    {
        public static readonly DependencyProperty AddMenuButtonProperty = DependencyProperty.Register("AddMenuButton", typeof(RadioButton), typeof(MenuView), new FrameworkPropertyMetadata(OnAddMenuButtonChanged));

        private static void OnAddMenuButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MenuView)d).StackPanelAddBtn((RadioButton)e.NewValue);
        }
        public MenuView()
        {
            InitializeComponent();
        }

        public RadioButton AddMenuButton
        {
            get
            {
                return (RadioButton)GetValue(AddMenuButtonProperty);
            }
            set
            {
                SetValue(AddMenuButtonProperty, value);
                // Each change appends the new button to the panel through the change callback.
                // The old button is never removed, so setting the property twice shows both.
            }
        }

        private void StackPanelAddBtn(RadioButton addBtn)
        {
            // Fails if the button already has another parent, or if this runs before
            // InitializeComponent has created MenuPanel.
            MenuPanel.Children.Add(addBtn);
        }
    }
}
