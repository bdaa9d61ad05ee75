/*
 * Holds one factory per service type in a concurrent dictionary, and resolves a type by looking up
 * its factory and invoking it with this context. Registering a type again replaces its factory.
 * Every shared instance goes into a separate bag as it comes into being, so Dispose can dispose it
 * even after its registration was replaced. Transient results are never tracked.
 */
using System;
using System.Collections.Concurrent;

namespace SelneTro.DependencyInjection
{
    /// <summary>
    /// The container: holds the registrations and resolves them.
    /// </summary>
    public class ServiceContext : IServiceCollection, IDisposable
    {
        #region Fields
        private readonly ConcurrentDictionary<Type, Func<ServiceContext, object>> _factories = new ConcurrentDictionary<Type, Func<ServiceContext, object>>();
        private readonly ConcurrentBag<object> _singletons = new ConcurrentBag<object>();
        #endregion

        #region IServiceCollection
        /// <inheritdoc />
        public IServiceCollection AddSingleton<TService>(TService instance)
        {
            _singletons.Add(instance);
            // The factory ignores the context and returns the same instance on every resolve.
            _factories[typeof(TService)] = _ => instance;
            return this;
        }

        /// <inheritdoc />
        public IServiceCollection AddSingleton<TService, TImplementation>() where TImplementation : TService, new()
        {
            // The Lazy creates the instance on the first resolve and only then puts it in the bag,
            // so Dispose never disposes one that was never created.
            var instance = new Lazy<TService>(() =>
            {
                var created = new TImplementation();
                _singletons.Add(created);
                return created;
            });
            _factories[typeof(TService)] = _ => instance.Value;
            return this;
        }

        /// <inheritdoc />
        public IServiceCollection AddTransient<TService>(Func<ServiceContext, TService> factory)
        {
            // The factory runs on every resolve with this context. Its results stay out of the bag
            // and are not disposed here.
            _factories[typeof(TService)] = context => factory(context);
            return this;
        }
        #endregion

        #region Resolve
        /// <summary>
        /// The service registered under <typeparamref name="T"/>, or the default when none is.
        /// </summary>
        public T GetService<T>()
        {
            // An unregistered type gives default(T), which is null for interfaces. The cast fits
            // because each factory is stored under the type it returns.
            return _factories.TryGetValue(typeof(T), out var factory) ? (T)factory(this) : default(T);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Disposes the shared instances that are disposable and forgets every registration.
        /// </summary>
        public void Dispose()
        {
            // Each Dispose is wrapped on its own so that one throwing instance does not stop the
            // others from being disposed.
            foreach (var singleton in _singletons)
            {
                try
                {
                    (singleton as IDisposable)?.Dispose();
                }
                catch (Exception)
                {
                }
            }
            // After this, every GetService returns the default until something is registered
            // again.
            _factories.Clear();
        }
        #endregion
    }
}
