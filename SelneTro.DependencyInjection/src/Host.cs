using System;

namespace SelneTro.DependencyInjection
{
    /// <summary>
    /// Builds the program's service host; the last one built is the one the parts resolve from.
    /// </summary>
    public static class Host
    {
        #region Properties
        /// <summary>
        /// The host built last, or null before the back end has started.
        /// </summary>
        internal static HostBuilder Current { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a host and runs <paramref name="register"/> on its services.
        /// </summary>
        public static HostBuilder CreateBuilder(Action<IServiceCollection> register)
        {
            var builder = new HostBuilder();
            Current = builder;
            register(builder.ServiceContext);
            return builder;
        }
        #endregion
    }
}
