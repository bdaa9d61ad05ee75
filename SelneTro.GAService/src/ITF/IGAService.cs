namespace SelneTro.GAService.ITF
{
    /// <summary>
    /// Records what the user does (one event model per action) and tags outgoing web links.
    /// </summary>
    public interface IGAService
    {
        /// <summary>Records one behaviour; the model's type name is the event, its properties the data.</summary>
        void RecordBehavior(object behavior);

        /// <summary>Adds the analytics query (source, edition) to a web page url.</summary>
        string ConvertToUrl(string url, string source);
    }
}
