/*
 * Code-behind for a popup-style preview control that plays materials and help videos in a hosted
 * window. It listens on the messenger for material-preview and help-preview requests, each
 * carrying a screen point and a visibility. It handles them on the UI thread by switching between
 * the video host and a music panel with an animated GIF, placing the popup and asking a
 * PreviewContext to play or stop. The player is opened once, on the first Loaded event, with the
 * host window's handle and its DPI-scaled size. Playback progress is shown as current/total
 * frames.
 */
using SelneTro.Common.Utls;
using SelneTro.Controls.GifImage;
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.MVVM;
using SelneTro.PlayerModule.PreviewModule;
using SelneTro.UICommon.Behaviors;
using MVVMLight.Messaging;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.PlayerModule.PreviewModule
{
    public partial class PreviewPlayer : View
    {
        /// <summary>
        /// Native handle of playPanel, read on first load and passed to OpenMovie.
        /// </summary>
        private int PlayHandle;
        MaterialModel m_model = null;
        /// <summary>
        /// Set from the "IsTextEditMsg" message; while it is true, preview positions are shifted
        /// left by preview.MaxWidth.
        /// </summary>
        bool m_isTextEditOpened = false;

        object _lock = new object();
        /// <summary>
        /// Guards the Loaded handler so the player is opened only once, since Loaded fires again
        /// whenever the control is re-added to the visual tree.
        /// </summary>
        bool isFirst = true;
        IPreviewContext _PreivewContext;

        GifImage gifImage;
        public PreviewPlayer()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // In the designer, no GIF, context or messenger registration is created.
                return;
            }
            string imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images\\sonicwave.gif");
            gifImage = new GifImage(imagePath);
            gifImage.StopAnimate();
            // Inserted at index 0 so the GIF is drawn beneath the music grid's other children.
            this.musicContentGrid.Children.Insert(0, gifImage);

            // Subscribed through the concrete PreviewContext type, where PlayProgress is declared,
            // before being stored as IPreviewContext.
            var _PreivewContext = new PreviewContext();
            _PreivewContext.PlayProgress += _PreivewContext_PlayProgress;
            this._PreivewContext = _PreivewContext; 

            this.Loaded += (s, e) =>
            {
                if (isFirst == false) return;
                isFirst = false;
                this.PlayHandle = this.playPanel.Handle.ToInt32();
                PreparePlayer();
            };            

            Messenger.Default.Register<bool>(this, "IsTextEditMsg", (args) =>
            {
                m_isTextEditOpened = args;
            });


            // Material and help requests arrive as tuples of position, payload and visibility.
            // Both handlers marshal onto the UI thread with Dispatcher.Invoke.
            Messenger.Default.Register<Tuple<Point, MaterialModel, Visibility>>(this, MessageTokenType.MaterialPreview, ShowMaterialPreview);
            Messenger.Default.Register<Tuple<Point, Visibility, HelpVideoEnum>>(this, MessageTokenType.HelpPreview, ShowPreviewHelp);
        }



        #region Callback

        private void ShowMaterialPreview(Tuple<Point, MaterialModel, Visibility> args)
        {
            this.Dispatcher.Invoke(() =>
            {
                if(args.Item3 == Visibility.Visible)
                {
                    // A rejected material leaves any preview already on screen as it is.
                    if(!CanMaterialPreview(args.Item2))
                    {
                        return;
                    }
                    // The right panel is made visible before positioning, which ShowPreviewWindow
                    // relies on to open the popup.
                    SwitchVideoMusicPanel(args.Item2);
                    var point = args.Item1;
                    //此处很有可能会调整文本编辑窗的宽度，避免显示窗口进来后，调整后的文本编辑窗宽度变小，所以先向左移动显示窗口一个文本编辑窗的长度，等文本编辑窗缩小后预览窗口自动归位
                    if (m_isTextEditOpened)
                    {
                        point.X -= this.preview.MaxWidth;
                    }

                    ShowPreviewWindow(args.Item2, point);
                }
                else
                {
                    // Hiding is ignored when the preview isn't visible, so repeated hide messages
                    // do nothing.
                    if (this.preview.Visibility == Visibility.Visible)
                    {
                        this.preview.Visibility = Visibility.Collapsed;
                        //Music
                        this.musicPanel.Visibility = Visibility.Collapsed;
                        this.gifImage.StopAnimate();
                        HidePreviewWindow();
                    }
                }
            });
        }
        /// <summary>
        /// Rejects "None" effects and motions, materials that are not downloaded, and LUT effects.
        /// A "None" material of any other type still passes if it is downloaded.
        /// </summary>
        private bool CanMaterialPreview(MaterialModel material)
        {
            if(material.DisplayName == "None")
            {
                if(material._Type == MaterialType.Effect || material._Type == MaterialType.Motion)
                {
                    return false;
                }
            }
            if(!material.IsDownload)
            {
                return false;
            }
            if(IsLUTEffect(material))
            {
                return false;
            }
            return true;
        }
        void SwitchVideoMusicPanel(MaterialModel material)
        {
            //Play face
            var pt = System.Drawing.Point.Empty;
            // Recorded voice shows the music panel with the animated GIF and an offset, 14-point
            // title instead of the video host. Every other type shows the video host and stops the
            // GIF.
            if (material._Type == MaterialType.RecordVoice)
            {
                pt.X = 16;
                pt.Y = 5;
                txtName.Location = pt;
                this.titleHost.FontSize = 14;
                this.WinHost.Visibility = Visibility.Collapsed;
                this.musicPanel.Visibility = Visibility.Visible;
                this.gifImage.StartAnimate(true);
            }
            else
            {
                pt.X = 0;
                pt.Y = 0;
                txtName.Location = pt;
                this.WinHost.Visibility = Visibility.Visible;
                this.musicPanel.Visibility = Visibility.Collapsed;
                this.gifImage.StopAnimate();
            }
            preview.Visibility = Visibility.Visible;
        }
        private void ShowPreviewHelp(Tuple<Point, Visibility, HelpVideoEnum> args)
        {
            this.Dispatcher.Invoke(() =>
            {
                if(args.Item2 == Visibility.Visible)
                {
                    // Help videos always use the video host; the music panel is not changed here.
                    this.WinHost.Visibility = Visibility.Visible;
                    ResetHelpMovie(args.Item3);
                    preview.Visibility = Visibility.Visible;
                    var point = args.Item1;
                    //此处很有可能会调整文本编辑窗的宽度，避免显示窗口进来后，调整后的文本编辑窗宽度变小，所以先向左移动显示窗口一个文本编辑窗的长度，等文本编辑窗缩小后预览窗口自动归位
                    if (m_isTextEditOpened)
                    {
                        point.X -= this.preview.MaxWidth;
                    }
                    SetShowPreview(true, point);
                }
                else
                {
                    if (this.preview.Visibility == Visibility.Visible)
                    {
                        // Playback is stopped before the preview is collapsed and the popup
                        // closed.
                        this._PreivewContext.Stop();
                        this.preview.Visibility = Visibility.Collapsed;
                        SetShowPreview(false, new Point(0, 0));
                    }
                }
            });
        }

        #endregion

        #region mothed1
        private void _PreivewContext_PlayProgress(Models.Model.PlayProgressInfo playProgress)
        {
            // Progress is shown only while the music panel's visibility equals this control's own
            // and the preview is visible; otherwise the update is dropped.
            if (this.musicPanel.Visibility != this.Visibility || this.preview.Visibility != Visibility.Visible)
            {
                return;
            }
            // Both numbers get +1 before FrameUtil formats them; for example, CurrentFrameNo 0 and
            // TotalFrameNo 99 are passed as 1 and 100.
            string currentFrame = SelneTro.Common.Utls.FrameUtil.ConvertToString(playProgress.CurrentFrameNo + 1);
            string totalFrame = SelneTro.Common.Utls.FrameUtil.ConvertToString(playProgress.TotalFrameNo + 1);

            this.progressTextBlock.Text = currentFrame + "/" + totalFrame;
        }
        bool IsLUTEffect(MaterialModel material)
        {
            if(material._Type == MaterialType.Effect && material.Category == "LUT")
            {
                return true;
            }
            return false;
        }
        private void ShowPreviewWindow(MaterialModel material, Point position)
        {
            m_model = material;
            this.txtName.Text = material.DisplayName;
            // Opens or moves the popup before playback starts; playback is started even if this
            // branch is skipped.
            if (preview.Visibility == Visibility.Visible)
            {
                SetShowPreview(true, position);
            }
            ResetMovie(material);
        }
        private void HidePreviewWindow()
        {
            SetShowPreview(false, new Point(0, 0));
            // The popup is closed first, then the player is reset.
            _PreivewContext.Stop();
        }
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// AddOwner reuses Popup's IsOpen, HorizontalOffset and VerticalOffset definitions, with
        /// their defaults, for this control instead of registering new properties.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            System.Windows.Controls.Primitives.Popup.IsOpenProperty.AddOwner(typeof(PreviewPlayer));

        public static readonly DependencyProperty HorizontalOffsetProperty =
            System.Windows.Controls.Primitives.Popup.HorizontalOffsetProperty.AddOwner(typeof(PreviewPlayer));

        public static readonly DependencyProperty VerticalOffsetProperty =
            System.Windows.Controls.Primitives.Popup.VerticalOffsetProperty.AddOwner(typeof(PreviewPlayer));


        /// <summary>
        /// Hiding passes (0, 0), so the offsets are reset whenever the popup closes.
        /// </summary>
        private void SetShowPreview(bool visible, Point point)
        {
            this.IsOpen = visible;
            this.HorizontalOffset = point.X;
            this.VerticalOffset = point.Y;
        }


        private void PreparePlayer()
        {
            var size = ConvertDPI();
            int width = (int)size.Width;
            int height = (int)size.Height;
            _PreivewContext.OpenMovie(PlayHandle, width, height);
        }
        /// <summary>
        /// Converts the host's size from 96-DPI units to pixels. A 320x180 host at 144 DPI gives
        /// ratio 1.5 and a size of 480x270. The size is truncated to int before scaling, and the
        /// product is rounded by Convert.ToInt32.
        /// </summary>
        private System.Windows.Size ConvertDPI()
        {
            var size = new System.Windows.Size(this.WinHost.Width, this.WinHost.Height);
            double dpix, dpiy;

            ScreenUtil.GetSystemDPI(out dpix, out dpiy);

            double ratioX = dpix / 96.0;
            double ratioY = dpiy / 96.0;
            int width = Convert.ToInt32((int)size.Width * ratioX);
            int height = Convert.ToInt32((int)size.Height * ratioY);

            return new System.Windows.Size(width, height);
        }
        /// <summary>
        /// Plays a material without touching the popup, title or panels.
        /// </summary>
        public void ResetMovie(MaterialModel model)
        {
            _PreivewContext.Display(model);
        }

        private void ResetHelpMovie(HelpVideoEnum helpVideoEnum)
        {
            this.txtName.Text = helpVideoEnum.ToString();
            if (helpVideoEnum == HelpVideoEnum.Speed)
            {
                this.txtName.Text = "Speed - adjust the speed of the selected media.";
            }
            // Help videos are looked up as the enum name plus ".webm" in the help-video folder,
            // and the title text set above is passed as the display name.
            string movieName = Path.Combine(PathUtils.HelpVideoAppPath, string.Format("{0}.webm", helpVideoEnum.ToString()));

            _PreivewContext.Display(movieName, this.txtName.Text);
        }
        #endregion

        private void playPanel_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}
