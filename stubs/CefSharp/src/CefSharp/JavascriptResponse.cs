// Stand-in for CefSharp's JavascriptResponse: the answer of a script evaluation.
namespace CefSharp
{
    /// <summary>
    /// Result of <c>EvaluateScriptAsync</c>.
    /// </summary>
    public class JavascriptResponse
    {
        /// <summary>
        /// Whether the script ran.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The value the script returned.
        /// </summary>
        public object Result { get; set; }
    }
}
