namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Takes a picture of a source at a position.
    /// </summary>
    public class SnapPicContent
    {
        public string FileName { get; set; }
        public string Height { get; set; }
        public string OutFile { get; set; }
        public int Position { get; set; }
        public string Profile { get; set; }
        public string Width { get; set; }
    }
}
