namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Removes the status listener of a module.
    /// </summary>
    public class RemoveStatusEventEntity
    {
        public string Modules { get; set; }
    }
}
