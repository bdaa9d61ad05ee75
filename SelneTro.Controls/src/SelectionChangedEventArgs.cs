using System;

namespace SelneTro.Controls
{
    /// <summary>
    /// The item a <see cref="DiagramCanvas"/> selected, or null when the selection was cleared.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object selectItem)
        {
            SelectItem = selectItem;
        }

        /// <summary>
        /// The selected item.
        /// </summary>
        public object SelectItem { get; }
    }
}
