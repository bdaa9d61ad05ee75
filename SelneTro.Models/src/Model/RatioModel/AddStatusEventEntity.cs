using System;
using SelneTro.Models.OperationFlow;

namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Registers a listener for the status of a module.
    /// </summary>
    public class AddStatusEventEntity
    {
        public string Modules { get; set; }
        public Action<ModulesStatusEntity> ModulesEvent { get; set; }
    }
}
