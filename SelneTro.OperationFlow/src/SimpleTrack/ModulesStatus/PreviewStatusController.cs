/*
 * Reports preview module state to a callback given at construction, sending a PLAY status for
 * preview editing and an INIT status for the player view.
 */
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.ModulesStatus
{
    public class PreviewStatusController : IDisposable
    {
        private Action<ModulesStatusEntity> _modulesStatusEvent = null;
        public PreviewStatusController(Action<ModulesStatusEntity> modulesStatusEvent)
        {
            _modulesStatusEvent = modulesStatusEvent;
        }

        public void ShowPreviewEdit(Func<PlayStatus> funcStatus)
        {
            // Sends nothing while playback is Playing. funcStatus is called once and must not be
            // null, or Invoke throws.
            if(funcStatus.Invoke() == PlayStatus.Playing)
            {
                return;
            }

            var modulesStatusEntity = new ModulesStatusEntity()
            {
                Status = Models.Model.EnumType.ModulesStatus.PLAY
            };
            _modulesStatusEvent?.Invoke(modulesStatusEntity);
        }

        /// <summary>
        /// Sends INIT whatever the current play state is.
        /// </summary>
        public void ShowPreviewPlayer()
        {
            ModulesStatusEntity modulesStatusEntity = new ModulesStatusEntity()
            {
                Status = Models.Model.EnumType.ModulesStatus.INIT
            };

            _modulesStatusEvent?.Invoke(modulesStatusEntity);
        }

        public void Dispose()
        {
        }
    }
}
