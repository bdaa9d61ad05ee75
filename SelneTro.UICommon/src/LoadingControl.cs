using System.Windows;
using System.Windows.Controls;

namespace SelneTro.UICommon
{
    /// <summary>
    /// A busy indicator: a running bar in the middle of the area it covers.
    /// </summary>
    public class LoadingControl : UserControl
    {
        public LoadingControl()
        {
            IsHitTestVisible = false;
            Content = new ProgressBar
            {
                IsIndeterminate = true,
                Width = 120,
                Height = 6,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
