using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using static SelneTro.ProjectService.ProfessionalTrack.Logic.LogicBase;

namespace SelneTro.ProjectService.TrackOper.Logic.Transition
{
    /// <summary>
    /// Simple-track transitions between the media at index i (A) and i+1 (B); Duration is in seconds.
    /// </summary>
    public class TransitionLogic : LegacyLogicBase
    {
        #region Find
        public List<AddTransitionContent> GetAllTransition() => Transitions.ToList();

        /// <summary>
        /// The transition after clip A and/or before clip B (an empty id matches any clip).
        /// </summary>
        public AddTransitionContent FindTransition(string clipAId, string clipBId)
        {
            if (string.IsNullOrEmpty(clipAId) && string.IsNullOrEmpty(clipBId))
            {
                return null;
            }
            // An empty id matches any clip, and the first match in list order is returned.
            return Transitions.FirstOrDefault(t => (string.IsNullOrEmpty(clipAId) || t.ClipAID == clipAId) && (string.IsNullOrEmpty(clipBId) || t.ClipBID == clipBId));
        }

        public AddTransitionContent FindTransitionByMediaIndex(int index) => Transitions.FirstOrDefault(t => t.Index_A == index);

        public Tuple<AddClipContent, AddClipContent> FindTransitionABClip(AddTransitionContent transition)
        {
            return Tuple.Create(Videos.FirstOrDefault(v => v.ID == transition.ClipAID), Videos.FirstOrDefault(v => v.ID == transition.ClipBID));
        }

        public bool TransitionsExist(MaterialModel material, string clipAId)
        {
            var transition = FindTransition(clipAId, string.Empty);
            // When both materials are null, the ids compare equal.
            return transition != null && transition.RawModel?.ID == material?.ID;
        }

        public string CreateThumbImage(MaterialModel material) => material == null ? null : (material.ThumImagePath ?? material.PreviewPath);
        #endregion

        #region Rules
        /// <summary>
        /// A transition fits after the media at an index when a next media exists and both are at least as long.
        /// </summary>
        public bool CanApplyTransionType(MaterialModel material, double duration, TransitionType transitionType, int index)
        {
            var a = Videos.FirstOrDefault(v => v.Index == index && !v.PlaceholderMedia);
            var b = Videos.FirstOrDefault(v => v.Index == index + 1 && !v.PlaceholderMedia);
            int frames = Frames(duration);
            // Both neighbours, never the placeholder, must be at least as long as the transition
            // in frames, and the transition must be over zero frames.
            return a != null && b != null && frames > 0 && Duration(a) >= frames && Duration(b) >= frames;
        }

        public bool CanMoveTransition(AddTransitionContent transition, int toIndex)
        {
            var other = FindTransitionByMediaIndex(toIndex);
            // The target gap must be free or already held by this transition.
            return (other == null || other == transition) && CanApplyTransionType(transition.RawModel, transition.Duration, transition.TransitionType, toIndex);
        }

        /// <summary>
        /// Math.Round rounds half to even, so 0.5 s at 25 fps gives 12 frames.
        /// </summary>
        private static int Frames(double seconds) => (int)Math.Round(seconds * FrameUtil.DefaultFps);
        #endregion

        #region Edit
        public Tuple<AddTransitionContent, CommandModel> AddTransition(MaterialModel material, double duration, TransitionType transitionType, int index)
        {
            var transition = CreateTransitionOfProperty(material, duration, transitionType, index, NewId());
            return Tuple.Create(transition, AddTransition(transition));
        }

        public CommandModel AddTransition(AddTransitionContent transition)
        {
            // A transition already in the list is not added again, but the command is still built.
            if (!Transitions.Contains(transition))
            {
                Transitions.Add(transition);
            }
            return Cmd(EngineAction.AddTransition, transition);
        }

        public CommandModel DeleteTransition(AddTransitionContent transition)
        {
            Transitions.Remove(transition);
            return Cmd(EngineAction.DeleteTransition, transition);
        }

        /// <summary>
        /// A transition of a material, length and type after the media at an index (null when that media has no next one).
        /// </summary>
        public AddTransitionContent CreateTransitionOfProperty(MaterialModel material, object duration, TransitionType transitionType, int index, string id)
        {
            // Unlike CanApplyTransionType, the placeholder can serve as A or B here.
            var a = Videos.FirstOrDefault(v => v.Index == index);
            var b = Videos.FirstOrDefault(v => v.Index == index + 1);
            if (a == null || b == null)
            {
                return null;
            }
            return new AddTransitionContent
            {
                ID = id,
                RawModel = material,
                Title = material?.DisplayName,
                Duration = duration == null ? 1 : Convert.ToDouble(duration),
                TransitionType = transitionType,
                ClipAID = a.ID,
                ClipBID = b.ID,
                Index_A = a.Index,
                Index_B = b.Index,
                TrackID = a.TrackID,
                TrackID_A = a.TrackID,
                TrackID_B = b.TrackID,
            };
        }

        public CommandModel EditProperty(AddTransitionContent transition, AddTransitionContent newTransition)
        {
            // Only length and type are copied, and the material stays.
            transition.Duration = newTransition.Duration;
            transition.TransitionType = newTransition.TransitionType;
            return Cmd(EngineAction.UpdateTransition, transition);
        }

        public CommandModel ReplaceTransition(AddTransitionContent transition, MaterialModel material)
        {
            transition.RawModel = material;
            transition.Title = material?.DisplayName;
            return Cmd(EngineAction.UpdateTransition, transition);
        }

        /// <summary>
        /// After the media row changed: transitions whose clips are no longer neighbours are dropped, the rest
        /// take the new indexes; all are sent again.
        /// </summary>
        public CommandModel UpdateAllVideoTransition()
        {
            var command = new CommandModel();
            // A copy is iterated because DeleteTransition removes from Transitions inside the
            // loop.
            foreach (var transition in Transitions.ToList())
            {
                var pair = FindTransitionABClip(transition);
                // A and B must still sit at consecutive indexes. Otherwise the transition is
                // deleted.
                if (pair.Item1 == null || pair.Item2 == null || pair.Item1.Index + 1 != pair.Item2.Index)
                {
                    command.Combine(DeleteTransition(transition));
                    continue;
                }
                transition.Index_A = pair.Item1.Index;
                transition.Index_B = pair.Item2.Index;
                command.Combine(Cmd(EngineAction.UpdateTransition, transition));
            }
            return command;
        }

        /// <summary>
        /// Sends the new aspect ratio and the transitions again (they are drawn at the project size).
        /// </summary>
        public CommandModel SetAspectRatio(object aspectRatio)
        {
            // The aspect-ratio command goes first, followed by the transition updates.
            var command = Cmd(EngineAction.SetAspectRatio, aspectRatio);
            command.Combine(UpdateAllVideoTransition());
            return command;
        }
        #endregion
    }
}
