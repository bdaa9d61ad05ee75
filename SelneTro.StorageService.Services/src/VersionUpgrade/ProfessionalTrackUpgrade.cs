/*
 * Brings a loaded project model up to the professional-track layout, choosing the work by its
 * version string. A project older than 8.0 with no professional track gets an empty track model,
 * has its Type and Saved flag set, and is then filled by SimpleTrackUpgrade. Any project below 8.8
 * that already has a professional track goes through FilterOrderUpgrade. Every other project is
 * left as is.
 */
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;
using System;

namespace SelneTro.StorageService.Services.VersionUpgrade
{
    internal class ProfessionalTrackUpgrade
    {
        System.Version Version8 = new System.Version(8, 0, 0, 0);
        System.Version Version8_7 = new System.Version(8, 7, 0, 0);
        System.Version Version8_8 = new System.Version(8, 8, 0, 0);

        public void Upgrade(ProjectManagementModel project)
        {
            System.Version projectVersion = new System.Version(project.Version);
            if (projectVersion < Version8 && project.ProfessionalTrack == null)
            {
                if (project.Id.EndsWith("_auto"))
                {
                    project.Id = project.Id.Replace("_auto", "");
                }
                project.ProfessionalTrack = new ProfessionalTrackModel();
                project.Type = "ProfessionalTrack Mode";
                //8.0.0 之前只能通过保存过工程得到草稿文件， 且保存只能是此时的工程，也是保存完成
                project.Saved = !string.IsNullOrEmpty(project.SavePath);

                new SimpleTrackUpgrade().Upgrade(project);
            }
            else 
            {
                // 版本小于8.8的计算
                if (projectVersion < Version8_8 && project.ProfessionalTrack != null)
                {
                    new FilterOrderUpgrade().Upgrade(project);
                }
            }
        }
    }
}
