/*
 * Gives script in a hosted page a way into the host. postMessage hands each string to the callback
 * passed to the constructor, and the clipboard methods run WPF Clipboard calls on the application
 * dispatcher.
 */
namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit
{
    using System;
    using System.Windows;

    /// <summary>
    /// JS代替C#处理一部分JS不便于实现功能 代码(eg:文本框内容获取剪贴板中的会话用于粘贴)
    /// </summary>
    public class JsBridge
    {
        private Action<string> _onWebMessageReceived;

        public JsBridge(Action<string> onWebMessageReceived)
        {
            _onWebMessageReceived = onWebMessageReceived;
        }

        /// <summary>
        /// 供JS主动调用
        /// </summary>
        /// <param name="data"></param>
        public void postMessage(string data)
        {
            _onWebMessageReceived?.Invoke(data);
        }

        /// <summary>
        /// 获取剪贴板文本
        /// </summary>
        /// <returns></returns>
        public string readClipboardText()
        {
            var txt = "";
            // Dispatcher.Invoke runs the clipboard read on the UI thread and blocks until it
            // finishes, so txt is set before it is returned.
            Application.Current.Dispatcher.Invoke(new Action(
            () =>
            {
                txt = Clipboard.GetText();
            }));
            return txt;
        }

        /// <summary>
        /// 写入文本到剪贴板
        /// </summary>
        /// <param name="txt"></param>
        public void writeClipboardText(string txt)
        {
            Application.Current.Dispatcher.Invoke(new Action(
            () =>
            {
                Clipboard.SetText(txt);
            }));
        }
    }
}
