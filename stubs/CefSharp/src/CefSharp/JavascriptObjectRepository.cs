// Stand-in for CefSharp's JavascriptObjectRepository: there is no page, so a bound object is not kept.
namespace CefSharp
{
    /// <summary>
    /// Settings of the object binding.
    /// </summary>
    public class JavascriptBindingSettings
    {
        /// <summary>
        /// Objects are reachable as <c>window.name</c> without binding them from the page first.
        /// </summary>
        public bool LegacyBindingEnabled { get; set; }
    }

    /// <summary>
    /// The objects bound to the page, by name.
    /// </summary>
    public class JavascriptObjectRepository
    {
        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        /// <summary>
        /// Binds <paramref name="value"/> under <paramref name="name"/> for the page.
        /// </summary>
        public void Register(string name, object value, bool isAsync)
        {
        }
    }
}
