/*
 * Bundles the materials added in one request by kind. Media, audio, animation and text each carry
 * a list placed on a track at a time; effect, filter and motion each carry one material for a
 * track or clip. DragAdd marks an add made by dragging.
 */
namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Materials added by kind (media, audio, text, effects, transition).
    /// </summary>
    public class MaterialsAddEntity
    {
        public bool DragAdd { get; set; }
        public MaterialAddEntity Media { get; set; }
        public MaterialAddEntity Audio { get; set; }
        public MaterialAddEntity Animation { get; set; }
        public EffectMaterialAddEntity Effect { get; set; }
        public EffectMaterialAddEntity Filter { get; set; }
        public EffectMaterialAddEntity Motion { get; set; }
        public MaterialAddEntity Text { get; set; }
        public TransMaterialAddEntity Trans { get; set; }
    }
}
