/*
 * Thumb subclass that routes its drag events to overridable handlers. By default only completion
 * does anything: it passes the event args to OnDragCompletedAction. TargetElement stores an
 * element for subclasses, and its change callback does nothing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SelneTro.StoryTimelinePT.Controls.Common
{
    public class DragThumb : Thumb
    {
        #region Property
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register(
                nameof(TargetElement)
                , typeof(UIElement)
                , typeof(DragThumb)
                , new PropertyMetadata(null, OnTargetElementPropertyChangedCallback));

        public UIElement TargetElement
        {
            get => (UIElement)GetValue(TargetElementProperty);
            set => SetValue(TargetElementProperty, value);
        }
        #endregion

        /// <summary>
        /// Set by the owner and called on each completed drag; may be null.
        /// </summary>
        public System.Action<DragCompletedEventArgs> OnDragCompletedAction;

        public DragThumb()
        {
            this.DragStarted += OnDragStartedHandler;
            this.DragDelta += OnDragDeltaHandler;
            this.DragCompleted += OnDragCompletedHandler;
        }

        /// <summary>
        /// Sets the move cursor and the element to drag.
        /// </summary>
        public DragThumb(UIElement targetElement) : this()
        {
            this.Cursor = Cursors.SizeAll;
            this.TargetElement = targetElement;
        }

        private static void OnTargetElementPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Hook for subclasses; the base allows every element.
        /// </summary>
        protected virtual bool CanDragDrop(UIElement element)
        {
            return true;
        }

        protected virtual void OnDragCompletedHandler(object sender, DragCompletedEventArgs e)
        {
            OnDragCompletedAction?.Invoke(e);
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        protected virtual void OnDragDeltaHandler(object sender, DragDeltaEventArgs e)
        {
            
        }

        protected virtual void OnDragStartedHandler(object sender, DragStartedEventArgs e)
        {
            
        }
    }
}
