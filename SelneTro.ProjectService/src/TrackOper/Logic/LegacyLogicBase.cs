/*
 * Gives the simple-track logic classes one way to reach the current project's first operation log
 * and its lists. Any missing log or list is created on access, so these properties never return
 * null. Log is looked up again through the application's service provider on every access, so each
 * read follows the project that is current at that moment. LayoutVideos rebuilds media-row times
 * from Index after row changes, and VideoEnd and AudioEnd give the timeline ends used by
 * placeholder and fit checks.
 */
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.ProjectService.TrackOper.Logic
{
    /// <summary>
    /// Shared access of the simple-track (older) editing mode to the project's operation log: the media
    /// row (_videos, gapless, ordered by Index), the audios, the text/animation tracks and the transitions.
    /// </summary>
    public abstract class LegacyLogicBase : IDisposable
    {
        #region Properties
        protected OperationLog Log
        {
            get
            {
                // If there is no application, project manager or project, the log falls back to a
                // single static detached log shared by every instance.
                var project = Application.Current?.GetService<IProjectManager>()?.CurrentProject;
                var logs = project?._OperationLogs;
                if (logs == null)
                {
                    return _detached ?? (_detached = new OperationLog());
                }
                if (logs.Count == 0)
                {
                    // An empty log list gets one log added, so edits land in the project's own
                    // list instead of the detached log.
                    logs.Add(new OperationLog());
                }
                return logs[0];
            }
        }
        private static OperationLog _detached;

        protected List<AddClipContent> Videos => Log._videos ?? (Log._videos = new List<AddClipContent>());

        protected List<AudioClipContent> Audios => Log._Audios ?? (Log._Audios = new List<AudioClipContent>());

        protected List<AddTrackContent> Tracks => Log.Tracks ?? (Log.Tracks = new List<AddTrackContent>());

        protected List<AddTransitionContent> Transitions => Log._transitions ?? (Log._transitions = new List<AddTransitionContent>());
        #endregion

        #region Helpers
        /// <summary>
        /// Orders the media row by index, numbers it and lays the clips end to end from 0.
        /// </summary>
        protected void LayoutVideos()
        {
            Videos.Sort((a, b) => a.Index.CompareTo(b.Index));
            int time = 0;
            for (int i = 0; i < Videos.Count; i++)
            {
                var clip = Videos[i];
                // Only each clip's length is kept; begin times are rebuilt from 0, so gaps close.
                // For example, lengths 10 and 5 become frames 0–9 and 10–14, with indexes 0 and 1.
                int duration = clip.EndTime - clip.BeginTime + 1;
                clip.Index = i;
                clip.BeginTime = time;
                clip.EndTime = time + duration - 1;
                time += duration;
            }
        }

        protected int VideoEnd(bool withPlaceholder = true)
        {
            // Passing false leaves out the placeholder clip, so the end reflects real media only.
            var clips = Videos.Where(v => withPlaceholder || !v.PlaceholderMedia).ToList();
            return clips.Count == 0 ? 0 : clips.Max(v => v.EndTime);
        }

        /// <summary>
        /// An audio's ClipData end takes precedence over its own EndTime when ClipData is present.
        /// </summary>
        protected int AudioEnd() => Audios.Count == 0 ? 0 : Audios.Max(a => a.ClipData?.EndTime ?? a.EndTime);

        public virtual void Dispose()
        {
        }
        #endregion
    }
}
