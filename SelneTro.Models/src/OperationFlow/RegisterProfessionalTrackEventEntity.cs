using System.Threading.Tasks;
using System;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Registers the listener of professional timeline events.
    /// </summary>
    public class RegisterProfessionalTrackEventEntity
    {
        public Func<ProfessionalTrackEventEntity, Task> OnTrackEvent { get; set; }
    }
}
