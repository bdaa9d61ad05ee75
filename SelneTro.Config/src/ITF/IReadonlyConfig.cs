namespace SelneTro.Config.ITF
{
    /// <summary>
    /// Settings shipped in the install folder, read only.
    /// </summary>
    public interface IReadonlyConfig
    {
        /// <summary>
        /// The settings of type <typeparamref name="T"/>, or null when the install folder has none.
        /// </summary>
        T Get<T>() where T : class;
    }
}
