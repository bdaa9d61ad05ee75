namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// Plays again from a position.
    /// </summary>
    public class RePlayContent
    {
        public bool AutoPlay { get; set; }
        public int Height { get; set; }
        public int Position { get; set; }
        public int Width { get; set; }
    }
}
