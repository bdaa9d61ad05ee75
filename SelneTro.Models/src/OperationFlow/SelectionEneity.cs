using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Elements a simple-mode command selects once it ran, by kind.
    /// </summary>
    public class SelectionEneity
    {
        public List<object> AddClips { get; } = new List<object>();
        public List<object> TextAnimationClips { get; } = new List<object>();
        public List<object> AudioClips { get; } = new List<object>();
        public List<object> AddTransitions { get; } = new List<object>();
        /// <summary>
        /// Whether the edit view follows the new selection.
        /// </summary>
        public bool UpdateSelectionEdit { get; set; }

        /// <summary>
        /// Empties every list.
        /// </summary>
        public void Clear()
        {
            AddClips.Clear();
            TextAnimationClips.Clear();
            AudioClips.Clear();
            AddTransitions.Clear();
        }
    }
}
