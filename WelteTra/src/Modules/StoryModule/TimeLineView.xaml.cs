/*
 * Code-behind for the timeline view, which shows a delayed help-video preview while the mouse
 * rests on the speed menu. On mouse enter the view records that the mouse is over the menu and
 * hands the menu's bottom-right screen point to an EventQueue built with a delay of 1000. The
 * queue's callback sends a ShowHelpVideoToken message only if the mouse is still over the menu.
 * Leaving or pressing the menu clears the queue, resets the flag and sends a Collapsed message to
 * hide the preview. Presses on the zoom slider are recorded through the analytics service that is
 * fetched on first load.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Track;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.MVVM;
using MVVMLight.Messaging;

namespace WelteTra.Modules.StoryModule
{
    /// <summary>
    /// Interaction logic for TimelineView.xaml
    /// </summary>
    public partial class TimeLineView : SelneTro.MVVM.View
    {
        #region 私有变量

        private readonly int m_delay = 1000;
        private EventQueue m_previewEventQueue;
        /// <summary>
        /// The UI mouse handlers write this flag and PreviewHandler reads it, so it decides whether
        /// a queued preview is still shown.
        /// </summary>
        private volatile bool m_isMouseOver;
        private IGAService _gAService;

        #endregion

        #region 实现父类中的抽象属性或方法

        protected override Type VMType
        {
            get
            {
                return typeof (TimeLineVM);
            }
        }

        #endregion

        public TimeLineView()
        {
            InitializeComponent();

            this.timeLineControl.RegisterCommand(typeof(TimeLineView));
            this.Loaded += new RoutedEventHandler(TimeLineView_Loaded);
            m_previewEventQueue = new EventQueue(PreviewHandler, m_delay);
        }

        /// <summary>
        /// Makes the service lookup run only on the first Loaded event.
        /// </summary>
        private bool isFirst = true;

        private void TimeLineView_Loaded(object sender, RoutedEventArgs e)
        {
            // At design time no service is looked up, so _gAService stays null and
            // ZoomSlider_MouseDown records nothing.
            bool isInDesignMode = DesignerProperties.GetIsInDesignMode(this);
            if (!isInDesignMode)
            {
                if (isFirst)
                {
                    isFirst = false;

                    _gAService = Application.Current.GetService<IGAService>();
                }
            }

            this.speedMnu.MouseEnter += SpeedMnu_MouseEnter;
            this.speedMnu.MouseLeave += SpeedMnu_MouseLeave;
            this.speedMnu.PreviewMouseDown += SpeedMnu_MouseDown;
        }

        private void PreviewHandler(object sender, object arg2)
        {
            if (m_isMouseOver)
            {
                // Only tuples of this exact shape, as built by SpeedMnu_MouseEnter, are forwarded;
                // anything else is ignored.
                var agrs = arg2 as Tuple<Point, Visibility, HelpVideoEnum>;
                if (agrs == null)
                {
                    return;
                }

                // Dispatcher.Invoke runs the send on the view's UI thread and blocks until it
                // completes.
                this.Dispatcher.Invoke(() =>
                {
                    Messenger.Default.Send(Tuple.Create(agrs.Item1, agrs.Item2, agrs.Item3),
                        MessageTokenType.ShowHelpVideoToken);
                });
            }
        }

        private void SpeedMnu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing first stops a pending preview from firing after the click.
            m_previewEventQueue.Clear();
            m_isMouseOver = false;
            Messenger.Default.Send(Tuple.Create(new Point(), Visibility.Collapsed, HelpVideoEnum.SpeedPreview),
                MessageTokenType.ShowHelpVideoToken);
        }
        private void ZoomSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _gAService?.RecordBehavior(new UseZoomtimeline());
        }
        private void SpeedMnu_MouseLeave(object sender, MouseEventArgs e)
        {
            m_previewEventQueue.Clear();
            m_isMouseOver = false;
            Messenger.Default.Send(Tuple.Create(new Point(), Visibility.Collapsed, HelpVideoEnum.SpeedPreview),
                MessageTokenType.ShowHelpVideoToken);
        }

        private void SpeedMnu_MouseEnter(object sender, MouseEventArgs e)
        {
            m_isMouseOver = true;
            // The bottom-right corner of the menu in screen coordinates, passed along as the
            // preview position.
            var point = speedMnu.PointToScreen(new Point(speedMnu.ActualWidth, speedMnu.ActualHeight));
            m_previewEventQueue.OnHandler(e,
                Tuple.Create(point, Visibility.Visible, HelpVideoEnum.SpeedPreview));
        }

        private void splitBtn_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        internal void RestoreStatus()
        {
        }
    }
}
