/*
 * Hosts the template preview player. It opens the movie once into the play panel, keeps the play
 * area sized to the border and the current aspect ratio, and layers an edit canvas over the player
 * in the element host. Most properties, along with the seek, drag and play calls, pass straight to
 * the PlayerVm taken from DataContext. Aspect-ratio changes arrive as TemplateEdit track messages,
 * which replace the shared _aspectRatio and resize the preview. Slider drags hand the drag to the
 * view model, seek on each move and resume play afterwards if the movie had been playing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.ViewModels;
using MVVMLight.Messaging;

namespace SelneTro.TemplateModulePT.Views;

/// <summary>
/// PlayerView.xaml 的交互逻辑
/// </summary>
public partial class PlayerView: MVVM.View
{
    #region Field
    private readonly PlayerVm _viewModel;
    private readonly ILog _logger;
    /// <summary>
    /// Set by OpenMovie and never cleared, so the movie is opened at most once, and panel resizes
    /// are forwarded only after it is open.
    /// </summary>
    private bool _openMovie;
    /// <summary>
    /// Play status captured when a slider drag starts, so DragCompleted resumes playback only if
    /// the movie was playing before the drag.
    /// </summary>
    private PlayStatus _playStatusDrag;
    /// <summary>
    /// Starts false, so a first SwitchPlayEditView(false) does nothing.
    /// </summary>
    private bool _showEdit;
    #endregion

    protected override Type VMType => typeof (PlayerVm);

    #region DependencyProperty
    public static readonly DependencyProperty EditViewProperty =
        DependencyProperty.Register("EditView", typeof(DiagramCanvas), typeof(PlayerView), new PropertyMetadata(null, OnEditViewChanged));

    public DiagramCanvas EditView
    {
        get => (DiagramCanvas)GetValue(EditViewProperty);
        set => SetValue(EditViewProperty, value);
    }

    /// <summary>
    /// Routes every EditView assignment, including null, into the element host, so setting the
    /// property is enough to place or clear the canvas.
    /// </summary>
    private static void OnEditViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PlayerView playerView)
            playerView.SetEditView(e.NewValue as DiagramCanvas);
    }
    #endregion

    #region 业务属性
    public PlayStatus PlayStatus => _viewModel.PlayStatus;

    public bool IsDragMode
    {
        get => _viewModel.IsDragMode;
        set => _viewModel.IsDragMode = value;
    }

    public bool PlayEndToFirstFrame
    {
        get => _viewModel.PlayEndToFirstFrame;
        set => _viewModel.PlayEndToFirstFrame = value;
    }

    public Visibility PlaySliderVisibility
    {
        get => _viewModel.PlaySliderVisibility;
        set => _viewModel.PlaySliderVisibility = value;
    }

    public int Maximum
    {
        get => _viewModel.Maximum;
        set => _viewModel.Maximum = value;
    }

    public int Minimum
    {
        get => _viewModel.Minimum;
        set => _viewModel.Minimum = value;
    }

    /// <summary>
    /// Write-only pass-through to the view model; TemplateEditView supplies a handler that reads
    /// the int as a frame and the bool as drag mode.
    /// </summary>
    public Action<int, bool> OnProgressChangeEvent
    {
        set => _viewModel.OnProgressChangeEvent = value;
    }

    /// <summary>
    /// The movie's length in frames, as the player last reported it.
    /// </summary>
    public int TotalFrame => _viewModel.TotalFrame;

    /// <summary>
    /// The movie's length, "hh:mm:ss:ff", as the player last reported it.
    /// </summary>
    public string TotalTime => _viewModel.TotalTime;
    #endregion

    private readonly EPort _ePort = EPort.TemplateService;
    /// <summary>
    /// Starts as a default model and is replaced on each ChangeAspectRatio message; GetPreviewSize
    /// reads it on every resize.
    /// </summary>
    private AspectRatioModel _aspectRatio = new AspectRatioModel();

    /// <summary>
    /// _viewModel is read from DataContext after InitializeComponent and must be set before
    /// OpenMovie, which calls into it.
    /// </summary>
    public PlayerView(EPort ePort)
    {
        _ePort = ePort;
        InitializeComponent();
        _viewModel = DataContext as PlayerVm;
        _logger = Application.Current.GetService<ILog>();

        this.SizeChanged += PlayerView_SizeChanged;

        // Receives the track events that TemplateEditView rebroadcasts with the TemplateEdit
        // token, which is every type except PreviewEditLoad.
        Messenger.Default.Register<ProfessionalTrackEventEntity>(this, TemplateTrackMessageTokenType.TemplateEdit, OnTemplateTrackEvent);

        OpenMovie();
    }
    public void Seek(int frame)
    {
        _viewModel.Seek(frame);
    }

    internal void SetEditView(DiagramCanvas view)
    {
        elementHost.Child = view;
    }

    protected virtual void OnTemplateTrackEvent(ProfessionalTrackEventEntity trackEvent)
    {
        if (trackEvent.EventType == ProfessionalTrackEventType.ChangeAspectRatio)
        {
            OnChangeAspectRatio(trackEvent);
        }
    }
    private void OnChangeAspectRatio(ProfessionalTrackEventEntity trackEvent)
    {
        var aspectRatio = trackEvent.EventData as AspectRatioModel;
        if (aspectRatio != null)
        {
            // Must be stored before SetSetPreviewSize, which reads _aspectRatio rather than its
            // argument.
            _aspectRatio = aspectRatio;
            Size previewSize = this.SetSetPreviewSize(aspectRatio);
            _viewModel.SetPreviewAspectRatio(aspectRatio, previewSize);
        }
    }

    private void PlayerView_SizeChanged(object? sender, SizeChangedEventArgs e)
    {
        this.UpdatePreviewPanel();
    }

    private void PlayPanel_SizeChanged(object? sender, EventArgs e)
    {
        if (_openMovie)
        {
            _viewModel.ResizeWin(playPanel.Width, playPanel.Height);
        }
    }

    private void OpenMovie()
    {
        if (!_openMovie)
        {
            _openMovie = true;
            // A panel not yet laid out reports 0, so 800 by 450 is used for that dimension; for
            // example, width 0 and height 300 gives 800 by 300.
            var wndSize = new System.Drawing.Size(playPanel.Width == 0 ? 800 : playPanel.Width, playPanel.Height == 0 ? 450 : playPanel.Height);
            var screenSize = ScreenUtil.GetScreenMaxBound(_logger);
            _viewModel.OpenMovie(playPanel.Handle.ToInt32(), _ePort, wndSize, screenSize, "TemplatePreview");
        }
    }

    public void SwitchPlayEditView(bool showEdit)
    {
        if (_showEdit == showEdit)
        {
            return;
        }
        _showEdit = showEdit;

        // Bringing the element host forward shows the edit canvas over the player, and sending it
        // back reveals the player.
        if (showEdit)
        {
            elementHost.BringToFront();
        }
        else
        {
            elementHost.SendToBack();
        }
    }
    /// <summary>
    /// Sizes the play area to the fitted UI size, but returns that size scaled to device pixels and
    /// passed through ConverterRect again; that second size is what the view model receives.
    /// </summary>
    private Size SetSetPreviewSize(AspectRatioModel aspectRatio)
    {
        Size previewSize = this.GetPreviewSize();
        Size desktopSize = this.ConvertDPI(previewSize);
        Size realPreviewSize = SingletonBase<ServiceFactory>.Instance.PreviewService.ConverterRect(desktopSize, new Size(_aspectRatio.RatioX, _aspectRatio.RatioY));
        this.SetPreviewSize(previewSize);
        return realPreviewSize;
    }
    /// <summary>
    /// Runs on every view resize and applies one fitted size to both the play area and the edit
    /// canvas, so the two stay the same size.
    /// </summary>
    private void UpdatePreviewPanel()
    {
        Size previewSize = this.GetPreviewSize();
        int w = (int)previewSize.Width;
        int h = (int)previewSize.Height;
        SetFrameworkElementSize(playAreaGrid, w, h);
        this.EditView?.SetBounds(w, h);
    }

    /// <summary>
    /// Returns the size of the preview control in the UI
    /// </summary>
    /// <returns>The size of the preview control in the UI</returns>
    private Size GetPreviewSize()
    {
        // Fractional sizes are truncated before fitting, so 640.7 becomes 640.
        int nWidth = (int)playBorder.ActualWidth;
        int nHeight = (int)playBorder.ActualHeight;
        var srcSize = new Size(nWidth, nHeight);
        return SingletonBase<ServiceFactory>.Instance.PreviewService.ConverterRect(srcSize, new Size(_aspectRatio.RatioX, _aspectRatio.RatioY));
    }

    // Convert the power of the client area to viewport render area
    private Size ConvertDPI(Size srcSize)
    {
        ScreenUtil.GetSystemDPI(out double dpiHorizontal, out double dpiVertical);

        // At 144 DPI a width of 800 becomes 800 × 1.5 = 1200; at 96 DPI sizes are unchanged.
        int w = Convert.ToInt32(((int)srcSize.Width) * (dpiHorizontal / 96));
        int h = Convert.ToInt32(((int)srcSize.Height) * (dpiVertical / 96));

        return new Size(w, h);
    }
    private void SetPreviewSize(Size destSize)
    {
        int w = (int)destSize.Width;
        int h = (int)destSize.Height;
        SetFrameworkElementSize(playAreaGrid, w, h);
    }

    private void SetFrameworkElementSize(FrameworkElement element, int width, int height)
    {
        element.Width = width;
        element.Height = height;
    }
    #region Dispose
    public override void Dispose()
    {
        base.Dispose();
        _viewModel.Dispose();
    }
    #endregion

    #region Control Event
    private void pBarPro_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
    {
        _playStatusDrag = _viewModel.PlayStatus;
        this.IsDragMode = true;
        // DragStart is called only when the movie was playing; a paused movie is only seeked while
        // dragging.
        if (_playStatusDrag == PlayStatus.Play)
        {
            _viewModel.DragStart();
        }
    }

    private void pBarPro_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
    {
        var slider = sender as Slider;
        if (slider != null)
        {
            // Each drag movement seeks to the slider's current value, truncated to a whole frame.
            int nFrame = (int)slider.Value;
            _viewModel.Seek(nFrame);
        }
    }

    private void pBarPro_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        this.IsDragMode = false;
        // Resumes with Play only when the drag began during playback; otherwise the movie stays on
        // the dragged frame.
        if (_playStatusDrag == PlayStatus.Play)
        {
            _viewModel.Play();
        }
    }

    #endregion
}
