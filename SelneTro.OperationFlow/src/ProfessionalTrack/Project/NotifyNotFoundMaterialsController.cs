/*
 * Tells the front end which missing project materials can be fetched again, raising one
 * NotifyNotFoundMaterials event that lists only the entries with an http or https download URL.
 */
using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    internal class NotifyNotFoundMaterialsController
    {
        private readonly ProjectManagementModel _projectModel;
        private readonly List<MaterialModel> _notFoundMaterials;
        private readonly Func<ProfessionalTrackEventEntity, Task> _afterExecCmd;

        public NotifyNotFoundMaterialsController(
            ProjectManagementModel projectModel,
            List<MaterialModel> notFoundMaterials,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            this._projectModel = projectModel;
            this._notFoundMaterials = notFoundMaterials;
            this._afterExecCmd = afterExecCmd;
        }

        public async Task Notify()
        {
            var materials = this._notFoundMaterials?.Where(material =>
            !string.IsNullOrEmpty(material.MaterialDownLoadUrl)
            && (material.MaterialDownLoadUrl.StartsWith("http://")
            || material.MaterialDownLoadUrl.StartsWith("https://"))).ToList();

            // No event is raised when no downloadable material remains.
            if (materials == null || materials.Count == 0)
            {
                return;
            }

            //通知前端素材缺失
            await _afterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.NotifyNotFoundMaterials,
                EventData = materials
            });
        }
    }
}
