namespace SelneTro.GAService.Models.Project
{
    /// <summary>Analytics event MenuOpenProject.</summary>
    public class MenuOpenProject { }

    /// <summary>Analytics event OpenprojectModel.</summary>
    public class OpenprojectModel { }

    /// <summary>Analytics event SaveprojectModel.</summary>
    public class SaveprojectModel { }

    /// <summary>Analytics event ProjectUseMediaModel.</summary>
    public class ProjectUseMediaModel
    {
        public ProjectUseMediaModel(string projectId) { ProjectId = projectId; }

        public string ProjectId { get; }
    }

    /// <summary>Analytics event TimelinesnapGaModel.</summary>
    public class TimelinesnapGaModel
    {
        public TimelinesnapGaModel(bool isSnap) { IsSnap = isSnap; }

        public bool IsSnap { get; }
    }
}
