/*
 * Template editing window. Construction starts the communication service, enters template mode,
 * builds the player view with a content edit canvas and registers for template track events;
 * closing exits template mode and stops the service. The template opens on the first content
 * render behind a loading wait, and the property panel loads afterwards. Track events are run on
 * the UI dispatcher: preview edit loads refresh the canvas and the property panel, and other
 * events are rebroadcast to the player view. While playback rests, progress changes ask the
 * template service for the preview edit at that frame.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelneTro.BusinessControls.ClipContentViews;
using SelneTro.Common.Base;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.ExportModule;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.RegistModule.ITF;
using SelneTro.TemplateModulePT.Helper;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.ViewModels;
using SelneTro.TemplateModulePT.Views.PropertyEdit;
using SelneTro.UICommon;
using SelneTro.UICommon.Infrastructure;
using MVVMLight.Messaging;
using Window = System.Windows.Window;
using Application = System.Windows.Application;

namespace SelneTro.TemplateModulePT.Views;

/// <summary>
/// TemplateEditView.xaml 的交互逻辑
/// </summary>
public partial class TemplateEditView : Window, IDisposable, IModalWindow
{
    EPort _ePort = EPort.TemplateService;
    /// <summary>
    /// Cleared on the first ContentRendered, so the template opens only once.
    /// </summary>
    private bool _isFirst = true;
    private string _templateProjectFile;
    /// <summary>
    /// viewmodel
    /// </summary>
    private TemplateEditVm _viewModel;
    public PlayerView PlayerView { get; private set; }
    public ContentView ContentEditView { get; private set; }
    /// <summary>
    /// The services start and template mode is entered before the player view is built, and the
    /// player view's constructor already opens its movie; OnClosing undoes both.
    /// </summary>
    public TemplateEditView(string templateProjectFile)
    {
        _templateProjectFile = templateProjectFile;
        SingletonBase<ServiceFactory>.Instance.CommunicationService.StartService();
        SingletonBase<ServiceFactory>.Instance.TemplateService.EnterTemplateModel();
        InitializeComponent();

        SetPlayerView();

        _viewModel = new TemplateEditVm(this, _templateProjectFile);

        ContentRendered += TemplateEditView_ContentRendered;
        SingletonBase<ServiceFactory>.Instance.TemplateService.SetTemplateTrackEvent(new RegisterProfessionalTrackEventEntity
        { OnTrackEvent = OnTrackEvent });

        // PropertyEditView is the panel's link back to this window; TextTabPageView reaches the
        // player and content view through it.
        PropertyEditView.TemplateEditView = this;
    }

    private void SetPlayerView()
    {
        this.PlayerView = new PlayerView(_ePort);
        WorkGrid.Children.Add(this.PlayerView);
        Grid.SetColumn(this.PlayerView, 0);
        Grid.SetRow(this.PlayerView, 0);

        this.PlayerView.PlayEndToFirstFrame = true;

        this.ContentEditView = new ContentView();
        // Setting EditView places the canvas in the player's element host through
        // OnEditViewChanged.
        this.PlayerView.EditView = this.ContentEditView;
        this.PlayerView.OnProgressChangeEvent = OnPlayProgressChange;
    }

    private void TemplateEditView_ContentRendered(object? sender, EventArgs e)
    {
        if (_isFirst)
        {
            _isFirst = false;
            OpenTemplate();
        }
    }
    private void HeaderTitle_MouseMove(object sender, MouseEventArgs e)
    {
        try
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove throws InvalidOperationException when the left button is not down; the
                // check and the catch keep that from escaping.
                this.DragMove();
                e.Handled = true;
            }
        }
        catch (Exception)
        {
        }
    }
    public bool? Result => DialogResult;

    /// <summary>
    /// Exports the template's movie from its player as the main player's export does: the free
    /// edition's export limit is checked first, and a written file is shown in the prompt.
    /// </summary>
    private void BtnExport_Click(object sender, RoutedEventArgs e)
    {
        // The callback receives true when the limit blocks the export, and then no dialog opens;
        // the prompt appears only when the export dialog's Result is true.
        Application.Current.GetService<ILimitRuleDialogService>().CheckingExport(PlayerView.TotalFrame, limitExport =>
        {
            if (limitExport)
            {
                return;
            }
            var view = new ExportFromWpf(_ePort, PlayerView.TotalTime, true) { Owner = this };
            view.ShowDialog();
            if (view.Result == true)
            {
                new Export_promptForm(view.ViewModel.ExportFullName) { Owner = this }.ShowDialog();
            }
        });
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        SingletonBase<ServiceFactory>.Instance.TemplateService.ExitTemplateModel();
        // Reverses the constructor's start-up in the opposite order.
        SingletonBase<ServiceFactory>.Instance.CommunicationService.StopService();

    }
    /// <summary>
    /// Open template
    /// </summary>
    private void OpenTemplate()
    {
        // The template opens inside the loading wait's work, and Init runs through
        // CheckUiAccessExec so the property panel loads on the UI thread after the template is
        // open.
        Loading.ShowSTAThreadLoadingWait(null, () =>
        {
            _viewModel?.OpenTemplate();
            UiThreadHelper.CheckUiAccessExec(() =>
            {
                PropertyEditView.Init();
            });
        }, "Preparing projects...");
    }
    public void Dispose()
    {
        this.PlayerView?.Dispose();
        _viewModel?.Dispose();
    }
    private async Task OnTrackEvent(ProfessionalTrackEventEntity trackEvent)
    {
        // Handlers run on the UI dispatcher, and the returned task completes when the dispatched
        // work has run.
        await Application.Current.Dispatcher.BeginInvoke(() =>
        {
            if(trackEvent.EventType == ProfessionalTrackEventType.PreviewEditLoad)
            {
                UpdatePreviewEdit(trackEvent);    
            }
            else
            {
                // Reaches PlayerView.OnTemplateTrackEvent, which is registered under the same
                // token.
                Messenger.Default.Send(trackEvent, TemplateTrackMessageTokenType.TemplateEdit);
            }
        });
    }

    private void UpdatePreviewEdit(ProfessionalTrackEventEntity trackEvent)
    {
        var editEntity = trackEvent.EventData as PreviewEditEntity;
        // A load event without PreviewEditEntity data is ignored.
        if(editEntity != null)
        {
            ContentEditView.LoadEditView(editEntity);
            PropertyEditView.RefreshEdit();
        }        
    }
    private void OnPlayProgressChange(int frame, bool isDragMode)
    {
        // Skipped while dragging or playing, so a preview edit is requested only for a frame the
        // player rests on; the selected text item's ClipId is sent, or null when nothing is
        // selected.
        if (isDragMode == false && this.PlayerView.PlayStatus != PlayStatus.Play)
        {
            string? currentClipId = PropertyEditView.CurrentItemModel == null ? null : PropertyEditView.CurrentItemModel.ClipId;
            SingletonBase<ServiceFactory>.Instance.TemplateService.UpdatePreviewEdit(frame, currentClipId);
        }
    }
}
