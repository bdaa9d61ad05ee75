namespace SelneTro.RatioService
{
    /// <summary>
    /// Creates the <see cref="IResolutionConverter"/>.
    /// </summary>
    public static class ResolutionConverterFactory
    {
        public static IResolutionConverter CreateInstance()
        {
            return new ResolutionConverter();
        }
    }
}
