/*
 * Runs an action on the application's UI thread. It calls the action directly when already there;
 * otherwise it blocks on Dispatcher.Invoke until the action finishes. A null action is ignored.
 */
namespace SelneTro.TemplateModulePT.Helper
{
    using System;

    internal class UiThreadHelper
    {
        public static void CheckUiAccessExec(Action func)
        {
            if (!System.Windows.Application.Current.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    () => { func?.Invoke(); });
            }
            else
            {
                func?.Invoke();
            }
        }
    }
}
