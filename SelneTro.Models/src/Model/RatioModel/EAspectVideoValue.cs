namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Engine video profiles.
    /// </summary>
    public enum EAspectVideoValue
    {
        atsc_450p_25,
    }
}
