using System;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Registers the listener of material library events.
    /// </summary>
    public class SetMaterialEventEntity
    {
        public Action<MaterialEventEntity> MaterialEvent { get; set; }
    }
}
