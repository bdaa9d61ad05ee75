namespace SelneTro.GAService.Models.Project
{
    /// <summary>Analytics event PopupOpenProject: a project opened from the project chooser.</summary>
    public class PopupOpenProject { }

    /// <summary>Analytics event PopupAspectRatioModel: a new project made from the project chooser with this ratio ("16:9").</summary>
    public class PopupAspectRatioModel
    {
        public PopupAspectRatioModel(string aspectRatio) { AspectRatio = aspectRatio; }

        public string AspectRatio { get; }
    }

    /// <summary>Analytics event AdActionBtnClick: the ad of the project chooser shown or hidden.</summary>
    public class AdActionBtnClick
    {
        public AdActionBtnClick(bool isPromotion) { IsPromotion = isPromotion; }

        public bool IsPromotion { get; }
    }
}
