using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic
{
    /// <summary>
    /// Shared access of the editing logic to the current project's tracks (video tracks "Track1..n",
    /// "Track1" = main track; audio tracks "AudioTrack0..n"). Times are frames, EndTime is the last frame.
    /// </summary>
    public abstract class LogicBase : IDisposable
    {
        #region Constants
        public const string MainTrackId = "Track1";
        public const string VideoTrackPrefix = "Track";
        public const string AudioTrackPrefix = "AudioTrack";
        #endregion

        #region Properties
        /// <summary>
        /// Track model of the current project, created when the project has none.
        /// </summary>
        protected ProfessionalTrackModel Model
        {
            get
            {
                var project = Application.Current?.GetService<IProjectManager>()?.CurrentProject;
                if (project == null)
                {
                    return _detached ?? (_detached = new ProfessionalTrackModel());
                }
                return project.ProfessionalTrack ?? (project.ProfessionalTrack = new ProfessionalTrackModel());
            }
        }
        private static ProfessionalTrackModel _detached;

        protected List<TrackContent> VideoTracks => Model.Tracks ?? (Model.Tracks = new List<TrackContent>());

        protected List<TrackContent> AudioTracks => Model.AudioTracks ?? (Model.AudioTracks = new List<TrackContent>());

        protected IEnumerable<TrackContent> AllTracks => VideoTracks.Concat(AudioTracks);
        #endregion

        #region Track access
        protected TrackContent FindTrack(string trackId)
        {
            return AllTracks.FirstOrDefault(t => t.ID == trackId);
        }

        protected static List<Segment> SegmentsOf(TrackContent track)
        {
            if (track == null)
            {
                return new List<Segment>();
            }
            return track.Segments ?? (track.Segments = new List<Segment>());
        }

        /// <summary>
        /// Contents of a track (or of all tracks when trackId is empty), by begin time.
        /// </summary>
        protected IEnumerable<ContentBase> Contents(string trackId = null)
        {
            var tracks = string.IsNullOrEmpty(trackId) ? AllTracks : AllTracks.Where(t => t.ID == trackId);
            return tracks.SelectMany(t => SegmentsOf(t)).Select(s => s.Content).Where(c => c != null).OrderBy(c => c.BeginTime).ToList();
        }

        protected IEnumerable<ContentBase> VideoContents()
        {
            return VideoTracks.SelectMany(t => SegmentsOf(t)).Select(s => s.Content).Where(c => c != null).OrderBy(c => c.BeginTime).ToList();
        }

        protected T Find<T>(string id, string trackId) where T : ContentBase
        {
            return Contents(trackId).OfType<T>().FirstOrDefault(c => c.ID == id)
                ?? Contents().OfType<T>().FirstOrDefault(c => c.ID == id);
        }

        /// <summary>
        /// Puts a content on its track (TrackID) and renumbers the clips of the track.
        /// </summary>
        protected void Insert(ContentBase content, MaterialType type)
        {
            var track = FindTrack(content.TrackID);
            if (track == null)
            {
                return;
            }
            var segments = SegmentsOf(track);
            if (!segments.Any(s => ReferenceEquals(s.Content, content)))
            {
                segments.Add(new Segment { Content = content, Type = type });
            }
            Reindex(track);
        }

        /// <summary>
        /// Takes a content off whatever track holds it.
        /// </summary>
        protected bool Remove(ContentBase content)
        {
            if (content == null)
            {
                return false;
            }
            foreach (var track in AllTracks)
            {
                var segments = SegmentsOf(track);
                if (segments.RemoveAll(s => ReferenceEquals(s.Content, content) || (s.Content != null && s.Content.ID == content.ID)) > 0)
                {
                    Reindex(track);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts a track by begin time and numbers its clips (filters and transitions are not counted).
        /// </summary>
        protected static void Reindex(TrackContent track)
        {
            var segments = SegmentsOf(track);
            segments.Sort((a, b) => (a.Content?.BeginTime ?? 0).CompareTo(b.Content?.BeginTime ?? 0));
            int index = 0;
            foreach (var clip in segments.Select(s => s.Content).OfType<AddClipContent>())
            {
                clip.Index = index++;
            }
        }

        /// <summary>
        /// True when [begin, end] overlaps no content of the track other than the excepted ids
        /// (transitions do not take room).
        /// </summary>
        protected bool IsFree(string trackId, int begin, int end, params string[] exceptIds)
        {
            return !Contents(trackId).Any(c => !(c is TransitionContent) && !exceptIds.Contains(c.ID) && c.BeginTime <= end && c.EndTime >= begin);
        }

        /// <summary>
        /// Last frame of everything on the timeline, 0 when empty.
        /// </summary>
        protected int MaxTime()
        {
            var all = Contents().Where(c => !(c is AddClipContent clip && clip.PlaceholderMedia)).ToList();
            return all.Count == 0 ? 0 : all.Max(c => c.EndTime);
        }
        #endregion

        #region Helpers
        protected internal static int Duration(ContentBase content) => content.EndTime - content.BeginTime + 1;

        protected static void SetTime(ContentBase content, int beginTime, int endTime)
        {
            content.BeginTime = beginTime;
            content.EndTime = Math.Max(beginTime, endTime);
        }

        protected internal static string NewId() => Guid.NewGuid().ToString("N");

        protected internal static CommandModel Cmd(string action, object content)
        {
            var command = new CommandModel();
            command.Add(action, content);
            return command;
        }

        public virtual void Dispose()
        {
        }
        #endregion
    }

    /// <summary>
    /// Names of the engine actions the edits produce.
    /// </summary>
    public static class EngineAction
    {
        public const string AddClip = MovieCommand.AddClip;
        public const string DeleteClip = "DeleteClip";
        public const string UpdateClip = "UpdateClip";
        public const string AddFilter = MovieCommand.AddFilter;
        public const string DeleteFilter = "DeleteFilter";
        public const string UpdateFilter = "UpdateFilter";
        public const string AddTransition = "AddTransition";
        public const string DeleteTransition = "DeleteTransition";
        public const string UpdateTransition = SelneTro.Communication.MovieCommand.SetTransitionProperty;
        public const string SetAspectRatio = "SetAspectRatio";
    }
}
