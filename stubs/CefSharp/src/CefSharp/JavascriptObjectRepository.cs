// Stand-in for CefSharp's JavascriptObjectRepository: keeps the .NET objects a page may reach by name.
using System.Collections.Generic;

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
        #region Fields
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
        #endregion

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        /// <summary>
        /// Binds <paramref name="value"/> under <paramref name="name"/>; a name bound twice keeps the last object.
        /// </summary>
        public void Register(string name, object value, bool isAsync)
        {
            _objects[name] = value;
        }
    }
}
