/*
 * Code-behind for the main editor window. On construction it resolves services, wires MVVM Light
 * messages for closing, new or opened projects and the upgrade prompt, enables file drop,
 * subscribes to project operation events from ApiClient and sets up the first-run guide. Project
 * operation events are moved onto the dispatcher and passed to the timeline, player and property
 * editor instances, except resource checks, which open a check window. Key input is filtered so
 * that Delete stays with hosted WinForms controls and a few playback keys go out as messages. The
 * guide steps shown here use layout callbacks that find controls in the library and timeline
 * visual trees and place holes, tooltips, curved arrows and close buttons from their positions.
 * Closing can be cancelled by MenuView.ClosingCheckProjectSave; otherwise teardown runs in a fixed
 * order: player, media save and closing messages, project process, native processes, project file
 * and then the plugin controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SelneTro.Bll.Services;
using SelneTro.Bridge;
using SelneTro.Config;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.GuideService.Controls;
using SelneTro.GuideService.Interfaces;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Model;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.PlayerModulePT.Views;
using SelneTro.Plugin;
using SelneTro.ProfessionalTrack.DropCenter;
using SelneTro.ProfessionalTrack.Utils;
using SelneTro.ProfessionalTrack.ViewModels;
using SelneTro.UICommon.Dialog;
using SelneTro.UICommon.Helper;
using SelneTro.UICommon.ITF;
using MVVMLight.Messaging;
using Application = System.Windows.Application;
using EnumType = SelneTro.Models.Model.EnumType;
using FlowDirection = System.Windows.FlowDirection;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Window = System.Windows.Window;

namespace SelneTro.ProfessionalTrack.Views
{
    /// <summary>
    /// Mainview.xaml
    /// </summary>
    public partial class MainView : MetroView
    {
        #region  iresHelper
        /// <summary>
        /// These services are resolved from the application container in the constructor. They stay
        /// null when the designer creates the view, because the constructor returns early there.
        /// </summary>
        private ILog _logger = null;
        private IUserOperateData _userOperateData = null;
        private IDialogService _DialogService = null;
        private IFileOpration _fileOpration = null;
        private IShowModalBox _showModalBox = null;
        private IPluginController _pluginController = null;
        /// <summary>
        /// Assigned in InitGuideService at the end of the constructor. The message lambdas
        /// registered before that read this field when they run, not when they are registered.
        /// </summary>
        private IGuideService _guideService;
        protected override Type VMType { get { return typeof(MainVM); } }
        #endregion

        #region private member
        /// <summary>
        /// Lets ShellView_ContentRendered do its start-up work only on the first render of this
        /// window.
        /// </summary>
        private bool isFrist = true;
        /// <summary>
        /// Set once NewProjectCmd has started the guide, so later new projects in the same window
        /// do not restart it.
        /// </summary>
        private bool _isShowUserGuide = false;
        #endregion
        public MainView()
        {
            InitializeComponent();

            // No services exist in the designer, so everything after InitializeComponent is
            // skipped there.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            _logger = Application.Current.GetService<ILog>();
            _userOperateData = Application.Current.GetService<IUserOperateData>();
            _DialogService = Application.Current.GetService<IDialogService>();
            _fileOpration = Application.Current.GetService<IFileOpration>();
            _showModalBox = Application.Current.GetService<IShowModalBox>();
            _pluginController = Application.Current.GetService<IPluginController>();

            // Uses the modal box service resolved just above, so it must come after the GetService
            // calls.
            _showModalBox.SetMainWindow(this);// 设置主窗体
            // The close message goes through Close, so OnClosing can still cancel it and OnClosed
            // still runs the shutdown sequence.
            Messenger.Default.Register<string>(this, EnumType.MessageTokenType.Shell_CloseCommand, s =>
            {
                Close();
            });
            Messenger.Default.Register<AspectRatioModel>(this, EnumType.MessageTokenType.ProjectWindowToMainWindownNewProject, NewProjectCmd);
            Messenger.Default.Register<object>(this, EnumType.MessageTokenType.OpenWalkthroghImportFormPC, o => _guideService.Start());
            // A project opened from the chooser takes the place of the new project the first-run guide is for.
            Messenger.Default.Register<Tuple<string, bool>>(this, EnumType.MessageTokenType.ProjectWindowToMainWindowOpenProjectFile, t =>
            {
                if (!_guideService.IsShowGuide())
                {
                    _guideService.Close();
                }
            });
            Messenger.Default.Register<object>(this, EnumType.MessageTokenType.LimitFeatureUpgradeView, o => new LimitFeatureUpgradeView { Owner = this }.ShowDialog());
            EnableDrop();
            SetProjectOperEvent();
            // PlayerView_Loaded hands this window's DataContext to two guide elements once the
            // player has loaded.
            PlayerView.Loaded += PlayerView_Loaded;
            ContentRendered += ShellView_ContentRendered;

            InitGuideService();
        }

        /// <summary>
        /// PlayerModuleView's webBrowser 是Winformhost,无法响应Delet事件（会响应win32 窗体快捷键）需配置
        /// </summary>
        /// <param name="browserPlugin"></param>
        public static void SetPropertyEditWebBrowser(SelneTro.Plugin.Plugins.ChromiumWebPlugin.ChromiumWebBrowserPlugin browserPlugin)
        {
            // Static, so it can be called without a MainView instance. It only hands the plugin to
            // the edit container.
            PropertyEditModulePT.DiagramCanvasEdit.EditContainer.SetChromiumWebBrowserPlugin(browserPlugin);
        }

        private void InitGuideService()
        {
            //新手教程服务
            _guideService = Application.Current.GetService<IGuideService>();
            // The import step points at the media tab's "+", the filter step at the first of the
            // library's filters: the library shows that tab first.
            _guideService.StepChanged += (s, e) =>
            {
                if ((_guideService.CurrentStep == 1 || _guideService.CurrentStep == 3) && MaterialView.DataContext is MaterialVM materialVM)
                {
                    var categoryType = _guideService.CurrentStep == 1 ? MaterialCategoryType.MediaCategory : MaterialCategoryType.Filter;
                    materialVM.CurrentMaterialItem = materialVM.MaterialItems.First(t => t.ListVM.CategoryType == categoryType);
                }
            };
            // The guide's first three steps are shown here; play (4) and export (5) are shown by
            // the player.
            UserGuideImport.Follow(_guideService, 1, CalcImportLocation);
            UserMaterialGuide.Follow(_guideService, 2, CalcMaterialLocation);
            UseFilterGuide.Follow(_guideService, 3, CalcFilterMaterialLocation);
            // The import step is done once the import from the PC it points at has run; the
            // library's own handler was registered first, so it runs before this one.
            Messenger.Default.Register<string>(this, EnumType.MessageTokenType.ImportFromPCFram, s =>
            {
                if (_guideService.CurrentStep == 1)
                {
                    _guideService.Next();
                }
            });
        }

        /// <summary>
        /// 视频比例修改 + 新建
        /// </summary>
        /// <param name="ratioModel"></param>
        private void NewProjectCmd(AspectRatioModel ratioModel)
        {
            // Starts the guide at most once per window and only when CheckIsGuide allows it. A
            // repeat or a refusal returns without touching the guide.
            if (_isShowUserGuide || !_guideService.CheckIsGuide()) return;

            _isShowUserGuide = true;
            _guideService.Start();
        }

        private void PlayerView_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives these guide elements the window's DataContext, so their bindings resolve
            // against the same object as the rest of the window.
            UseFilterGuide.DataContext = DataContext;
            FilterTrackGuidItem.DataContext = DataContext;
        }

        private void ShellView_ContentRendered(object sender, EventArgs e)
        {
            if (isFrist)
            {
                // Cleared before the work below, so a call that throws does not make this block
                // run again on a later render.
                isFrist = false;
                // 添加Windows当前状态
                DMPService dmpService = new DMPService(_logger,_userOperateData);
                // Records device information through DMPService, using the logger and user
                // operation data service resolved in the constructor.
                dmpService.RecordDeviceInfoSyn();

                // The hook calls OnResizeEnd when a resize of this window ends, and OnResizeEnd
                // reports it as PlayerEndResize.
                ResizeEndHook.AddHook(this, new Action(OnResizeEnd));

                // Started here and cleared again by ExitProgram during shutdown.
                ProjectProcess.Instance.Start();
            }
        }

        private void OnResizeEnd()
        {
            // The payload is an empty string; the message carries no data of its own.
            Messenger.Default.Send("", EnumType.MessageTokenType.PlayerEndResize);
        }

        #region "drag drop file"

        /// <summary>
        /// Enable or disable dropping (via drag and drop)
        /// </summary>
        private void EnableDrop()
        {
            // AllowDrop must be true for the window to raise the drag events wired below.
            this.AllowDrop = true;

            this.DragEnter += ShellView_DragEnter;
            this.DragLeave += ShellView_DragLeave;
            this.Drop += ShellView_Drop;
        }

        private void ShellView_Drop(object sender, DragEventArgs e)
        {
            // All drop handling is delegated to MainViewDrop, which receives the window and the
            // raw event args.
            MainViewDrop.Drop(this, e);
        }

        /// <summary>
        /// Drag enter and leave are wired but do nothing, so drops are not pre-checked during the
        /// drag.
        /// </summary>
        private void ShellView_DragLeave(object sender, DragEventArgs e)
        {
        }

        private void ShellView_DragEnter(object sender, DragEventArgs e)
        {

        }
        #endregion

        // The ViewModel is closed via the 'CloseCommand' (a RoutedCommand)
        protected override void OnClosed(EventArgs e)
        {
            m_logger?.Log(LogType.Info,"closecommand selnetro.",null);
            // Shutdown order: the base close runs, then the player is disposed, then ExitProgram
            // sends the closing messages and stops background work.
            base.OnClosed(e);
            PlayerView.Dispose();

            ExitProgram();

        }

        private void ExitProgram()
        {
            m_logger?.Log(LogType.Info,"closecommand selnetro ExitProgram SaveMediaData_Token.",null);
            // Messenger.Send runs its receivers synchronously. Media data is therefore saved and
            // closing handlers finish before ProjectProcess is cleared and native processes are
            // stopped.
            Messenger.Default.Send(string.Empty, EnumType.MessageTokenType.SaveMediaData_Token);
            m_logger?.Log(LogType.Info,"closecommand selnetro ExitProgram Application_Closing_Token.",null);
            Messenger.Default.Send(string.Empty, EnumType.MessageTokenType.Application_Closing_Token);
            m_logger?.Log(LogType.Info,"closecommand selnetro ExitProgram Stop ProjectProcess.",null);
            ProjectProcess.Instance.Clear();
            m_logger?.Log(LogType.Info,"closecommand selnetro ExitProgram StopAllCppProcess.",null);
            StopAllCppProcess();
            m_logger?.Log(LogType.Info,"closecommand selnetro ExitProgram DeleteProjectFile.",null);
            // The project file is deleted only after the native processes have been asked to stop.
            ApiClient.DeleteProjectFile();

            // The plugin controller is disposed last, after all processes are stopped. The
            // null-conditional skips it when no controller was resolved.
            m_logger?.Log(LogType.Info,"closecommand selnetro ExitProgram Dispose CEF.",null);
            ((IDisposable)_pluginController)?.Dispose();
        }

        void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Close raises OnClosing first, so this command is also subject to the unsaved-project
            // check.
            Close();
        }

        protected override void OnClosing(CancelEventArgs e) {
            // When ClosingCheckProjectSave returns true, the close is cancelled and base.OnClosing
            // is not called. Otherwise the base handler runs normally.
            if (MenuView.ClosingCheckProjectSave(e)) {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }
        #region Professional Track Operate


        public delegate void ProjectOperDelegate(ProfessionalTrackEventEntity projectOper);

        /// <summary>
        /// when props changed ,this method will be called 
        /// </summary>
        private void SetProjectOperEvent() {
            // Registers OnProfessionalTrackEvent as the callback ApiClient uses for project
            // operations.
            ApiClient.SetProjectOperEvent(OnProfessionalTrackEvent);
        }

        private async Task OnProfessionalTrackEvent(ProfessionalTrackEventEntity trackEventEntity)
        {
            // The lambda given to BeginInvoke is async void. Awaiting the dispatcher operation
            // therefore waits only until the lambda reaches its first await, not until every view
            // has handled the event.
            await Application.Current.Dispatcher.BeginInvoke(new Action(
                async () =>
                {
                    // Resource check events go only to the check window. Every other event goes to
                    // the timeline, then the player, then the property editor, and each is skipped
                    // when its Instance is null.
                    if (trackEventEntity.EventType == ProfessionalTrackEventType.ResourcesCheck)
                    {
                        await ShowResourcesCheckWindow(trackEventEntity);
                    }
                    else
                    {
                        //TimeLineView TrackViewModels
                        StoryTimelinePT.Views.TimeLineView.Instance?.OnTrackOperateAction(trackEventEntity);

                        var playerMainView = PlayerModulePT.Views.PlayerMainView.Instance;
                        if (playerMainView != null)
                            await playerMainView.OnProjectOperEvent(trackEventEntity);

                        var propertyEditMainView = PropertyEditModulePT.Views.PropertyEditMainView.Instance;
                        if (propertyEditMainView != null)
                            await propertyEditMainView.OnProjectOperEvent(
                                trackEventEntity);

                    }
                }));
        }

        private async Task ShowResourcesCheckWindow(ProfessionalTrackEventEntity trackEventEntity)
        {
            // Events whose data is not a List<MaterialModel>, including null data, open no window.
            if(trackEventEntity.EventData is List<MaterialModel> data)
            {
                await ResourcesCheckWindow.Show(data);
            }
        }


        private async void playerView_MouseDown(object sender, RoutedEventArgs e)
        {
            // Mouse selection applies only when the player's edit view is an EditContainer and
            // playback is not in the Play state.
            if (PlayerView.EditView is PropertyEditModulePT.DiagramCanvasEdit.EditContainer editView&& PlayerView.PlayStatus!=EnumType.PlayStatus.Play) 
            {
               
                // The click position arrives in OriginalSource as a System.Drawing.Point.
                var point = (System.Drawing.Point)e.OriginalSource;

                editView.SetPlayControlBackGround();
            
                // The background is set at once, while the selection at the clicked coordinates is
                // queued on the dispatcher.
                await Application.Current.Dispatcher.BeginInvoke(new Action(
                    async () => { await editView.SetSelectedOfMouse(point.X, point.Y); })
                );
            }
        }

        #endregion

        public static void StopAllCppProcess() {
            // Asks all native processes to stop through Entry.Instance.CallApi, naming the call
            // only by its Path.
            Entry.Instance.CallApi(new RequestEntity() 
            { 
                Path= "AppStart.StopAllCppProcess"
            });
        }
        
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Winapi)]
        private static extern IntPtr GetFocus();

        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            if (e.Key == Key.Delete) {
                var focus = GetFocus();
                // If the Win32 focus is inside a WinForms control, Delete is marked handled.
                // Neither the base handler nor ForwardToPlayerModule runs, so no WPF handling or
                // forwarding acts on it.
                if (focus != IntPtr.Zero && System.Windows.Forms.Control.FromChildHandle(focus) != null) {
                    e.Handled = true;
                }
                else {
                    base.OnPreviewKeyDown(e);
                    ForwardToPlayerModule(e);
                }
            }
            else {
                base.OnPreviewKeyDown(e);
                ForwardToPlayerModule(e);
            }
        }

        private void ForwardToPlayerModule(KeyEventArgs e) {
            // Keys from buttons, text boxes, WinForms hosts, sliders, combo boxes or the property
            // editor are left to those controls. For example, a space typed in a text box is not
            // also forwarded.
            if (e.OriginalSource is System.Windows.Controls.Button
                || e.OriginalSource is TextBoxBase
                || e.OriginalSource is System.Windows.Forms.Integration.WindowsFormsHost
                || e.OriginalSource is Slider
                || e.OriginalSource is ComboBox
                || e.Source is PropertyEditModulePT.Views.PropertyEditMainView)
                {
                return;
            }
           
            // Only Space, Left, Right and Return are forwarded; all other keys stop here. The
            // key-down event itself is sent under the ProjectInfoKeyUp token.
            if (e.Key == Key.Space 
                || e.Key == Key.Left 
                || e.Key == Key.Right 
                || e.Key == Key.Return)
            {
                Messenger.Default.Send(e, EnumType.MessageTokenType.ProjectInfoKeyUp);
            }
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
        }

        private Point CalcImportLocation(Window parent, FrameworkElement element)
        {
            // Returns the import icon's top-left in parent coordinates, or the origin when the
            // library has no visible BtnImportMedia.
            Point point = new Point(0, 0);

            var item = MaterialView.FindVisualChild<Button>()
                .FirstOrDefault(t => t.Name == "BtnImportMedia" && t.Visibility == Visibility.Visible);
            if (item != null)
            {
                var icon = item.FindVisualChild<Grid>()
                    .FirstOrDefault(t => t.Name == "icon");

                point = icon.TranslatePoint(new Point(0, 0), parent);

                double bottom = point.Y + icon.ActualHeight;

                point = icon.TranslatePoint(new Point(0, 0), parent);

                // The hole over the import button has the icon's size.
                MouseRec.Width = icon.ActualWidth;
                MouseRec.Height = icon.ActualHeight;
                UserGuideImport.MouseElements.Add(new MouseRectInfo() { MouseElement = MouseRec });
                UserGuideImport.MouseElements.Add(new MouseRectInfo() { MouseElement = BtnCloseUserGuid0, RectType = MouseRectType.CroessRectangle });
                // bottom minus point.Y is just the icon height. With a 24-pixel icon, the tooltip
                // top is 131, the close button's top is 136, the arrow's top is 44 and the
                // vertical line ends at 126.
                TooltipText.Margin = new Thickness(10, bottom - point.Y + 107, 0, 0);
                BtnCloseUserGuid0.Margin = new Thickness(173, TooltipText.Margin.Top + 5, 0, 0);

                // Centres the arrow over the tooltip. A 200-wide tooltip and a 20-wide arrow at
                // left 10 give 10 + (200 − 20) / 2 = 100.
                double left = TooltipText.Margin.Left + (TooltipText.Width - ImportArrow.Width) / 2;
                double top = bottom - point.Y + 20;

                ImportArrow.Margin = new Thickness(left, top, 0, 0);

                ImportVerticalLine.Y2 = TooltipText.Margin.Top - 5;

                return point;

            }

            return new Point(0, 0);
        }

        private void CloseUseGuide_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _guideService.Close();
        }

        private Point CalcMaterialLocation(Window parent, FrameworkElement element)
        {
            // point becomes the arrow's start near the library list and sPoint its end near the
            // track header. Either stays at the origin when its control is not found.
            Point point = new Point(0, 0);
            Point sPoint = new Point(0, 0);

            var listBox = MaterialView.FindVisualChild<ListBox>().FirstOrDefault(t => t.Name == "listBox");

            if (listBox != null)
            {
                point = listBox.TranslatePoint(new Point(0, 0), parent);

                MaterialBorder.Margin = new Thickness(point.X, point.Y, 0, 0);
                // The hole over the library list has the list's size, so its items can be added.
                MouseRecMaterial.Width = listBox.ActualWidth;
                MouseRecMaterial.Height = listBox.ActualHeight;

                UserMaterialGuide.MouseElements.Add(new MouseRectInfo() { MouseElement = MouseRecMaterial });
                UserMaterialGuide.MouseElements.Add(new MouseRectInfo() { MouseElement = BtnCloseUserGuid1, RectType = MouseRectType.CroessRectangle });

                // A cached image path, when present, fills both guide images and hides the third
                // until the Videos check below.
                string importImg = _guideService.GetCache("ImportMaterial") as string;
                if (importImg != null)
                {
                    ImportGuidImage.Source = new BitmapImage(new Uri(importImg, UriKind.RelativeOrAbsolute));
                    ImportGuidImage1.Source = new BitmapImage(new Uri(importImg, UriKind.RelativeOrAbsolute));

                    ImportGuidImage2.Visibility = Visibility.Collapsed;
                }

                // Moves the arrow's start 227 right and 96 down from the list's top-left corner.
                point.X += 227;
                point.Y += 96;

                // Inspects the second container (index 1). When its category is Videos, its
                // content grid is snapshotted into ImportGuidImage2.
                var item = listBox.ItemContainerGenerator.ContainerFromIndex(1) as ListBoxItem;
                var model = item?.DataContext as MaterialModelProxy;

                if (model != null)
                {
                    if (model.CategoryName == "Videos")
                    {
                        ImportGuidImage2.Visibility = Visibility.Visible;
                        ImportGuidImage2.Source = null;

                        // The snapshot runs 150 ms later on the UI thread. It looks the list box
                        // and item up again instead of reusing the earlier references.
                        Task.Delay(150).ContinueWith(aa =>
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                  {
                                      listBox = (this.MaterialView.FindVisualChild<ListBox>().FirstOrDefault(t => t.Name == "listBox"));
                                      item = listBox.ItemContainerGenerator.ContainerFromIndex(1) as ListBoxItem;
                                      var grid = item.GetChildrenFindName<Grid>("mediaItemContent");
                                      ImportGuidImage2.Source = grid.CreateImage();


                                  }));
                            }
                        );
                    }
                }
            }

            // The arrow ends 60 right of the track header's right edge and level with its top. The
            // +40 used to place TrackGuidItem is taken back off afterwards.
            var scroll = StoryTimeline.FindVisualChild<ScrollViewer>().FirstOrDefault(t => t.Name == "TrackHeaderScrollViewer");
            if (scroll != null)
            {
                sPoint = scroll.TranslatePoint(new Point(0, 0), parent);
                sPoint.X += scroll.ActualWidth;
                sPoint.Y += 40;

                TrackGuidItem.Margin = new Thickness(sPoint.X, sPoint.Y, 0, 0);
                BtnCloseUserGuid1.Margin = new Thickness(sPoint.X + 230 + 220, sPoint.Y + 10, 0, 0);

                sPoint.X += 60;
                sPoint.Y -= 40;

            }

            PathFigure.StartPoint = point;
            // The control points sit at one third and two thirds of the line from the parent's
            // origin to the end point. An end of (300,120) gives (100,40) and (200,80).
            QuadraticBezier.Point1 = new Point(sPoint.X / 3, sPoint.Y / 3);
            QuadraticBezier.Point2 = new Point(sPoint.X / 3 * 2, sPoint.Y / 3 * 2);
            QuadraticBezier.Point3 = sPoint;


            // The two arrowhead strokes meet at the tip. With a tip at (500,200), the left stroke
            // starts at (489,191) and the right at (505,187).
            MaterialArrowLeft.X1 = sPoint.X - 11;
            MaterialArrowLeft.Y1 = sPoint.Y - 9;
            MaterialArrowLeft.X2 = sPoint.X;
            MaterialArrowLeft.Y2 = sPoint.Y;

            MaterialArrowRight.X1 = sPoint.X + 5;
            MaterialArrowRight.Y1 = sPoint.Y - 13;
            MaterialArrowRight.X2 = sPoint.X;
            MaterialArrowRight.Y2 = sPoint.Y;

            // Always returns the origin; the overlay is placed through the margins and geometry
            // set above.
            return new Point(0, 0);
        }



        private Point CalcFilterMaterialLocation(Window parent, FrameworkElement element)
        {
            // Lays out the filter step like CalcMaterialLocation, but starts from the first item
            // of the filter ListView named listView.
            Point point = new Point(0, 0);
            Point sPoint = new Point(0, 0);

            var listBox = MaterialView.FindVisualChild<ListView>().FirstOrDefault(t => t.Name == "listView");
            if (listBox != null)
            {
                var gridItem = listBox.ItemContainerGenerator.ContainerFromIndex(0);
                if (gridItem != null)
                {
                    var grid = gridItem.FindVisualChild<Grid>().FirstOrDefault();
                    if (grid != null)
                    {
                        point = grid.TranslatePoint(new Point(0, 0), parent);

                        FilterBorder.Margin = new Thickness(point.X, point.Y, 0, 0);
                        // The hole over the first filter has the item's size, so it can be added.
                        MouseRecFilter.Width = grid.ActualWidth;
                        MouseRecFilter.Height = grid.ActualHeight;

                        UseFilterGuide.MouseElements.Add(new MouseRectInfo() { MouseElement = MouseRecFilter });
                        UseFilterGuide.MouseElements.Add(new MouseRectInfo() { MouseElement = BtnCloseUserGuid3, RectType = MouseRectType.CroessRectangle });


                        string importImg = _guideService.GetCache("FilterGuidImage") as string;
                        if (importImg != null)
                        {
                            FilterGuidImage.Source = new BitmapImage(new Uri(importImg, UriKind.RelativeOrAbsolute));
                            FilterGuidImage1.Source = new BitmapImage(new Uri(importImg, UriKind.RelativeOrAbsolute));
                        }

                        // Moves the arrow's start 63 right and 80 down from the first filter
                        // item's top-left corner.
                        point.X += 63;
                        point.Y += 80;
                    }
                }
            }

            var scroll = StoryTimeline.FindVisualChild<ScrollViewer>().FirstOrDefault(t => t.Name == "TrackHeaderScrollViewer");
            if (scroll != null)
            {
                sPoint = scroll.TranslatePoint(new Point(0, 0), parent);
                sPoint.X += scroll.ActualWidth;
                sPoint.Y += 40;

                // Example: a header with its right edge at 400 and its top at 100 gives sPoint
                // (400,140). That places the track guide at (400,102), the close button at
                // (590,210) and the arrow's end at (405,75).
                FilterTrackGuidItem.Margin = new Thickness(sPoint.X, sPoint.Y - 38, 0, 0);
                BtnCloseUserGuid3.Margin = new Thickness(sPoint.X + 190, sPoint.Y + 70, 0, 0);

                sPoint.Y -= 65;

                sPoint.X += 5;

            }

            FilterPathFigure.StartPoint = point;
            FilterQuadraticBezier.Point1 = new Point(sPoint.X / 3, sPoint.Y / 3);
            FilterQuadraticBezier.Point2 = new Point(sPoint.X / 3 * 2, sPoint.Y / 3 * 2);
            FilterQuadraticBezier.Point3 = sPoint;


            FilterArrowLeft.X1 = sPoint.X - 11;
            FilterArrowLeft.Y1 = sPoint.Y - 9;
            FilterArrowLeft.X2 = sPoint.X;
            FilterArrowLeft.Y2 = sPoint.Y;

            FilterArrowRight.X1 = sPoint.X + 5;
            FilterArrowRight.Y1 = sPoint.Y - 13;
            FilterArrowRight.X2 = sPoint.X;
            FilterArrowRight.Y2 = sPoint.Y;

            // Always returns the origin; as in the material step, placement is done through the
            // margins and geometry set above.
            return new Point(0, 0);
        }
    }
}
