using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Transition
{
    /// <summary>
    /// Transitions between two neighbouring clips A|B of a video track; a transition of TranTime seconds
    /// lies centred on the cut.
    /// </summary>
    public class TransitionLogic : LogicBase
    {
        #region Find
        /// <summary>
        /// By transition id and track, or else by track and clip A id.
        /// </summary>
        public TransitionContent FindTransition(string id, string trackId)
        {
            return Transitions(trackId).FirstOrDefault(t => t.ID == id) ?? FindTransition(id, trackId, string.Empty);
        }

        /// <summary>
        /// On a track, the transition after clip A and/or before clip B (an empty id matches any clip).
        /// </summary>
        public TransitionContent FindTransition(string trackId, string clipAId, string clipBId)
        {
            if (string.IsNullOrEmpty(clipAId) && string.IsNullOrEmpty(clipBId))
            {
                return null;
            }
            return Transitions(trackId).FirstOrDefault(t => (string.IsNullOrEmpty(clipAId) || t.ClipAID == clipAId) && (string.IsNullOrEmpty(clipBId) || t.ClipBID == clipBId));
        }

        public List<TransitionContent> GetAllTransition(string trackId) => Transitions(trackId).ToList();

        public Tuple<AddClipContent, AddClipContent> FindTransitionABClip(TransitionContent transition)
        {
            return Tuple.Create(Find<AddClipContent>(transition.ClipAID, transition.TrackID), Find<AddClipContent>(transition.ClipBID, transition.TrackID));
        }

        private IEnumerable<TransitionContent> Transitions(string trackId) => Contents(trackId).OfType<TransitionContent>();

        public string CreateThumbImage(MaterialModel material) => material == null ? null : (material.ThumImagePath ?? material.PreviewPath);
        #endregion

        #region Rules
        /// <summary>
        /// A transition fits between A and B when B follows A on the same track with no gap and each
        /// clip is at least as long as the transition.
        /// </summary>
        public bool CanApplyTransionType(string trackId, double tranTime, TransitionType transitionType, string clipAId, string clipBId)
        {
            var clipA = Find<AddClipContent>(clipAId, trackId);
            var clipB = Find<AddClipContent>(clipBId, trackId);
            if (clipA == null || clipB == null || clipA.TrackID != clipB.TrackID || clipA.EndTime + 1 != clipB.BeginTime)
            {
                return false;
            }
            int frames = Frames(tranTime);
            return frames > 0 && Duration(clipA) >= frames && Duration(clipB) >= frames;
        }

        /// <summary>
        /// A transition moves to A|B of a track when it fits there and no other transition is there.
        /// </summary>
        public bool CanMoveTransition(TransitionContent transition, string trackId, string clipAId, string clipBId)
        {
            var other = FindTransition(trackId, clipAId, clipBId);
            return (other == null || other.ID == transition.ID) && CanApplyTransionType(trackId, transition.TranTime, transition.TransitionType, clipAId, clipBId);
        }

        private static int Frames(double tranTime) => (int)Math.Round(tranTime * FrameUtil.DefaultFps);
        #endregion

        #region Edit
        public Tuple<TransitionContent, CommandModel> AddTransition(MaterialModel material, double tranTime, TransitionType transitionType, string clipAId, string clipBId)
        {
            var clipA = Find<AddClipContent>(clipAId, null);
            var transition = new TransitionContent
            {
                ID = NewId(),
                TrackID = clipA?.TrackID ?? MainTrackId,
                ClipAID = clipAId,
                ClipBID = clipBId,
                RawModel = material,
                Title = material?.DisplayName,
                TransitionType = transitionType,
                TranTime = tranTime,
            };
            return Tuple.Create(transition, AddTransition(transition));
        }

        public CommandModel AddTransition(TransitionContent transition)
        {
            Place(transition);
            Insert(transition, MaterialType.Transition);
            return Cmd(EngineAction.AddTransition, transition);
        }

        public CommandModel DeleteTransition(TransitionContent transition)
        {
            Remove(transition);
            return Cmd(EngineAction.DeleteTransition, transition);
        }

        public CommandModel UpdateBeginEndTime(TransitionContent transition, int beginTime, int endTime)
        {
            SetTime(transition, beginTime, endTime);
            return Cmd(EngineAction.UpdateTransition, transition);
        }

        /// <summary>
        /// A copy of a transition with another length (seconds) and type.
        /// </summary>
        public TransitionContent CreateTransitionOfProperty(TransitionContent transition, object tranTime, TransitionType transitionType)
        {
            var copy = (TransitionContent)transition.MemberwiseCopy();
            copy.TranTime = tranTime == null ? transition.TranTime : Convert.ToDouble(tranTime);
            copy.TransitionType = transitionType;
            return copy;
        }

        /// <summary>
        /// Takes the length and type of another transition and sends the change.
        /// </summary>
        public CommandModel EditProperty(TransitionContent transition, TransitionContent newTransition)
        {
            transition.TranTime = newTransition.TranTime;
            transition.TransitionType = newTransition.TransitionType;
            transition.RawModel = newTransition.RawModel ?? transition.RawModel;
            Place(transition);
            return Cmd(EngineAction.UpdateTransition, transition);
        }

        /// <summary>
        /// Centres a transition on the cut between its clips.
        /// </summary>
        private void Place(TransitionContent transition)
        {
            var clipB = Find<AddClipContent>(transition.ClipBID, transition.TrackID);
            if (clipB == null)
            {
                return;
            }
            int frames = Math.Max(1, Frames(transition.TranTime));
            int begin = Math.Max(0, clipB.BeginTime - frames / 2);
            SetTime(transition, begin, begin + frames - 1);
        }
        #endregion
    }

    internal static class TransitionCopy
    {
        /// <summary>
        /// Shallow copy of a content.
        /// </summary>
        public static object MemberwiseCopy(this ContentBase content)
        {
            var copy = (ContentBase)Activator.CreateInstance(content.GetType());
            foreach (var property in content.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                property.SetValue(copy, property.GetValue(content));
            }
            return copy;
        }
    }
}
