/*
 * Window that previews a clip's material: it builds its view model and a PlayerView for the
 * UIPreview port, places the player in the first grid cell, and starts the material preview once
 * content has rendered. When the frame strip reports a new frame, the player's range is reset to
 * start at that frame and the player seeks there. Frame and ClipContent expose the current frame
 * and the clip, and Dispose releases the player view.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.TemplateModulePT.Models;
using SelneTro.TemplateModulePT.ViewModels.PropertyEdit;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelneTro.TemplateModulePT.Views.PropertyEdit
{
    /// <summary>
    /// TrimMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class TrimMaterialView : Window, IDisposable
    {
        private ClipContentModel _clipContent;
        private TrimMaterialVm _viewModel;
        private PlayerView _playerView;
        private EPort _ePort = EPort.UIPreview;
        private int _frame;

        public int Frame { get => _frame; }

        public ClipContentModel ClipContent { get => _clipContent; }

        public TrimMaterialView(ClipContentModel clipContent)
        {
            // Owner becomes the single active window; SingleOrDefault returns null when none is
            // active and throws when more than one is.
            Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            _clipContent = clipContent;
            _viewModel = new TrimMaterialVm(this, _clipContent, _ePort);
            InitializeComponent();
            // SetPlayerView adds to WorkGrid, so it must run after InitializeComponent has created
            // that grid.
            SetPlayerView();

            DataContext = _viewModel;
            ContentRendered += TrimMaterialView_ContentRendered;
            VirtualListBox.OnFrameChange = OnFrameChange;
        }

        private void TrimMaterialView_ContentRendered(object sender, EventArgs e)
        {
            _viewModel.PreviewMaterial();
            // The strip reads its template parts and width, which exist only once it has rendered.
            VirtualListBox.ClipContent = _clipContent;
        }

        private void SetPlayerView()
        {
            _playerView = new PlayerView(_ePort);
            WorkGrid.Children.Add(_playerView);
            Grid.SetColumn(_playerView, 0);
            Grid.SetRow(_playerView, 0);
        }

        /// <summary>
        /// DragMove throws InvalidOperationException when the left button is not down, and the
        /// empty catch swallows that case.
        /// </summary>
        private void HeaderTitle_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnFrameChange(int frame)
        {
            _frame = frame;
            _playerView.Minimum = _frame;
            // Example: for frame 100, if TimeConverter.GetOut turns the strip's Duration into 250,
            // the player range becomes 100 to 350.
            _playerView.Maximum = _frame + TimeConverter.GetOut(VirtualListBox.Duration);
            _playerView.Seek(_frame);
        }

        public void Dispose()
        {
            _playerView?.Dispose();
        }
    }
}
