namespace SelneTro.Bridge
{
    /// <summary>
    /// The codes of a <see cref="ResponseEntity"/>.
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// The path is unknown, or its handler failed or refused.
        /// </summary>
        Fail = 0,

        /// <summary>
        /// The handler ran.
        /// </summary>
        Sucess = 1
    }
}
