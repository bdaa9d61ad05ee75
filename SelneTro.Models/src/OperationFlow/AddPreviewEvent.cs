/*
 * Carries the callbacks a player source registers under PlayerId and Source: one for a finished
 * command, one for progress and one for status changes.
 */
using System;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Registers the listeners of a player source.
    /// </summary>
    public class AddPreviewEvent
    {
        public Action CommandCompleted { get; set; }
        public string PlayerId { get; set; }
        public Action<PlayProgressInfo> ProgressChanged { get; set; }
        public string Source { get; set; }
        public Action<PlayStatus> StatusChange { get; set; }
    }
}
