namespace SelneTro.Config.ITF
{
    /// <summary>
    /// The user's own settings, kept between runs.
    /// </summary>
    public interface IUserConfig
    {
        /// <summary>
        /// The value saved under <paramref name="key"/>, or the default when none is saved.
        /// </summary>
        T Get<T>(string key);

        /// <summary>
        /// Saves <paramref name="value"/> under <paramref name="key"/>.
        /// </summary>
        void Set<T>(string key, T value);
    }
}
