using System;

namespace SelneTro.DependencyInjection
{
    /// <summary>
    /// A service host: owns the service context that holds the program's services.
    /// </summary>
    public class HostBuilder : IDisposable
    {
        #region Properties
        /// <summary>
        /// The services of this host.
        /// </summary>
        public ServiceContext ServiceContext { get; } = new ServiceContext();
        #endregion

        #region IDisposable
        /// <summary>
        /// Disposes the services.
        /// </summary>
        public void Dispose()
        {
            ServiceContext.Dispose();
        }
        #endregion
    }
}
