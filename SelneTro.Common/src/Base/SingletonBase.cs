using System;

namespace SelneTro.Common.Base
{
    /// <summary>
    /// One lazily created instance of <typeparamref name="T"/> per process; T may keep its constructor private.
    /// </summary>
    public class SingletonBase<T> where T : class
    {
        #region Fields
        private static readonly Lazy<T> _instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));
        #endregion

        #region Properties
        /// <summary>
        /// The shared instance.
        /// </summary>
        public static T Instance => _instance.Value;
        #endregion
    }
}
