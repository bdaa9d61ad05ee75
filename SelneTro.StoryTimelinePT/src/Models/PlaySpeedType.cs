/*
 * Wraps a playback speed multiplier and formats it with two decimals and an X suffix, so 1.5 is
 * shown as 1.50X.
 */
namespace SelneTro.StoryTimelinePT.Models
{
    public class PlaySpeedType 
    {
        public PlaySpeedType(double playSpeed)
        {
            PlaySpeed = playSpeed;
        }

        public double PlaySpeed { get; }

        public override string ToString()
        {
            return $"{PlaySpeed:0.00}X";
        }
    }
}
