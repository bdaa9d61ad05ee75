using System;

namespace SelneTro.GuideService.Interfaces
{
    /// <summary>
    /// The first-use guide: a few steps that point at the main buttons, shown once per user.
    /// </summary>
    public interface IGuideService
    {
        /// <summary>
        /// Current step, 1-based (import, material, filter, play, export); 0 when the guide is
        /// not showing.
        /// </summary>
        int CurrentStep { get; }

        /// <summary>Raised when Start, Next or Close has changed <see cref="CurrentStep"/>.</summary>
        event EventHandler StepChanged;

        /// <summary>True while the guide is on screen.</summary>
        bool IsShowGuide();

        /// <summary>True while the guide is due (not yet seen, not yet started or closed) or on screen.</summary>
        bool CheckIsGuide();

        void Start();

        /// <summary>Goes to the next step; after the last one the guide ends.</summary>
        void Next();

        /// <summary>Ends the guide; it is not shown again.</summary>
        void Close();

        /// <summary>Cached guide resource (image path) by key, or null.</summary>
        object GetCache(string key);
    }
}
