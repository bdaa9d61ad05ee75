using System;

namespace SelneTro.DependencyInjection
{
    /// <summary>
    /// Where the program registers its services; registrations made after the host is built are
    /// seen by later resolves.
    /// </summary>
    public interface IServiceCollection
    {
        /// <summary>
        /// Registers one shared instance under <typeparamref name="TService"/>.
        /// </summary>
        IServiceCollection AddSingleton<TService>(TService instance);

        /// <summary>
        /// Registers <typeparamref name="TImplementation"/>, created on first resolve and shared after.
        /// </summary>
        IServiceCollection AddSingleton<TService, TImplementation>() where TImplementation : TService, new();

        /// <summary>
        /// Registers a factory that makes a new instance on every resolve.
        /// </summary>
        IServiceCollection AddTransient<TService>(Func<ServiceContext, TService> factory);
    }
}
