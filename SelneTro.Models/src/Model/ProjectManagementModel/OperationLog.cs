using System.Collections.Generic;
using System.Linq;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// Timeline of the simple editing mode: videos, audios, transitions, filters and text tracks.
    /// </summary>
    public class OperationLog
    {
        public List<AddClipContent> _videos { get; set; } = new List<AddClipContent>();
        public List<AudioClipContent> _Audios { get; set; } = new List<AudioClipContent>();
        /// <summary>
        /// The background music the project started with.
        /// </summary>
        public AudioClipContent _DefaultAudio { get; set; }
        public List<AddTransitionContent> _transitions { get; set; } = new List<AddTransitionContent>();
        public List<AddFilterContent> _filters { get; set; } = new List<AddFilterContent>();
        public List<AddTrackContent> Tracks { get; set; } = new List<AddTrackContent>();

        /// <summary>
        /// Puts the audio clips in the order of their begin time.
        /// </summary>
        public void UpdateAudioSort()
        {
            _Audios = _Audios.OrderBy(t => t.ClipData?.BeginTime ?? t.BeginTime).ToList();
        }
    }
}
