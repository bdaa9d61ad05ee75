namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// Range of the brightness/saturation/contrast sliders.
    /// </summary>
    public static class BscUtil
    {
        public static int BscMax { get; set; } = 100;
        public static int BscMin { get; set; } = -100;
    }
}
