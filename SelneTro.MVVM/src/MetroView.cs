using System;
using System.ComponentModel;
using System.Windows;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;

namespace SelneTro.MVVM
{
    /// <summary>
    /// Base of the program's windows: its DataContext is a new view model of <see cref="VMType"/>,
    /// set before the derived constructor runs InitializeComponent.
    /// </summary>
    public class MetroView : Window
    {
        #region Fields
        /// <summary>
        /// The application's logger.
        /// </summary>
        protected ILog m_logger;
        #endregion

        #region Constructors
        public MetroView()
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
        /// The view model type this window is bound to; null leaves DataContext unset.
        /// </summary>
        protected virtual Type VMType => null;
        #endregion
    }
}
