using System.Windows;
using System.Windows.Controls;

namespace WelteTra.Views
{
    /// <summary>
    /// A message shown as the content of a dialog of the dialog service.
    /// </summary>
    public class InfoMessageView : TextBlock
    {
        #region Constructor
        public InfoMessageView(string message)
        {
            Text = message;
            TextWrapping = TextWrapping.Wrap;
            MaxWidth = 420;
        }
        #endregion
    }
}
