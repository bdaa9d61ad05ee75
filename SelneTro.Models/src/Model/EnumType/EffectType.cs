namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Kinds of effect material.
    /// </summary>
    public enum EffectType
    {
        Image,
    }
}
