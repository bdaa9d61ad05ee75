/*
 * Runs an action on a FrameworkElement right away if it is already loaded, otherwise once on its
 * next Loaded event.
 */
using System;
using System.Windows;

namespace WelteTra
{
    public static class FrameworkElementExtensionMethods
    {
        public static void DoWhenLoaded<T>(this T element, Action<T> action) where T : FrameworkElement
        {
            if (element.IsLoaded)
            {
                action(element);
            }
            else
            {
                // Declared as null first so that the lambda can refer to itself and unsubscribe,
                // which makes the action run only on the first Loaded event.
                RoutedEventHandler loadedHandler = null;
                loadedHandler = (sender, e) =>
                {
                    element.Loaded -= loadedHandler;
                    action(element);
                };
                element.Loaded += loadedHandler;
            }
        }
    }
}
