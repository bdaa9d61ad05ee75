/*
 * Reports the edit module's state to a callback given at construction: each Show method builds a
 * ModulesStatusEntity and passes it to the callback, and does nothing further when the callback is
 * null.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.Interfaces;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.ModulesStatus
{
    public class EditStatusController : IDisposable
    {
        private Action<ModulesStatusEntity> _modulesStatusEvent = null;
        public EditStatusController(Action<ModulesStatusEntity> modulesStatusEvent)
        {
            _modulesStatusEvent = modulesStatusEvent;
            
        }

        /// <summary>
        /// The two lists are handed over by reference, not copied, as the entity's SelectedContent
        /// and SelectionElementList.
        /// </summary>
        public void ShowEdit(int currentPoint,List<ITimeLineItem> timeLineItems, List<ITimeLineItem> selectionElementList)
        {

            ModulesStatusEntity modulesStatusEntity = new ModulesStatusEntity()
            {
                SelectedContent = timeLineItems,
                SelectionElementList = selectionElementList,
                Status = Models.Model.EnumType.ModulesStatus.EDIT
            };

            _modulesStatusEvent?.Invoke(modulesStatusEntity);
        }

        /// <summary>
        /// Sends an entity with only the status set, leaving both selection lists at their
        /// defaults.
        /// </summary>
        public void ShowNoneEdit()
        {
            ModulesStatusEntity modulesStatusEntity = new ModulesStatusEntity()
            {
                Status = Models.Model.EnumType.ModulesStatus.EDIT
            };

            _modulesStatusEvent?.Invoke(modulesStatusEntity);
        }

        public void Dispose()
        {
        }
    }
}
