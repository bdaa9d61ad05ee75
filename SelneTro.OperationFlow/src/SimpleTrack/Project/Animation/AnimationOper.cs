/*
 * Provides static entry points that check the preconditions for each animation-clip operation and
 * return the matching command, or null when the operation is refused, so callers must test for
 * null before executing. Add, move and trim consult Unitity checks, and add and move also require
 * room for a new track when one would be created. Trim passes on the adjusted left and right
 * amounts produced by its check.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using Newtonsoft.Json;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    public class AnimationOper
    {
        /// <summary>
        /// 添加动画
        /// </summary>
        public static AnimationAddCommand AnimationAdd(MaterialModel materialModel, int startTime, int duration, int trackLevel, Action<SelneTro.Models.OperationFlow.ProjectOperEntity> afterExecCmd)
        {
            if (materialModel == null)
            {
                return null;
            }

            //主轨不存在 返回
            if (!Unitity.HasMainClip())
            {
                return null;
            }

            //单轨类型并且数量超过两条轨道 不能新建轨道
            if (trackLevel == -1 && !Unitity.CanAddTrack())
            {
                return null;
            }

            return new AnimationAddCommand(materialModel, startTime, duration, trackLevel, afterExecCmd);
        }

        public static IExecuteCommand AnimationTrim(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }

            int leftCresult;
            int rightCresult;

            // Besides accepting or refusing, the check writes out the amounts the command will
            // actually apply; the command receives these outputs, not leftChanged and
            // rightChanged.
            if (!Unitity.TextAnimationCanTrim(clipContent, leftChanged, rightChanged, out leftCresult, out rightCresult))
            {
                return null;
            }

            return new AnimationTrimCommand(clipContent, leftCresult, rightCresult, afterExecCmd);
        }

        public static SplitAnimationCommand AnimationSplit(AddClipContent clipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }

            // Only a null clip is rejected here; splitTime is passed through unchecked.
            return new SplitAnimationCommand(clipContent, splitTime, afterExecCmd);
        }

        public static IExecuteCommand AnimationMove(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null || !Unitity.TextAnimationCanMove(clipContent, destTime, desTrackId))
            {
                return null;
            }

            // An empty destination id makes AnimationMoveCommand create a new track, so there must
            // be room for one.
            if (string.IsNullOrEmpty(desTrackId) && !Unitity.CanAddTrack())
            {
                return null;
            }

            return new AnimationMoveCommand(clipContent, destTime, desTrackId, afterExecCmd);
        }

        public static IExecuteCommand AnimationEdit(AddClipContent clipContent, ResizeEditPropertiesModel srcEditProperties, ResizeEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            // Editing is refused unless Unitity.ExistsText accepts the clip.
            if (clipContent == null || !Unitity.ExistsText(clipContent))
            {
                return null;
            }

            return new EditAnimationCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }
    }
}
