/*
 * Refreshes the missing-file flag for a project's imported media. Video-typed entries go to the
 * image marker when their category is Pictures and to the video marker otherwise, and audio
 * entries go to the audio marker. Other types keep their current IsNotFound, and a null list does
 * nothing.
 */
using SelneTro.Models.Model.ProjectManagementModel;
using System.Collections.Generic;
using SelneTro.Common.Utls;
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound
{
    class ProjectImportListMark
    {
        private List<MaterialModel> _materials;
        public ProjectImportListMark(List<MaterialModel> materials)
        {
            _materials = materials;
        }

        public void Mark()
        {
            if (_materials == null)
                return;

            foreach (var m in _materials)
            {
                if (m._Type == MaterialType.Video)
                {
                    // Pictures share the Video material type here, so Category decides which
                    // marker runs.
                    if (m.Category == MediaType.Pictures)
                    {
                        new ImportResource.ImportImageMark(m).Mark();
                    }
                    else
                    {
                        new ImportResource.ImportVideoMark(m).Mark();
                    }
                    
                }

                if (m._Type == MaterialType.Audio)
                {
                    new ImportResource.ImportAudioMark(m).Mark();
                }
            }


        }
    }
}
