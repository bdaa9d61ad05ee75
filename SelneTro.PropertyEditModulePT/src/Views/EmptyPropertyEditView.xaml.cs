using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
namespace SelneTro.PropertyEditModulePT.Views
{
    using SelneTro.PropertyEditModulePT.ViewModels;
    /// <summary>
    /// EmptyPropertyEditView.xaml 的交互逻辑
    /// </summary>
    public partial class EmptyPropertyEditView : UserControl
    {
        /// <summary>
        /// Placeholder panel shown when there is nothing to edit; unlike the other views it does
        /// not take focus on load.
        /// </summary>
        private EmptyPropertyEditVM _ViewModel;

        /// <summary>
        /// Read-only to callers in this assembly; nothing assigns the field, so it stays null.
        /// </summary>
        internal EmptyPropertyEditVM ViewModel => _ViewModel;

        public EmptyPropertyEditView()
        {
            InitializeComponent();
            var isInDesignMode = DesignerProperties.GetIsInDesignMode(this);
        }
    }
}
