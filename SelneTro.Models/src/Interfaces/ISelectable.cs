namespace SelneTro.Models.Interfaces
{
    /// <summary>
    /// A timeline item that keeps the selection of its related items in step.
    /// </summary>
    public interface ISelectable
    {
        void UpdateSelectedReleation();
    }
}
