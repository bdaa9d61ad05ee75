/*
 * Fetches project info from the bridge with a single request that carries no data, and returns it
 * only when the response data is a ProjectInfoEntity.
 */
using SelneTro.Bridge;
using SelneTro.LogFactory;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Project;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Video;
using Newtonsoft.Json;

namespace SelneTro.PropertyEditModulePT.Service.Project.Impl
{
    internal class ProjectService : IProjectService
    {
        /// <summary>
        /// 获取工程信息
        /// </summary>
        /// <returns></returns>
        public ProjectInfoEntity GetProjectInfo()
        {

            RequestEntity requestEntity = new RequestEntity
            {
                Path = "PTProject.GetProjectInfo"
            };

            ResponseEntity responseEntity = Entry.Instance.CallApi(requestEntity);
            // Unlike the other services, nothing here catches exceptions. Data that is null or of
            // another type yields null.
            if (responseEntity.Data is ProjectInfoEntity projectInfoPnEntity)
            {
                return projectInfoPnEntity;
            }

            return null;
        }
    }
}
