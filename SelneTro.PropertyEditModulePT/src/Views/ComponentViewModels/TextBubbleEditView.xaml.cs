/*
 * Handles clicks on text bubble items. A click on the download icon or on the border named
 * downLoadbtn downloads a bubble that is not yet downloaded. Any click on a bubble that is already
 * downloaded selects it. The view model is read from DataContext on Loaded, not in the
 * constructor.
 */
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using SelneTro.GAService.Models.BubbleTexts;
using SelneTro.Themes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// TextBubbleEditView.xaml 的交互逻辑
    /// </summary>
    public partial class TextBubbleEditView : UserControl
    {
        private TextBubbleEditVm ViewModel;
        public TextBubbleEditView()
        {
            InitializeComponent();
            this.Loaded += TextBubbleEditView_Loaded;
        }

        private void TextBubbleEditView_Loaded(object sender, RoutedEventArgs e)
        {
            // The as cast leaves ViewModel null if the DataContext is some other type.
            ViewModel = this.DataContext as TextBubbleEditVm;
        }

        private async void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.FrameworkElement downLoadbtn = null;
            // The clicked element counts as the download button if it is a PathIcon or the border
            // with that exact name.
            if (e.Source is PathIcon)
                downLoadbtn = e.Source as PathIcon;
            var border = e.Source as Border;
            if (border != null && border.Name == "downLoadbtn")
            {
                downLoadbtn = border;
            }

            if (sender is FrameworkElement fe)
            {
                if (fe.DataContext is TextBubbleModel model)
                {
                    // A bubble that is not downloaded and is clicked away from the download button
                    // matches neither branch, so nothing happens.
                    if (downLoadbtn != null && !model.IsDownload)
                        ViewModel?.ExecuteDownloadMaterial(model);
                    else if (model.IsDownload)
                    {
                        await ViewModel?.SetSelectedBubbleByClick(model);
                    }
                }
            }
        }
    }
}
