using System.Windows;

namespace WelteTra.Views
{
    /// <summary>
    /// The start-up ad window; closed when the project chooser opens. The ad service stand-in has no ad,
    /// so it is never opened.
    /// </summary>
    public class AdvertView : Window
    {
    }
}
