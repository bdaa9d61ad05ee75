/*
 * Shows a popup preview of a material or a help video, driven by Messenger messages. The
 * constructor builds the view model, a sound-wave GIF for music items and a preview context whose
 * progress updates a frame counter. On the first Loaded event, the DPI-scaled size and native
 * handle of playPanel are passed to the context to open the player. Each message is handled on the
 * dispatcher: it picks the video or music panel, moves the popup left by the preview's MaxWidth
 * while text editing is open, and sets the popup's open state and offsets. Hiding stops playback.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using SelneTro.MVVM;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.PlayerModulePT.PreviewModule.MaterialPreview;
using SelneTro.PlayerModulePT.ViewModels;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using SelneTro.Common.Utls;
using MVVMLight.Messaging;
using SelneTro.Controls.GifImage;

namespace SelneTro.PlayerModulePT.Views
{
    public partial class PreviewPlayer: View
    {
        /// <summary>
        /// AddOwner reuses Popup's dependency properties, so these share Popup's defaults and
        /// metadata; the new modifier hides any inherited IsOpen member.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsOpenProperty = Popup.IsOpenProperty.AddOwner(typeof(PreviewPlayer));
        public new bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty HorizontalOffsetProperty =
             Popup.HorizontalOffsetProperty.AddOwner(typeof(PreviewPlayer));
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty VerticalOffsetProperty =
           Popup.VerticalOffsetProperty.AddOwner(typeof(PreviewPlayer));
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Sets the open state first, then the position; callers that hide the popup pass (0,0).
        /// </summary>
        private void SetShowPreview(bool visible, System.Windows.Point point)
        {
            this.IsOpen = visible;
            this.HorizontalOffset = point.X;
            this.VerticalOffset = point.Y;
        }

        private readonly object _lock = new object();
        public PreviewPlayer()
        {
            InitializeComponent();
            _viewModel = new PreviewPlayerVM();
            this.DataContext = this._viewModel;

            // Returns early in the designer, so the GIF, the preview context, the Loaded handler
            // and the message subscriptions are never created there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            string imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "sonicwave.gif");
            gifImage = new GifImage(imagePath);
            // The GIF starts stopped; only a music preview starts it. Insert at index 0 makes it
            // the first child, so later grid children are drawn above it.
            gifImage.StopAnimate();
            this.musicContentGrid.Children.Insert(0, this.gifImage);

            PreviewContext preivewContext = new PreviewContext();
            preivewContext.PlayProgress += PreviewContext_PlayProgress;
            this._PreivewContext = preivewContext;

            this.Loaded += delegate
            {
                // Loaded can fire again when the element re-enters the visual tree; the flag makes
                // sure the player is opened only once.
                if (!isFirst)
                {
                    return;
                }

                isFirst = false;
                PlayHandle = playPanel.Handle.ToInt32();
                PreparePlayer();
            };

            // Tracks whether text editing is open; both preview handlers read this flag to move
            // the popup left.
            Messenger.Default.Register<bool>(this, "IsTextEditMsg", (bool args) =>
            {
                this.m_isTextEditOpened = args;
            });

            // material preview
            Messenger.Default.Register<Tuple<System.Windows.Point, MaterialModel, System.Windows.Visibility>>(this, (MessageTokenType.PreviewMaterial), ShowMaterialPreview);
            Messenger.Default.Register<Tuple<System.Windows.Point, System.Windows.Visibility, HelpVideoEnum>>(this, (MessageTokenType.PreviewHelp), ShowPreviewHelp);
        }
        private bool isFirst = true;

        private GifImage gifImage;
        private void ShowMaterialPreview(Tuple<System.Windows.Point, MaterialModel, System.Windows.Visibility> args)
        {
            // Invoke runs the body synchronously on the UI thread, whatever thread sent the
            // message, and blocks the sender until it finishes.
            Dispatcher.Invoke(new System.Action(()=> {

                if (Visibility.Visible == args.Item3)
                {
                    // A material that fails the checks returns without touching a preview that is
                    // already showing.
                    if (!CanMaterialPreview(args.Item2))
                    {
                        return;
                    }
                    SwitchVideoMusicPanel(args.Item2);
                    System.Windows.Point pt = args.Item1;
                    if (m_isTextEditOpened)
                    {
                        // For example, with X = 500 and MaxWidth = 320, the popup opens at X =
                        // 180, clear of the text editor.
                        pt.X -= preview.MaxWidth;
                    }

                    // SwitchVideoMusicPanel has just made preview visible, so the visibility check
                    // inside ShowPreviewWindow passes and the popup is positioned.
                    ShowPreviewWindow(args.Item2, pt);
                }
                else
                {
                    // Hides only when the preview is showing, so a repeated hide message does
                    // nothing.
                    if (preview.Visibility == Visibility.Visible)
                    {
                        this.preview.Visibility = Visibility.Collapsed;
                        this.musicPanel.Visibility = Visibility.Collapsed;
                        gifImage.StopAnimate();
                        HidePreviewWindow();
                    }
                }
            }));
        }

        /// <summary>
        /// Rejects the "None" placeholder for filters and frames, anything not yet downloaded, and
        /// LUT filters. A downloaded "None" music item still passes.
        /// </summary>
        private bool CanMaterialPreview(MaterialModel material)
        {
            if (material.DisplayName == "None")
            {
                if (material._Type == MaterialType.Filter || material._Type == MaterialType.Frame)
                {
                    return false;
                }
            }

            if (!material.IsDownload)
            {
                return false;
            }

            if (IsLUTEffect(material))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For music, the title moves to (16,5) at size 14, the native video host is collapsed and
        /// the animated wave panel is shown. Every other type puts the title back at (0,0), shows
        /// the video host and stops the GIF.
        /// </summary>
        private void SwitchVideoMusicPanel(MaterialModel material)
        {
            System.Drawing.Point point = System.Drawing.Point.Empty;
            if (material._Type == MaterialType.Music)
            {
                point.X = 16;
                point.Y = 5;
                this.txtName.Location = point;
                this.titleHost.FontSize = 14.0f;
                this.WinHost.Visibility = Visibility.Collapsed;
                this.musicPanel.Visibility = Visibility.Visible;
                gifImage.StartAnimate(true);
            }
            else
            {
                point.X = 0;
                point.Y = 0;
                this.txtName.Location = point;
                this.WinHost.Visibility = Visibility.Visible;
                this.musicPanel.Visibility = Visibility.Collapsed;
                gifImage.StopAnimate();
            }

            this.preview.Visibility = Visibility.Visible;
        }

        private void ShowPreviewHelp(Tuple<System.Windows.Point, System.Windows.Visibility, HelpVideoEnum> args)
        {
            Dispatcher.Invoke(new System.Action(() =>
            {
                if (Visibility.Visible == args.Item2)
                {
                    // Help videos always use the video host; the music panel is left as it is.
                    this.WinHost.Visibility = Visibility.Visible;
                    ResetHelpMovie(args.Item3);
                    this.preview.Visibility = Visibility.Visible;
                    System.Windows.Point pt = args.Item1;
                    if (m_isTextEditOpened)
                    {
                        pt.X -= preview.MaxWidth;
                    }

                    SetShowPreview(true, pt);
                }
                else
                {
                    if (preview.Visibility == Visibility.Visible)
                    {
                        // Playback stops before the panel is collapsed and the popup closed.
                        _PreivewContext.Stop();
                        this.preview.Visibility = Visibility.Collapsed;
                        SetShowPreview(false, new System.Windows.Point(0, 0));
                    }
                }
            }));
        }

        private void PreviewContext_PlayProgress(PlayProgressInfo playProgress)
        {
            // Updates only while musicPanel's visibility equals this control's own visibility and
            // the preview is visible.
            if (this.musicPanel.Visibility == this.Visibility
                && this.preview.Visibility == Visibility.Visible)
            {
                // Frame numbers arrive zero-based, so 1 is added. Current 0 of total 249 becomes
                // frames 1 and 250 before FrameUtil formats them.
                var current = FrameUtil.ConvertToString(playProgress.CurrentFrameNo + 1);
                var total = FrameUtil.ConvertToString(playProgress.TotalFrameNo + 1);
                this.progressTextBlock.Text = current + "/" + total;
            }
        }

        private void ShowPreviewWindow(MaterialModel material, System.Windows.Point position)
        {
            this.m_model = material;
            this.txtName.Text = material.DisplayName;
            // The popup is moved only if the preview is visible; the movie is reset either way.
            if (this.preview.Visibility == Visibility.Visible)
            {
                SetShowPreview(true, position);
            }
            this.ResetMovie(material);
        }

        private void HidePreviewWindow()
        {
            // Closes the popup before playback stops.
            SetShowPreview(false, new System.Windows.Point(0, 0));
            this._PreivewContext.Stop();
        }

        private void playPanel_SizeChanged(object sender, System.EventArgs e)
        {

        }

        public void ResetMovie(MaterialModel model)
        {
            _PreivewContext.Display(model);
        }

        private bool IsLUTEffect(MaterialModel material)
        {
            // A LUT effect is a Filter whose Category is exactly "LUT".
            if (material._Type == MaterialType.Filter && material.Category == "LUT")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void ResetHelpMovie(HelpVideoEnum helpVideoEnum)
        {
            // The title defaults to the enum name, except SpeedCurveVideo, which takes its text
            // from the view model.
            this.txtName.Text = helpVideoEnum.ToString();
            if (helpVideoEnum == HelpVideoEnum.SpeedCurveVideo)
            {
                this.txtName.Text = _viewModel.SpeedHelpText;
            }

            // The file name is the enum name plus ".webm", e.g. SpeedCurveVideo.webm under
            // HelpVideoAppPath.
            string path = Path.Combine(PathUtils.HelpVideoAppPath, string.Format("{0}.webm", helpVideoEnum));
            _PreivewContext.Display(path, this.txtName.Text);
        }

        /// <summary>
        /// Turns WinHost's size in device-independent units into pixels. At 144 DPI the scale is
        /// 1.5, so 400x300 becomes 600x450. Each dimension is cut to an integer before scaling.
        /// </summary>
        private System.Windows.Size ConvertDPI()
        {
            var size = new System.Windows.Size(this.WinHost.Width, this.WinHost.Height);

            double dpiX, dpiY;
            ScreenUtil.GetSystemDPI(out dpiX, out dpiY);

            double xScaling = dpiX / 96;
            double yScaling = dpiY / 96;

            int width = Convert.ToInt32(((int)size.Width) * xScaling);
            int height = Convert.ToInt32(((int)size.Height) * yScaling);
            return new System.Windows.Size(width, height);
        }

        /// <summary>
        /// Called once, from the first Loaded event, when playPanel has a handle and WinHost has
        /// its size.
        /// </summary>
        private void PreparePlayer()
        {
            System.Windows.Size size = ConvertDPI();
            int w = (int)size.Width;
            int h = (int)size.Height;

            _PreivewContext.OpenMovie(PlayHandle, w, h);
        }

        private PreviewPlayerVM _viewModel;
        /// <summary>
        /// Native window handle of playPanel as an int; it is set on the first Loaded and passed to
        /// OpenMovie.
        /// </summary>
        private int PlayHandle;
        private MaterialModel m_model;
        private bool m_isTextEditOpened;//是否为文字编辑状态
        /// <summary>
        /// Created in the constructor; it stays null in design mode.
        /// </summary>
        IPreviewContext _PreivewContext;
    }
}
