namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// The advert shown in the project chooser.
    /// </summary>
    public interface IAdMessageService
    {
        /// <summary>
        /// The last loaded advert state; null before <see cref="LoadMessage"/> has finished.
        /// </summary>
        AdMessageModel AdMessage { get; }

        /// <summary>
        /// Fetches the advert state in the background.
        /// </summary>
        void LoadMessage();

        /// <summary>
        /// Address of the advert page.
        /// </summary>
        string GetAdMessage();
    }

    /// <summary>
    /// Advert state.
    /// </summary>
    public class AdMessageModel
    {
        /// <summary>
        /// Whether there is an advert to show.
        /// </summary>
        public bool IsThereAMessage { get; set; }
    }
}
