/*
 * Declares one parameterless method that returns a ProjectInfoEntity.
 */
using SelneTro.Models.OperationFlow.ProfessionalEntity.Project;

namespace SelneTro.PropertyEditModulePT.Service.Project
{
    public interface IProjectService
    {
        ProjectInfoEntity GetProjectInfo();
    }
}
