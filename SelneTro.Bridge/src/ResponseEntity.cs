namespace SelneTro.Bridge
{
    /// <summary>
    /// The back end's answer to a <see cref="RequestEntity"/>.
    /// </summary>
    public class ResponseEntity
    {
        #region Properties
        /// <summary>
        /// <see cref="ResponseCode.Sucess"/> when the handler ran; else why not.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// What the handler returned, or null.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// The message of a failure.
        /// </summary>
        public string Msg { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Whether the handler ran.
        /// </summary>
        public bool IsSuccess()
        {
            return Code == (int)ResponseCode.Sucess;
        }
        #endregion
    }
}
