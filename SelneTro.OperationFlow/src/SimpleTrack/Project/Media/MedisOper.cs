/*
 * Static factory methods that check their input and build the undoable command for each media,
 * effect, motion, trim, split, transition and crop operation. Most methods return null when a
 * check fails, such as a null clip, a failed Unitity test or an unsupported case, so callers must
 * test for null before running the result. Some checks also work out values the command needs,
 * such as new in and out points or an adjusted target index, and hand them back through out
 * parameters. The class keeps no state, and each successful call returns a new command that gets
 * the caller's callback.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.ProjectService.Helper;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.EnumType;
using System.Runtime.Remoting.Messaging;
using SelneTro.Models.Model.Crop;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 媒体操作类
    /// </summary> 
    public class MedisOper
    {
        /// <summary>
        /// 添加媒体
        /// </summary>
        /// <param name="lstMaterial"></param>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public static BatchMedisAddCommand  MedisAddFromMaterial(List<MaterialModel> lstMaterial,int iIndex, int indexTitleCerdits, Action<ProjectOperEntity> afterExecCmd)
        {
            // Keeps Media materials, and Title materials only when TextType is non-empty. For
            // example, a Media, a Title with empty TextType and a Transion give a list holding
            // just the Media.
            var lstValidType = lstMaterial.FindAll(t => t._Type == MaterialType.Media || (t._Type == MaterialType.Title && !string.IsNullOrEmpty(t.TextType)));
            // Fails on a negative insert index or when nothing passed the filter;
            // indexTitleCerdits is not checked here.
            if (iIndex < 0 || lstValidType.Count == 0)
            {
                return null;
            }

            return new BatchMedisAddCommand(lstValidType, iIndex, indexTitleCerdits, afterExecCmd);
        }

        /// <summary>
        /// 媒体倒放
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        public static IExecuteCommand SwitchClipReverse(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
                return null;

            // The same command class is returned whether the clip is reversed or not.
            return new MedisReverseEditCommand(clipContent, afterExecCmd);
        }

        /// <summary>
        /// 媒体删除
        /// </summary>
        /// <param name="lstClipContent">媒体剪辑</param>
        /// <returns></returns>
        public static BatchMedisDeleteCommand MedisDelete(List<AddClipContent> lstClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Performs no checks here: the list goes to the batch command as given.
            return new BatchMedisDeleteCommand(lstClipContent, afterExecCmd);
        }

        /// <summary>
        /// 媒体上添加特效
        /// </summary>
        /// <param name="clipContent">主媒体结点</param>
        /// <param name="stMaterial">动画素材</param>
        /// <param name="afterExecCmd">回调函数</param>
        /// <returns></returns>
        public static MedisEffectAddCommand MedisEffectAdd(AddClipContent clipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Adding an effect needs Unitity.HasMainClip to be true as well as a clip.
            if (!Unitity.HasMainClip() || clipContent == null)
            {
                return null;
            }

            return new MedisEffectAddCommand(clipContent, stMaterial, afterExecCmd);
        }

        /// <summary>
        /// 媒体上删除特效
        /// </summary>
        /// <param name="clipContent">主媒体结点</param>
        /// <param name="afterExecCmd">回调函数</param>
        /// <returns></returns>
        public static IExecuteCommand MedisEffectDelete(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Unlike adding, deleting only checks the clip for null and does not call HasMainClip.
            if (clipContent == null)
            {
                return null;
            }

            return new MedisEffectDeleteCommand(clipContent, afterExecCmd);
        }

        /// <summary>
        /// 媒体上删除动画特效
        /// </summary>
        /// <param name="clipContent">主媒体结点</param>
        /// <param name="afterExecCmd">回调函数</param>
        /// <returns></returns>
        public static IExecuteCommand MedisMotionDelete(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }

            return new MedisMotionDeleteCommand(clipContent, afterExecCmd);
        }

        /// <summary>
        /// 媒体上绘制运动特效
        /// </summary>
        /// <param name="clipContent">主媒体结点</param>
        /// <param name="stMaterial">动画素材</param>
        /// <param name="afterExecCmd">回调函数</param>
        /// <returns></returns>
        public static MedisMotionAddCommand MedisMotionAdd(AddClipContent clipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Has the same precondition as MedisEffectAdd: a main clip must exist and the clip
            // must be non-null.
            if (!Unitity.HasMainClip() || clipContent == null)
            {
                return null;
            }

            return new MedisMotionAddCommand(clipContent, stMaterial, afterExecCmd);
        }

        /// <summary>
        /// 媒体速度与方向
        /// </summary>
        /// <param name="stClipContent">资源结点</param>
        /// <param name="srcModel">媒体属性旧值</param>
        /// <param name="destModel">媒体属性新值</param>
        /// <param name="speed">速度</param>
        /// <param name="reverse">倒放</param>
        public static IExecuteCommand SetMedisSpeedReverse(AddClipContent stClipContent, SpeedEditPropertiesModel srcModel, SpeedEditPropertiesModel destModel, double speed, bool reverse, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // The old and new property models are used only by the check; the command gets just
            // the speed and reverse values.
            if (stClipContent == null || !Unitity.MediaCheckCanSetSpeed(stClipContent, srcModel, destModel, speed, reverse))
            {
                return null;
            }

            return new MedisSpeedCommand(stClipContent, speed, reverse, afterExecCmd);
        }

        /// <summary>
        /// 媒体基础属性
        /// </summary>
        /// <param name="stClipContent">资源结点</param>
        /// <param name="srcPropertiesModel">媒体属性旧值</param>
        /// <param name="changePropertiesModel">媒体属性新值</param>
        public static IExecuteCommand SetMediaPicBscEffect(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stClipContent == null)
            {
                return null;
            }

            // Chooses by RawModel.Category: Videos gives the video commands and Pictures gives the
            // picture commands. IsApplyAll on the new model picks the apply-all variant within
            // each branch.
            if (stClipContent.RawModel.Category == MediaType.Videos)
            {
                if (changePropertiesModel.IsApplyAll)
                {
                    return new MedisBscEffectApplyAllCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
                }

                return new MedisBscEffectCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
            }
            else if (stClipContent.RawModel.Category == MediaType.Pictures)
            {
                if (changePropertiesModel.IsApplyAll)
                {
                    return new PicEffectApplyAllCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
                }

                return new PicEffectCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
            }

            // Any category other than Videos or Pictures yields no command.
            return null;
        }

        /// <summary>
        /// 媒体（图片）旋转
        /// </summary>
        /// <param name="stClipContent">资源结点</param>
        /// <param name="srcPropertiesModel">媒体属性旧值</param>
        /// <param name="changePropertiesModel">媒体属性新值</param>
        public static IExecuteCommand SetMediaPicRotation(AddClipContent stClipContent, MedisRotationEditPropertiesModel srcPropertiesModel, MedisRotationEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stClipContent == null)
            {
                return null;
            }

            // Rotation is not checked beyond a non-null clip; both property models go to the
            // command.
            return new MedisRotationCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
        }

        /// <summary>
        /// 媒体音频
        /// </summary>
        /// <param name="stClipContent">资源结点</param>
        /// <param name="srcPropertiesModel">媒体属性旧值</param>
        /// <param name="changePropertiesModel">媒体属性新值</param>
        public static IExecuteCommand SetMedisBscAudio(AddClipContent stClipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stClipContent == null)
            {
                return null;
            }

            // Audio edits likewise need only a non-null clip.
            return new MedisAudioEditCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
        }

        /// <summary>
        /// 媒体裁切
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="trimLeft"></param>
        /// <param name="trimRight"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand TrimMedia(AddClipContent clipContent, int trimLeft, int trimRight, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }

            // These start values are overwritten by MediaCanTrim's out parameters.
            int newIn = 0;
            int newOut = 0;

            // MediaCanTrim turns the left and right trim amounts into new in and out points, so
            // the command gets the computed points, not the raw trim amounts.
            if (!Unitity.MediaCanTrim(clipContent, trimLeft, trimRight, out newIn, out newOut))
            {
                return null;
            }

            return new TrimMediaCommand(clipContent, newIn, newOut, afterExecCmd);
        }

        /// <summary>
        /// 媒体全裁切
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="newIn"></param>
        /// <param name="newOut"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MediaFullTrim(AddClipContent clipContent, int newIn, int newOut, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }

            // Full trim takes in and out points directly and skips the MediaCanTrim check that
            // TrimMedia uses.
            return new FullTrimMediaCommand(clipContent, newIn, newOut, afterExecCmd);
        }

        /// <summary>
        /// 媒体静音
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="mute"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand SetMedisMute(AddClipContent clipContent, bool mute, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }

            // One command class covers both muting and unmuting; the flag decides which.
            return new MuteMediaCommand(clipContent, mute, afterExecCmd);
        }
        
        /// <summary>
        /// 媒体分割
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="splitTime"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static SplitMediaCommand SplitMedia(AddClipContent clipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }

            // The split time is passed on without a range check here.
            return new SplitMediaCommand(clipContent, splitTime, afterExecCmd);
        }

        /// <summary>
        /// 转场添加
        /// </summary>
        /// <param name="stMaterial"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static TransitionAddCommand TransAdd(MaterialModel stMaterial, int index, Action<ProjectOperEntity> afterExecCmd)
        {
            // Only materials of type Transion are accepted.
            if (stMaterial == null || stMaterial._Type != MaterialType.Transion)
            {
                return null;
            }

            // Finds the clip before and after the given slot; both must be found for a transition
            // to be placed.
            Tuple<AddClipContent, AddClipContent> tuple = Unitity.FinTranThisNextMediaClip(index);
            AddClipContent stThisClip = tuple.Item1;
            AddClipContent stNextClip = tuple.Item2;

            if (stThisClip == null || stNextClip == null)
            {
                return null;
            }

            // Refused when TransitionsExist reports this material for the first clip's ID.
            if (Unitity.TransitionsExist(stMaterial, stThisClip.ID))
            {
                return null;
            }

            // The type is fixed to Normal and the layer to 1, and the same values feed both the
            // check and the command.
            TransitionType type = TransitionType.Normal;
            int layer = 1;

            if (!Unitity.CanApplyTransionType(stMaterial, layer, type, index))
            {
                return null;
            }

            return new TransitionAddCommand(stThisClip, stNextClip, stMaterial, type, layer, index, afterExecCmd);
        }

        /// <summary>
        /// 媒体移动
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="toIndex"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MediaMove(AddClipContent clipContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            // Starts as the requested index. If clipContent is null the || stops early,
            // MediaCanMove is never called and null is returned.
            int newToIndex = toIndex;

            if (clipContent == null || !Unitity.MediaCanMove(clipContent, toIndex, out newToIndex))
            {
                return null;
            }

            // The command gets the index adjusted by MediaCanMove, which may differ from toIndex.
            return new MediaMoveCommand(clipContent, newToIndex, afterExecCmd);
        }

        /// <summary>
        /// 转场挪动
        /// </summary>
        /// <param name="transitionContent"></param>
        /// <param name="toIndex"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand TransitionMove(AddTransitionContent transitionContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            // Unlike MediaMove, the index passed to the command is the caller's own, not an
            // adjusted one.
            if (transitionContent == null || !Unitity.TransitionCanMove(transitionContent, toIndex))
            {
                return null;
            }

            return new MoveTransitionCommand(transitionContent, toIndex, afterExecCmd);
        }

        /// <summary>
        /// 转场全应用
        /// </summary>
        /// <param name="stMaterial"></param>
        /// <returns></returns>
        public static IExecuteCommand TransitionApplyAll(MaterialModel stMaterial, List<AddClipContent> lstMedia = null, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // lstMedia defaults to null. It is given to the check and to the command unchanged, so
            // what null means is settled by those.
            if (stMaterial == null || !Unitity.TransitionCanApplyAll(lstMedia))
            {
                return null;
            }

            return new TransitionApplyAllCommand(stMaterial, lstMedia, afterExecCmd);
        }

        /// <summary>
        /// 媒体特效全应用
        /// </summary>
        /// <param name="stMaterial"></param>
        /// <param name="lstMedia"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MediaEffectApplyAll(MaterialModel stMaterial, List<AddClipContent> lstMedia = null, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Follows the same pattern as TransitionApplyAll, with the effect-specific check.
            if (stMaterial == null || !Unitity.MediaEffectCanApplyAll(lstMedia))
            {
                return null;
            }

            return new MediaEffectApplyAllCommand(stMaterial, lstMedia, afterExecCmd);
        }

        /// <summary>
        /// 转场修改
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand TransitionEdit(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }

            // IsApplyAll on the new properties picks the apply-all variant over the
            // single-transition edit.
            if (desEditProperties.IsApplyAll)
            {
                return new TransitionEditApplyAllCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
            }

            return new TransitionEditCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }

        /// <summary>
        /// 媒体裁切编辑
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MedisCropEdit(AddClipContent clipContent, CropEditModel srcEditProperties, CropEditModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }

            // Crop edits need only a non-null clip; both crop models go to the command.
            return new MedisCropEditCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }

        /// <summary>
        /// 媒体裁切删除
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MedisCropDelete(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }

            // Crop removal needs only a non-null clip.
            return new MedisCropDeleteCommand(clipContent, afterExecCmd);
        }

        /// <summary>
        /// 媒体全分割
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="lstSplitTime"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MediaFullSplit(AddClipContent clipContent, List<Tuple<int, int, string, string>> lstSplitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }

            // The list of split tuples goes to the command without checks here.
            return new FullSplitMediaCommand(clipContent, lstSplitTime, afterExecCmd);
        }
    }
}
