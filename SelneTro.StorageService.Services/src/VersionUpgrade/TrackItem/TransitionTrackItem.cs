/*
 * Converts a transition record from an older project into a transition segment on a track. Upgrade
 * finds the two clips it joins among the track's segments and takes clip A's end time as the cut
 * point. It then asks CalcTransitionInOutFromMaterial how many frames the effect reaches into each
 * clip, limited by each clip's In to Out length. A TransitionContent covering those frames around
 * the cut is appended to the track's segments, so both clips must already be on the track.
 */
using SelneTro.Common.Utls;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using System;
using System.Linq;

namespace SelneTro.StorageService.Services.VersionUpgrade.TrackItem
{
    /// <summary>
    /// 转场段upgrade类
    /// </summary>
    internal class TransitionTrackItem
    {
        public static void Upgrade(TrackContent trackContent, OperationLog operationLog, AddTransitionContent transitionContent)
        {
            // Clips are matched by ID among the track's current segments; the first match is used.
            var clipA = trackContent.Segments.FirstOrDefault(t => t.ID == transitionContent.ClipAID);
            var clipB = trackContent.Segments.FirstOrDefault(t => t.ID == transitionContent.ClipBID);
            // If either clip is not on this track, the upgrade stops with an exception naming the
            // transition and both clip IDs.
            if (clipA == null || clipB == null)
            {
                throw new Exception($"SimpleTrackUpgrade can not find clipAB transition:[{transitionContent.ID}],clipA:[{transitionContent.ClipAID}],clipB:{transitionContent.ClipBID}");
            }
            // Both segment contents must be AddClipContent, since the as-casts give null otherwise
            // and clip A is dereferenced next.
            var clipAContent = clipA.Content as AddClipContent;
            var clipBContent = clipB.Content as AddClipContent;
            int beginTime = clipAContent.EndTime;

            int inVal, outVal;
            CalcTransitionInOutFromMaterial(clipAContent, clipBContent, transitionContent.TransitionType, transitionContent.Duration, out inVal, out outVal);
            // The span runs from inVal frames before the cut, counting clip A's last frame, to
            // outVal frames after it. For example, clip A ending at 100 with inVal 9 and outVal 16
            // gives BeginTime 92 and EndTime 116. TrackID comes from the track, not from the
            // incoming record.
            TransitionContent content = new TransitionContent()
            {
                BeginTime = beginTime - inVal + 1,
                ClipAID = transitionContent.ClipAID,
                ClipBID = transitionContent.ClipBID,
                TranTime = transitionContent.Duration,
                EndTime = beginTime + outVal,
                ID = transitionContent.ID,
                In = transitionContent.In,
                Index_A = transitionContent.Index_A,
                Index_B = transitionContent.Index_B,
                Out = transitionContent.Out,
                Property = transitionContent.Property,
                RawModel = transitionContent.RawModel,
                Title = transitionContent.Title,
                TrackID = trackContent.ID,
                TrackID_A = transitionContent.TrackID_A,
                TrackID_B = transitionContent.TrackID_B,
                TrackType = transitionContent.TrackType,
                TransitionType = transitionContent.TransitionType,
            };
            // The transition's raw model must be non-null, because its type becomes the segment
            // type.
            trackContent.Segments.Add(new Segment() { Content = content, Type = content.RawModel._Type });
        }

        /// <summary>
        /// 通过转场特效时长计算入点出点
        /// </summary>
        private static bool CalcTransitionInOutFromMaterial(AddClipContent preClipContent, AddClipContent nextClipContent, Models.Model.EnumType.TransitionType tranType, double tranTime, out int inVal, out int outVal)
        {
            // For a transition type with no case here, both values stay 0, which makes BeginTime
            // clip A's end plus one and EndTime clip A's end.
            inVal = 0;
            outVal = 0;
            switch (tranType)
            {
                case Models.Model.EnumType.TransitionType.DoubleTransition:
                    // The duration becomes a frame count through FrameUtil.DefaultFps, truncated,
                    // and clip A gets half by integer division; for 25 frames, inVal is 12 and
                    // outVal 13.
                    int inAndOut = (int)(tranTime * FrameUtil.DefaultFps);
                    inVal = inAndOut / 2;
                    // A clip's limit is its inclusive In to Out frame count, so In and Out must
                    // parse as integers; In 0 and Out 9 give 10 frames.
                    int maxTranCount_Pre = int.Parse(preClipContent.Out) - int.Parse(preClipContent.In) + 1;
                    if (inVal > maxTranCount_Pre)
                    {
                        inVal = maxTranCount_Pre - 1;
                    }

                    // outVal is taken from the already clamped inVal, so frames clip A cannot hold
                    // move to clip B's side. With 25 frames and inVal clamped to 9, outVal becomes
                    // 16 before its own limit check.
                    outVal = inAndOut - inVal;

                    int maxTranCount = int.Parse(nextClipContent.Out) - int.Parse(nextClipContent.In) + 1;
                    if (outVal > maxTranCount)
                    {
                        outVal = maxTranCount - 1;
                    }
                    break;
                case Models.Model.EnumType.TransitionType.PrepositionTransition:
                    // The whole duration falls before the cut, truncated to whole frames and
                    // limited by clip A's length.
                    inVal = (int)(tranTime * FrameUtil.DefaultFps);
                    int maxTranCount_P = int.Parse(preClipContent.Out) - int.Parse(preClipContent.In) + 1;
                    if (inVal > maxTranCount_P)
                    {
                        inVal = maxTranCount_P - 1;
                    }
                    break;
                case Models.Model.EnumType.TransitionType.FollowTransition:
                    // This case rounds half away from zero instead of truncating, so 12.5 frames
                    // gives 13 here but 12 in the other cases.
                    outVal = (int)Math.Round(tranTime * FrameUtil.DefaultFps, MidpointRounding.AwayFromZero);

                    int maxTranCount_N = int.Parse(nextClipContent.Out) - int.Parse(nextClipContent.In) + 1;
                    if (outVal > maxTranCount_N)
                    {
                        outVal = maxTranCount_N - 1;
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}
