/*
 * Adds an attached Command property that runs an ICommand when a control is double-clicked.
 * Setting the property hooks the control's PreviewMouseDoubleClick. The handler reads the command
 * back from that same control each time the event fires, so a new value takes effect without
 * hooking again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelteTra.Utils
{
    public class ControlDoubleClick : DependencyObject
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ControlDoubleClick), new PropertyMetadata(OnCommandChanged));

        public static ICommand GetCommand(Control target)
        {
            return (ICommand)target.GetValue(CommandProperty);
        }

        public static void SetCommand(Control target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }

        private static void Element_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var command = GetCommand(sender as Control);
            // The command may be unset; the event is marked handled only when the command
            // actually runs.
            if (command != null && command.CanExecute(null))
            {
                // CanExecute and Execute both get a null parameter, so the command cannot depend
                // on one.
                command.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription, however often the
        /// value changes. Setting the command to null leaves the handler attached, but it then does
        /// nothing.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Control).PreviewMouseDoubleClick -= Element_PreviewMouseDoubleClick;

            (d as Control).PreviewMouseDoubleClick += Element_PreviewMouseDoubleClick;
        }
    }
}
