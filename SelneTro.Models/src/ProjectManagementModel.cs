using System;
using System.Collections.Generic;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;

namespace SelneTro.Models
{
    /// <summary>
    /// A project: where it is saved, its materials, its tracks and its save state.
    /// </summary>
    public class ProjectManagementModel
    {
        public ProjectManagementModel(AspectRatioModel aspectRatio)
        {
            AspectRatio = aspectRatio;
            Id = Guid.NewGuid().ToString();
            CreationTime = DateTime.Now;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        public string SavePath { get; set; }
        public string AutoSaveDirectory { get; set; }
        public string AutoSaveName { get; set; }
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Preview image of the project.
        /// </summary>
        public string DisplayImg { get; set; }
        public AspectRatioModel AspectRatio { get; set; }
        public bool Changed { get; set; }
        public bool Saved { get; set; }
        public bool AutoSaved { get; set; }
        public List<MaterialModel> MaterialModelList { get; set; } = new List<MaterialModel>();
        /// <summary>
        /// Tracks of the professional editing mode.
        /// </summary>
        public ProfessionalTrackModel ProfessionalTrack { get; set; }
        /// <summary>
        /// Timeline of the simple editing mode.
        /// </summary>
        public OperationLogs _OperationLogs { get; set; } = new OperationLogs();
    }
}
