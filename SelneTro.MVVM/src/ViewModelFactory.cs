using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using SelneTro.DependencyInjection;

namespace SelneTro.MVVM
{
    /// <summary>
    /// Builds the view model a view names, taking its constructor arguments from the application's services.
    /// </summary>
    internal static class ViewModelFactory
    {
        #region Fields
        private static readonly MethodInfo _getService = typeof(ApplicationServiceExtensions).GetMethod(nameof(ApplicationServiceExtensions.GetService));
        #endregion

        #region Methods
        /// <summary>
        /// A new <paramref name="vmType"/> made with its widest public constructor, or null when no type is given.
        /// </summary>
        public static object Create(Type vmType)
        {
            if (vmType == null)
            {
                return null;
            }
            var ctor = vmType.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length).First();
            var args = ctor.GetParameters().Select(Resolve).ToArray();
            return ctor.Invoke(args);
        }

        private static object Resolve(ParameterInfo parameter)
        {
            var service = _getService.MakeGenericMethod(parameter.ParameterType).Invoke(null, new object[] { Application.Current });
            return service ?? (parameter.HasDefaultValue ? parameter.DefaultValue : null);
        }
        #endregion
    }
}
