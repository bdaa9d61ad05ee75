/*
 * FrameworkElement that puts one arbitrary Visual into the visual tree as its only child.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace WelteTra.AppStart
{
    [ContentProperty("Child")]
    public class VisualWrapper<T> : FrameworkElement where T : Visual
    {
        private T _child;
        public T Child
        {
            get
            {
                return _child;
            }
            // The old child is removed from the visual tree before the new one is added, so at
            // most one is ever attached.
            set
            {
                if (_child != null)
                {
                    RemoveVisualChild(_child);
                }

                _child = value;
                if (_child != null)
                {
                    AddVisualChild(_child);
                }
            }
        }
        
        /// <summary>
        /// Index 0 is the only valid index, and only while a child is set, matching
        /// VisualChildrenCount.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (_child != null && index == 0)
            {
                return _child;
            }
            throw new System.ArgumentOutOfRangeException("index");
        }
        
        protected override int VisualChildrenCount
        {
            get
            {
                return _child != null ? 1 : 0;
            }
        }
    }
    
    /// <summary>
    /// Non-generic form fixed to Visual, so the type can be named without a type argument.
    /// </summary>
    public class VisualWrapper : VisualWrapper<Visual> { }
}
