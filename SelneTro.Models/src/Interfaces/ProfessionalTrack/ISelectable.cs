namespace SelneTro.Models.Interfaces.ProfessionalTrack
{
    /// <summary>
    /// A selectable item of the professional timeline.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
