/*
 * Text tab of the property panel. When a text box tagged with a text item gains focus, the tab
 * selects that item, seeks the player to its start and enters edit mode. Each text change is
 * replayed onto the font item selected in the content canvas as a line/column removal and
 * insertion through its TextEditManagement, then saved there and through the view model. The
 * player and content view are reached through the given PropertyMainView, so its TemplateEditView
 * must be set before these handlers run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit;
using SelneTro.Common.Base;
using SelneTro.Models.OperationFlow;
using SelneTro.TemplateModulePT.Models.PropertyEdit;
using SelneTro.TemplateModulePT.ViewModels.PropertyEdit;
using SelneTro.BusinessControls.ClipContentViews;
using SelneTro.Controls;
using DependencyObject = System.Windows.DependencyObject;
using SelneTro.Common.Utls;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.Views;
using System.Windows.Controls.Primitives;

namespace SelneTro.TemplateModulePT.Views.PropertyEdit;

/// <summary>
/// TextTabPageView.xaml 的交互逻辑
/// </summary>
public partial class TextTabPageView : UserControl
{
	private readonly PropertyMainView _propertyMainView;

    private ContentView ContentView
    {
        get { return _propertyMainView.TemplateEditView.ContentEditView; }
    }
    private PlayerView PlayerView
    {
        get { return _propertyMainView.TemplateEditView.PlayerView; }
    }


    /// <summary>
    /// Filled lazily from DataContext on the first read of ViewModel, so it stays null until the
    /// DataContext holds a TextTabPageVm and ViewModel has been read.
    /// </summary>
    private TextTabPageVm _viewModel;
    public TextTabPageVm ViewModel
    {
        get
        {
            if (_viewModel == null)
            {
                _viewModel = this.DataContext as TextTabPageVm;
            }
            return _viewModel;
        }
    }
    public TextItemModel CurrentItemModel
    {
        get => ViewModel.CurrentItemModel;
        private set => ViewModel.CurrentItemModel = value;
    }

    public TextTabPageView(PropertyMainView propertyMainView)
    {
        InitializeComponent();
        _propertyMainView = propertyMainView;
    }

    public void EditTextBox_GotFocus(object sender, EventArgs e)
    {
        if (sender is System.Windows.Controls.TextBox textBox)
        {
            if (textBox.Tag is TextItemModel textItemModel)
            {
                // The setter goes through ViewModel, which fills _viewModel, so the EnterEdit call
                // on the field below depends on this line running first.
                CurrentItemModel = textItemModel;
                this.PlayerView.Seek(textItemModel.BeginTime);
                _viewModel.EnterEdit();
            }
        }
    }
    public void EditTextBox_LostFocus(object sender, EventArgs e)
    {
    }
    public void EditTextBox_OnTextChange(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Only the first change in the event is replayed.
        TextChange? textChange = e.Changes.FirstOrDefault();
        if (textChange != null)
        {
            if (sender is TextBox textBox)
            {
                var textItemModel = textBox.Tag as TextItemModel;
                if(textItemModel != null)
                {
                    var textEditManagement = this.ContentView.EditManagement as TextEditManagement;
                    if (textEditManagement != null)
                    {
                        var fcdItem = ((DiagramCanvas)this.ContentView).SelectedItem as FontCanvasItem;
                        if (fcdItem != null)
                        {
                            // Positions are found in the canvas item's text using the text box's
                            // offsets, so this relies on the two texts matching before the edit.
                            string strCurText = fcdItem.TextContent;

                            //确定删除起始行的index
                            int startLineIndex = strCurText.GetLineIndexFromCharacterIndex(textChange.Offset);
                            //确定删除起始行列的index
                            int startColumnIndex = textChange.Offset - strCurText.GetCharacterIndexFromLineIndex(startLineIndex);

                            if (textChange.RemovedLength > 0)
                            {
                                //确定删除结束行的index
                                int endLineIndex = strCurText.GetLineIndexFromCharacterIndex(
                                    textChange.Offset + textChange.RemovedLength);
                                //确定删除结束行列的index
                                int endColumnIndex =
                                    (textChange.Offset + textChange.RemovedLength) -
                                    strCurText.GetCharacterIndexFromLineIndex(endLineIndex);

                                //区域删除
                                textEditManagement.RemoveText(startLineIndex, startColumnIndex, endLineIndex, endColumnIndex);
                            }

                            // Removal runs first so the insertion, placed at the same start line
                            // and column, lands where the removed text began; a replacement
                            // carries both lengths.
                            if (textChange.AddedLength > 0)
                            {
                                //获取添加的字符
                                string addText = textBox.Text.Substring(textChange.Offset, textChange.AddedLength);
                                // The inserted characters come from the text box's new text, where
                                // they sit at Offset.
                                textEditManagement.AddText(startLineIndex, startColumnIndex, addText);
                            }

                            // Saved after every change, first in the canvas's manager and then in
                            // the item model through the view model.
                            textEditManagement.SaveText();
                            ViewModel.SaveTextEdit(textItemModel);
                        }
                    }
                }
                
            }
        }
    }

    public void EditTextBox_OnSelectionChanged(object sender, RoutedEventArgs e)
    {
    }
}
