using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;

namespace SelneTro.MVVM
{
    /// <summary>
    /// Base of the program's user controls: its DataContext is a new view model of <see cref="VMType"/>,
    /// set before the derived constructor runs InitializeComponent.
    /// </summary>
    public class View : UserControl, IDisposable
    {
        #region Fields
        /// <summary>
        /// The application's logger.
        /// </summary>
        protected ILog m_logger;
        #endregion

        #region Constructors
        public View()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            m_logger = Application.Current?.GetService<ILog>();
            var viewModel = ViewModelFactory.Create(VMType);
            if (viewModel != null)
            {
                DataContext = viewModel;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The view model type this view is bound to; null keeps the inherited DataContext.
        /// </summary>
        protected virtual Type VMType => null;
        #endregion

        #region IDisposable
        /// <summary>
        /// Lets go of the view model.
        /// </summary>
        public virtual void Dispose()
        {
            DataContext = null;
        }
        #endregion
    }

    /// <summary>
    /// A view bound to a view model of type <typeparamref name="TViewModel"/>.
    /// </summary>
    public class View<TViewModel> : View where TViewModel : class
    {
        #region Properties
        /// <inheritdoc />
        protected override Type VMType => typeof(TViewModel);

        /// <summary>
        /// The DataContext as <typeparamref name="TViewModel"/>.
        /// </summary>
        protected TViewModel DataContextVm => DataContext as TViewModel;
        #endregion
    }
}
