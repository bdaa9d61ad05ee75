using System.Windows;
using System.Windows.Media;

namespace WelteTra.AppStart
{
    /// <summary>
    /// Presentation source over a <see cref="HostVisual"/>: its root visual is shown where the host visual sits,
    /// laid out at its desired size.
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        #region Fields
        private readonly VisualTarget _visualTarget;
        #endregion

        #region Constructor
        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            _visualTarget = new VisualTarget(hostVisual);
        }
        #endregion

        #region Properties
        public override Visual RootVisual
        {
            get { return _visualTarget.RootVisual; }
            set
            {
                var oldRoot = _visualTarget.RootVisual;
                _visualTarget.RootVisual = value;
                // Connects the new root to this source, which raises its Loaded event.
                RootChanged(oldRoot, value);
                if (value is UIElement rootElement)
                {
                    rootElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                }
            }
        }

        public override bool IsDisposed => false;
        #endregion

        #region Methods
        protected override CompositionTarget GetCompositionTargetCore()
        {
            return _visualTarget;
        }
        #endregion
    }
}
