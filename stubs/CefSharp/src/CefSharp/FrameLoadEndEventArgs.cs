// Stand-in for CefSharp's FrameLoadEndEventArgs: raised by the stand-in browser when a page was "loaded".
using System;

namespace CefSharp
{
    /// <summary>
    /// A frame finished loading.
    /// </summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
    }
}
