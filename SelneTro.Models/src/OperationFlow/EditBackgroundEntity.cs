namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Grabs a frame of a material as edit background.
    /// </summary>
    public class EditBackgroundEntity
    {
        public MaterialModel MaterialModel { get; set; }
        public string ImageOutPath { get; set; }
        public int Position { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
    }
}
