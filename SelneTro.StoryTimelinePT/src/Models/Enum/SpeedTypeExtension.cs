/*
 * Maps each SpeedType member to the numeric playback multiplier it stands for.
 */
namespace SelneTro.StoryTimelinePT.Models.Enum;

public static class SpeedTypeExtension
{
    /// <summary>
    /// 速度类型转换为值
    /// </summary>
    /// <param name="speedType"></param>
    /// <returns></returns>
    public static double GetSpeedTypeValue(this SpeedType speedType)
    {
        // Any member not listed, including integers cast to SpeedType outside the declared set,
        // falls back to 1, the same as X0100.
        return speedType switch
        {
            SpeedType.X0001 => 0.01,
            SpeedType.X0005 => 0.05,
            SpeedType.X0010 => 0.1,
            SpeedType.X0025 => 0.25,
            SpeedType.X0050 => 0.5,
            SpeedType.X0100 => 1,
            SpeedType.X0200 => 2,
            SpeedType.X0400 => 4,
            SpeedType.X0800 => 8,
            SpeedType.X2000 => 20,
            SpeedType.X5000 => 50,
            _ => 1
        };
    }
}
