/*
 * Property panel view that creates its own PropertyMainVm, passing itself in, and makes it the
 * DataContext. TemplateEditView assigns itself to TemplateEditView, calls Init after the template
 * opens and calls RefreshEdit after a preview edit loads. CurrentItemModel supplies the selected
 * clip.
 */
using System.Windows.Controls;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.MVVM;
using SelneTro.TemplateModulePT.Models.PropertyEdit;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.ViewModels.PropertyEdit;

namespace SelneTro.TemplateModulePT.Views.PropertyEdit;

/// <summary>
/// PropertyMainView.xaml 的交互逻辑
/// </summary>
public partial class PropertyMainView : MVVM.View
{
    #region Field
    private readonly PropertyMainVm _viewModel;
    #endregion
    public PlayerView PlayerView { get; set; }
    public TemplateEditView TemplateEditView { get; set; }
    public TextItemModel CurrentItemModel
    {
        get => _viewModel.CurrentItemModel;
    }

    public PropertyMainView()
    {
        InitializeComponent();
        _viewModel = new PropertyMainVm(this);
        this.DataContext = _viewModel;
    }

    public void Init()
    {
        _viewModel.LoadTemplateSegments();
    }
    public void RefreshEdit()
    {
        _viewModel.RefreshEdit();
    }
}
