/*
 * Static entry points that check preconditions and then build the undoable command for each text
 * operation. Every method returns null instead of a command when its checks fail, so callers must
 * test the result before running it. The checks are delegated to Unitity, and the commands
 * themselves do the work.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Track;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    /// <summary>
    /// 文字操作（包括添加、删除，移动，裁剪，编辑）
    /// </summary>
    public class TextOper
    {
        /// <summary>
        /// 添加文字
        /// </summary>
        /// <param name="stMaterial">需要添加的文字素材</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="duration">时长</param>
        /// <param name="level">轨道层级，-1表示需要新加轨道，0表示需要添加在最低层级的轨道</param>
        /// <returns>添加文字命令</returns>
        public static TextAddCommand AddTextFromMaterial(
            MaterialModel stMaterial,
            int startTime,
            int duration,
            int level,
            Action<ProjectOperEntity> afterExecCmd = null
            )
        {
            // Adding requires a material and a main clip already in the project.
            if (stMaterial==null ||!Unitity.HasMainClip())
            {
                return null;
            }
            // Level -1 asks for a new track, so it also requires CanAddTrack to allow one.
            if (level==-1 && !Unitity.CanAddTrack())
            {
                return null;
            }
            // The last constructor flag is passed as false here.
            return new TextAddCommand(stMaterial, startTime, duration, level,
                afterExecCmd,false);
        }

        /// <summary>
        /// 删除文字
        /// </summary>
        /// <param name="lstClipContent">被删除的文字</param>
        /// <returns>删除文字命令</returns>
        public static IExecuteCommand TextDelete(List<AddClipContent> lstClipContent,  Action<ProjectOperEntity> afterExecCmd = null)
        {
            // No command is built for a null or empty list.
            if (lstClipContent == null || lstClipContent.Count== 0)
            {
                return null;
            }
            return new TextDeleteCommand(lstClipContent, afterExecCmd);
        }
        /// <summary>
        /// 剪裁文字
        /// </summary>
        /// <param name="clipContent">被剪裁的文字</param>
        /// <param name="leftChanged">左边的变动值</param>
        /// <param name="rightChanged">右边的变动值</param>
        /// <returns>剪裁文字命令</returns>
        public static IExecuteCommand TextTrim(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd=null)
        {
            if (clipContent == null)
            {
                return null;
            }
            // Besides allowing or refusing the trim, the check produces adjusted left and right
            // changes; the command receives those out values, not the raw arguments.
            if (!Unitity.TextAnimationCanTrim(clipContent,leftChanged,rightChanged,out int leftAbsChanged,out int rightAbsChanged))
            {
                return null;
            }
            return new TextTrimCommand(clipContent, leftAbsChanged, rightAbsChanged, afterExecCmd);
        }
        /// <summary>
        /// 分割文字
        /// </summary>
        /// <param name="clipContent">文字物料</param>
        /// <param name="splitTime">分割时间点的绝对时间</param>
        /// <returns></returns>
        public static SplitTextCommand TextSplit(AddClipContent clipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Only null is checked; the split time is passed on as given.
            if (clipContent == null)
            {
                return null;
            }
            return new SplitTextCommand(clipContent,splitTime,afterExecCmd);
        }

        /// <summary>
        /// 移动文字
        /// </summary>
        /// <param name="clipContent">被移动的文字</param>
        /// <param name="destTime">移动后的开始绝对时间</param>
        /// <param name="desTrackId">轨道ID</param>
        /// <returns>移动文字命令</returns>
        public static IExecuteCommand TextMove(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // The move must pass TextAnimationCanMove for the given destination time and track.
            if (clipContent==null
                || !Unitity.TextAnimationCanMove(clipContent, destTime, desTrackId))
            {
                return null;
            }
            // An empty track id means the move creates a new track, so CanAddTrack must also allow
            // it.
            if (string.IsNullOrEmpty(desTrackId )&& !Unitity.CanAddTrack())
            {
                return null;
            }
            return new TextMoveCommand(clipContent, destTime, desTrackId, afterExecCmd);
        }
        /// <summary>
        /// 编辑文字
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand TextEdit(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties,TextEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            // Editing requires that ExistsText still finds the clip.
            if (clipContent == null ||!Unitity.ExistsText(clipContent))
            {
                return null;
            }
            return new EditTextCommand(clipContent,srcEditProperties, desEditProperties,afterExecCmd);
        }
    
    }
}
