/*
 * Defers an action on a WPF element until it is loaded: the action runs at once if IsLoaded is
 * already true, and otherwise on the first Loaded event.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace WelteTra.Modules.MenuModule.Behavior
{
    public static class ImageBehaviorExtensionMethods
    {
        public static void DoWhenLoaded<T>(this T element, Action<T> action) where T : FrameworkElement
        {
            if (element.IsLoaded)
                action(element);
            else
            {
                // The handler is declared as null first so the lambda can refer to it and
                // unsubscribe itself, which makes the action run only once.
                RoutedEventHandler handler = null;
                handler = (sender, e) =>
                {
                    element.Loaded -= handler;
                    action(element);
                };
                element.Loaded += handler;
            }
        }
    }
}
