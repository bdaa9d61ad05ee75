namespace SelneTro.Bridge
{
    /// <summary>
    /// A call from the UI to the back end: the "Module.Action" path and the data it takes.
    /// </summary>
    public class RequestEntity
    {
        #region Properties
        /// <summary>
        /// The "Module.Action" path of the handler.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// What the handler takes, or null.
        /// </summary>
        public object Data { get; set; }
        #endregion
    }
}
