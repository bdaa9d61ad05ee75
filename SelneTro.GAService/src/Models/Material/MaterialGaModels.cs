/*
 * Defines analytics event payloads for material actions. Some are empty markers whose type alone
 * names the event; the others take one value in the constructor and expose it through a get-only
 * property, so an instance cannot change once built.
 */
namespace SelneTro.GAService.Models.Material
{
    /// <summary>Analytics event BasicApplyToAllGaModel.</summary>
    public class BasicApplyToAllGaModel { }

    /// <summary>Analytics event Effectapplytoall.</summary>
    public class Effectapplytoall { }

    /// <summary>Analytics event MaterialFullTrimModel.</summary>
    public class MaterialFullTrimModel { }

    /// <summary>Analytics event MaterialReverseModel.</summary>
    public class MaterialReverseModel
    {
        /// <summary>
        /// isReverse is stored as given; with no setter, the flag stays fixed for the life of the
        /// event.
        /// </summary>
        public MaterialReverseModel(bool isReverse) { IsReverse = isReverse; }

        public bool IsReverse { get; }
    }

    /// <summary>Analytics event MaterialSearch.</summary>
    public class MaterialSearch { }

    /// <summary>Analytics event MaterialSort.</summary>
    public class MaterialSort
    {
        /// <summary>
        /// sortBy is kept as passed, null included; nothing checks it against a set of sort keys.
        /// </summary>
        public MaterialSort(string sortBy) { SortBy = sortBy; }

        public string SortBy { get; }
    }

    /// <summary>Analytics event MaterialSpeedModel.</summary>
    public class MaterialSpeedModel
    {
        /// <summary>
        /// Only fast versus not fast is recorded; no speed factor travels with the event.
        /// </summary>
        public MaterialSpeedModel(bool isFast) { IsFast = isFast; }

        public bool IsFast { get; }
    }

    /// <summary>Analytics event MaterialSplitModel.</summary>
    public class MaterialSplitModel { }

    /// <summary>Analytics event MaterialTrimModel.</summary>
    public class MaterialTrimModel { }

    /// <summary>Analytics event UserAnimationMaterial.</summary>
    public class UserAnimationMaterial
    {
        /// <summary>
        /// Each User* event below shares this shape: one name string, stored without any check.
        /// </summary>
        public UserAnimationMaterial(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>Analytics event UserAudioMaterial.</summary>
    public class UserAudioMaterial
    {
        /// <summary>
        /// Same single-name payload as UserAnimationMaterial, for audio.
        /// </summary>
        public UserAudioMaterial(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>Analytics event UserEffectMaterial.</summary>
    public class UserEffectMaterial
    {
        public UserEffectMaterial(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>Analytics event UserFilterMaterial.</summary>
    public class UserFilterMaterial
    {
        /// <summary>
        /// Same single-name payload, for filters.
        /// </summary>
        public UserFilterMaterial(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>Analytics event UserMotionMaterial.</summary>
    public class UserMotionMaterial
    {
        public UserMotionMaterial(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>Analytics event UserTextMaterial.</summary>
    public class UserTextMaterial
    {
        public UserTextMaterial(string name) { Name = name; }

        public string Name { get; }
    }

    /// <summary>Analytics event UserTransitionsMaterial.</summary>
    public class UserTransitionsMaterial
    {
        /// <summary>
        /// Same single-name payload, for transitions.
        /// </summary>
        public UserTransitionsMaterial(string name) { Name = name; }

        public string Name { get; }
    }
}
