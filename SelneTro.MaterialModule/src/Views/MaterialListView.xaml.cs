using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;

namespace SelneTro.MaterialModule.Views
{
    /// <summary>
    /// The categories and items of one material kind; its DataContext is a <see cref="ViewModels.MaterialListVM"/>.
    /// </summary>
    public partial class MaterialListView : UserControl
    {
        public MaterialListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dragging a downloaded item carries its material to the timeline, which takes a List&lt;MaterialModel&gt;.
        /// </summary>
        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || !(DataContext is MaterialListBoxViewModelBase vm)
                || !(listBox.SelectedItem is MaterialModelProxy item) || !vm.CmdMouseMove.CanExecute(item))
                return;
            var data = new DataObject(typeof(List<MaterialModel>), new List<MaterialModel> { item.RealData });
            DragDrop.DoDragDrop(listBox, data, DragDropEffects.Copy);
        }
    }
}
