namespace SelneTro.GAService.ITF
{
    /// <summary>
    /// Sends records to the analytics service.
    /// </summary>
    public interface IRecordGA
    {
        /// <summary>Sends one record (kind and JSON data) without blocking the caller.</summary>
        void Record(string kind, string data);

        /// <summary>Sends a file (crash package) to the analytics service.</summary>
        void UploadFile(string filePath);
    }
}
