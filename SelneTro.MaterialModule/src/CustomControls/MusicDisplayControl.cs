/*
 * A music item control built in code: a DockPanel holding three buttons and a name text bound to
 * the DataContext's RealData.DisplayName. Each button click raises one of three bubbling routed
 * events. The event carries the item's DataContext as a MaterialModelProxy, so a parent list can
 * handle play, pause and delete for whichever material the item shows.
 */
using System.Windows;
using System.Windows.Controls;
using SelneTro.Models.CustomerListBoxModel;

namespace SelneTro.MaterialModule.CustomControls
{
    /// <summary>
    /// A music item (its DataContext is a <see cref="MaterialModelProxy"/>) with play, pause and delete
    /// buttons, which raise <see cref="OnPlay"/>, <see cref="OnPause"/> and <see cref="OnDelete"/>.
    /// </summary>
    public class MusicDisplayControl : UserControl
    {
        #region Routed events
        /// <summary>
        /// Each event is registered once for the type, with bubbling, so a handler on an ancestor
        /// such as the list catches clicks from every item.
        /// </summary>
        public static readonly RoutedEvent OnPlayEvent = Register(nameof(OnPlay));
        public static readonly RoutedEvent OnPauseEvent = Register(nameof(OnPause));
        public static readonly RoutedEvent OnDeleteEvent = Register(nameof(OnDelete));

        public event RoutedEventHandler OnPlay { add => AddHandler(OnPlayEvent, value); remove => RemoveHandler(OnPlayEvent, value); }
        public event RoutedEventHandler OnPause { add => AddHandler(OnPauseEvent, value); remove => RemoveHandler(OnPauseEvent, value); }
        public event RoutedEventHandler OnDelete { add => AddHandler(OnDeleteEvent, value); remove => RemoveHandler(OnDeleteEvent, value); }

        private static RoutedEvent Register(string name) =>
            EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MusicDisplayControl));
        #endregion

        public MusicDisplayControl()
        {
            var name = new TextBlock();
            // The path is resolved against the control's DataContext, so the text follows whatever
            // proxy the item is bound to.
            name.SetBinding(TextBlock.TextProperty, "RealData.DisplayName");
            var panel = new DockPanel();
            // Right-docked children stack inward from the right edge in the order added, so the
            // play button sits rightmost, then pause, then delete, and the name, added last, fills
            // the rest.
            panel.Children.Add(Button("▶", OnPlayEvent));
            panel.Children.Add(Button("❚❚", OnPauseEvent));
            panel.Children.Add(Button("×", OnDeleteEvent));
            panel.Children.Add(name);
            Content = panel;
        }

        private Button Button(string text, RoutedEvent routedEvent)
        {
            var button = new Button { Content = text };
            DockPanel.SetDock(button, Dock.Right);
            // DataContext is read at click time, so a reused item reports its current material; it
            // is null when the DataContext is not a MaterialModelProxy.
            button.Click += (s, e) => RaiseEvent(new ClipDisplayRoutedEventArgs(routedEvent, DataContext as MaterialModelProxy));
            return button;
        }
    }
}
