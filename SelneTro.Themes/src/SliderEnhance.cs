using System.Windows.Controls;

namespace SelneTro.Themes
{
    /// <summary>
    /// The property panels' slider; key handlers tell it apart from the player's shortcuts by its type.
    /// </summary>
    public class SliderEnhance : Slider
    {
    }
}
