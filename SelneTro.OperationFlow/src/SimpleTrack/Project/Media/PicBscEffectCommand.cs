/*
 * Applies a batch of basic edits to an image clip as one undoable command: brightness, saturation
 * and contrast, a filter effect, a motion effect, a 3D LUT and a change of length. The constructor
 * compares the source and changed property models and creates a child command only for each part
 * that differs. Execute and UnExecute set or restore the three colour values directly, then run
 * whichever children exist in a fixed order and merge their results into one CommandModel. When a
 * trim exists, they end with a refresh of all video transitions. Post-execution and native
 * callbacks are forwarded to every child that was created.
 */
using System;
using System.Linq;

using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Interface;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Translation;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 图片类素材高级效果命令
    /// </summary>
    internal class PicBscEffectCommand : BaseCommand
    {
        //素材对象
        private AddClipContent _stClipContent = null;

        /// <summary>
        /// These are the source values. The filter and motion are taken from the first matching
        /// entry of each type in the clip's EffectIds, or null when there is none.
        /// </summary>
        private EffectStruct _srcEffect;
        private EffectStruct _changeEffect;

        //滤镜命令
        private EffectAddCommand _effectAddCommand = null;
        private EffectDeleteCommand _effectDeleteCommand = null;

        //动效命令
        private MotionAddCommand _motionAddCommand = null;
        private MotionDeleteCommand _motionDeleteCommand = null;


        //调整3DLUT命令
        private LUT3DCommand _LUT3DCommand = null;

        private MedisTrimCommand _medisTrimCommand = null;

        //执行后，回调方法
        private Action<ProjectOperEntity> _afterExecCmd = null;
        //当前命令操作类型：执行或撤销
        private string _executeType;
        /// <summary>
        /// Holds the clip length after the edit, excluding the frames shared with neighbouring
        /// transitions, as computed by GetClipDuration.
        /// </summary>
        private int _duration;

        /// <summary>
        /// True only when InitTrimCommand built a trim, which requires the frame count to change
        /// and CanTrim to return a nonzero left or right.
        /// </summary>
        public bool DurationChanged
        {
            get { return _medisTrimCommand != null; }
        }

        /// <summary>
        /// Reports the predicted visible length. It can differ from the clip's own Duration
        /// whenever transitions overlap the clip.
        /// </summary>
        public int Duration
        {
            get { return _duration; }
        }

        public AddClipContent ClipContent
        {
            get { return _stClipContent; }
        }
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="stClipContent"></param>
		/// <param name="srcPropertiesModel"></param>
		/// <param name="changePropertiesModel"></param>
		/// <param name="afterExecCmd"></param>
		public PicBscEffectCommand(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            // A clip with no filter or no motion entry leaves that member null, through
            // FirstOrDefault and the null-conditional access.
            _srcEffect = new EffectStruct()
            {
                Brightness = srcPropertiesModel.Brightness,
                Saturation = srcPropertiesModel.Saturation,
                Contrast = srcPropertiesModel.Contrast,
                EffectMaterial = _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == Models.MaterialType.EffectEngineFilter)?.RawModel,
                MotionMaterial = _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == Models.MaterialType.EffectEngineAnimation)?.RawModel
            };

            _changeEffect = new EffectStruct()
            {
                Brightness = changePropertiesModel.Brightness,
                Saturation = changePropertiesModel.Saturation,
                Contrast = changePropertiesModel.Contrast,
                EffectMaterial = changePropertiesModel.EffectMaterialModel,
                MotionMaterial = changePropertiesModel.MotionMaterialModel
            };

            _afterExecCmd = afterExecCmd;

            _duration = _stClipContent.Duration;

            //初始化命令
            InitCommand(srcPropertiesModel, changePropertiesModel);
        }

        private void InitCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            //初始化效果命令
            InitEffectCommand(srcPropertiesModel, changePropertiesModel);

            //初始化时长命令
            InitTrimCommand(srcPropertiesModel, changePropertiesModel);
        }

        private void InitEffectCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            // A target filter always yields an add, whether or not the source had one. A delete is
            // built only when the target has no filter and the source had one. When both are null,
            // neither command exists.
            if (_changeEffect.EffectMaterial != null)
            {
                _effectAddCommand = new EffectAddCommand(_stClipContent, _changeEffect.EffectMaterial, _afterExecCmd);
            }
            else if (_srcEffect.EffectMaterial != null)
            {
                _effectDeleteCommand = new EffectDeleteCommand(_stClipContent, _afterExecCmd);
            }

            // Motion effects follow the same rule as filters: an add takes priority over a delete.
            if (_changeEffect.MotionMaterial != null)
            {
                _motionAddCommand = new MotionAddCommand(_stClipContent, _changeEffect.MotionMaterial, _afterExecCmd);
            }
            else if (_srcEffect.MotionMaterial != null)
            {
                _motionDeleteCommand = new MotionDeleteCommand(_stClipContent, _afterExecCmd);
            }

            // A LUT command is built when the clip's current LUT label differs from the chosen
            // LUTItem label. changePropertiesModel.LUTItem is dereferenced here, so it must be
            // non-null.
            if (_stClipContent.AttributeInfo.LUT3D != changePropertiesModel.LUTItem.Label)
            {
                _LUT3DCommand = new LUT3DCommand(_stClipContent, srcPropertiesModel, changePropertiesModel);
            }
        }

        private void InitTrimCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            int left = 0;
            int right = 0;
            // A trim is considered only when the source frame count is a number and differs from
            // the target. A NaN source skips the trim entirely.
            if (!double.IsNaN(srcPropertiesModel.Frames) && srcPropertiesModel.Frames != changePropertiesModel.Frames)
            {
                //剪切参数
                int left_clip_transition = 0;
                int rigth_clip_transition = 0;
                using (IMediaLogic mediaLogic = new MediaLogic())
                {
                    // Fills in the frames this clip shares with the transitions before and after
                    // it.
                    mediaLogic.GetUpNextTransitionInOut(_stClipContent, ref left_clip_transition, ref rigth_clip_transition);
                }

                //计算最终总时长应该为多少
                var time = (int)(changePropertiesModel.Frames - (_stClipContent.Duration - left_clip_transition - rigth_clip_transition));
                if (time != 0)
                {
                    // When the speed is not 1, the length limit for trimming comes from
                    // GetSpeedPropertyLength instead of the raw FpsLength.
                    double speed = ClipHelper.GetSpeed(_stClipContent.Resource);
                    int propertyLength = _stClipContent.RawModel.FpsLength;
                    if (speed != 1)
                    {
                        propertyLength = ClipHelper.GetSpeedPropertyLength(_stClipContent, speed); 
                    }

                    //计算最终调整的left right值
                    using (ITrackLogic trackLogic = new TrackLogic())
                    {
                        // CanTrim splits the requested change into left and right adjustments
                        // within propertyLength and writes them back through the refs. Both values
                        // may stay 0.
                        trackLogic.CanTrim(_stClipContent, propertyLength, 0, time, ref left, ref right);
                    }

                    // No trim command is created when CanTrim allows no change on either side.
                    if (left != 0 || right != 0)
                    {
                        _medisTrimCommand = new MedisTrimCommand(_stClipContent, left, right, _afterExecCmd, false);
                    }
                }
            }

            // This runs whether or not a trim was built. With left and right still at 0, it yields
            // the current visible length.
            _duration = GetClipDuration(_stClipContent, left, right);
        }

        /// <summary>
        /// 重做
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();

            // The colour values come first in the combined command, ahead of every child.
            cmdModel.Combine(ChangeEffect());
            // 1.trim
            if (_medisTrimCommand != null)
            {
                var execute = _medisTrimCommand.Execute();
                cmdModel.Combine(execute);
            }

            // 2.添加滤镜
            if (_effectAddCommand != null)
            {
                var execute = _effectAddCommand.Execute();
                cmdModel.Combine(execute);
            }

            // 3.删除滤镜
            if (_effectDeleteCommand != null)
            {
                var execute = _effectDeleteCommand.Execute();
                cmdModel.Combine(execute);
            }

            // 4.添加动效
            if (_motionAddCommand != null)
            {
                var execute = _motionAddCommand.Execute();
                cmdModel.Combine(execute);
            }

            // 5.删除动效
            if (_motionDeleteCommand != null)
            {
                var execute = _motionDeleteCommand.Execute();
                cmdModel.Combine(execute);
            }

            // 6.设置LUT3D
            if (_LUT3DCommand != null)
            {
                var execute = _LUT3DCommand.Execute();
                cmdModel.Combine(execute);
            }

            // The transition refresh is appended after all child results. It is empty when no trim
            // exists.
            cmdModel.Combine(UpdateAllVideoTransition());

            return cmdModel;
        }

        /// <summary>
        /// 撤销
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();

            // Undo restores the source colour values first. It then undoes the children in the
            // same order Execute ran them, not in reverse.
            cmdModel.Combine(RecoveryEffect());

            // 1.trim
            if (_medisTrimCommand != null)
            {
                var execute = _medisTrimCommand.UnExecute();
                cmdModel.Combine(execute);
            }

            // 2.添加滤镜
            if (_effectAddCommand != null)
            {
                var execute = _effectAddCommand.UnExecute();
                cmdModel.Combine(execute);
            }

            // 3.删除滤镜
            if (_effectDeleteCommand != null)
            {
                var execute = _effectDeleteCommand.UnExecute();
                cmdModel.Combine(execute);
            }

            // 4.添加动效
            if (_motionAddCommand != null)
            {
                var execute = _motionAddCommand.UnExecute();
                cmdModel.Combine(execute);
            }

            // 5.删除动效
            if (_motionDeleteCommand != null)
            {
                var execute = _motionDeleteCommand.UnExecute();
                cmdModel.Combine(execute);
            }

            // 6.设置LUT3D
            if (_LUT3DCommand != null)
            {
                var execute = _LUT3DCommand.UnExecute();
                cmdModel.Combine(execute);
            }

            cmdModel.Combine(UpdateAllVideoTransition());

            return cmdModel;
        }

        /// <summary>
        /// Forwards the post-execution step to each child that exists, in the order trim, filter,
        /// motion, LUT.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            //cpp回调
            _medisTrimCommand?.AfterExecuteCmd();

            _effectAddCommand?.AfterExecuteCmd();
            _effectDeleteCommand?.AfterExecuteCmd();
            _motionAddCommand?.AfterExecuteCmd();
            _motionDeleteCommand?.AfterExecuteCmd();

            _LUT3DCommand?.AfterExecuteCmd();
        }

        /// <summary>
        /// Each existing child receives the same native message.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            //后台任务排队完成消息
            _medisTrimCommand?.AfterCPPCmd(msg);

            _effectAddCommand?.AfterCPPCmd(msg);
            _effectDeleteCommand?.AfterCPPCmd(msg);
            _motionAddCommand?.AfterCPPCmd(msg);
            _motionDeleteCommand?.AfterCPPCmd(msg);

            _LUT3DCommand?.AfterCPPCmd(msg);
        }

        private CommandModel ChangeEffect()
        {
            CommandModel cmd = new CommandModel();
            // This runs only when at least one of the three values differs. Otherwise an empty
            // CommandModel is returned, for example when only the filter or LUT changed.
            if (_changeEffect.Brightness != _srcEffect.Brightness
                || _changeEffect.Saturation != _srcEffect.Saturation
                || _changeEffect.Contrast != _srcEffect.Contrast)
            {
                using (IMediaLogic mediaLogic = new MediaLogic())
                {
                    var resultModels = mediaLogic.ChangeEffect(_stClipContent, _changeEffect.Brightness, _changeEffect.Saturation, _changeEffect.Contrast);
                    cmd.Combine(resultModels);
                }
            }

            return cmd;
        }

        private CommandModel RecoveryEffect()
        {
            CommandModel cmd = new CommandModel();
            // Uses the same test as ChangeEffect, but writes back the source values instead of the
            // target ones.
            if (_changeEffect.Brightness != _srcEffect.Brightness
                || _changeEffect.Saturation != _srcEffect.Saturation
                || _changeEffect.Contrast != _srcEffect.Contrast)
            {
                using (IMediaLogic mediaLogic = new MediaLogic())
                {
                    var resultModels = mediaLogic.ChangeEffect(_stClipContent, _srcEffect.Brightness, _srcEffect.Saturation, _srcEffect.Contrast);
                    cmd.Combine(resultModels);
                }
            }

            return cmd;
        }

        private int GetClipDuration(AddClipContent clipContent, int leftChange, int rightChange)
        {
            int leftTransition = 0;
            int rightTransition = 0;
            using (IMediaLogic mediaLogic = new MediaLogic())
            {
                mediaLogic.GetUpNextTransitionInOut(clipContent, ref leftTransition, ref rightTransition);
            }
            // Example: Duration 100, leftChange 0, rightChange 35 and transitions of 10 and 5 give
            // 100 + 0 + 35 - 10 - 5 = 120.
            return clipContent.Duration + leftChange + rightChange - leftTransition - rightTransition;
        }

        private CommandModel UpdateAllVideoTransition()
        {
            // Returns an empty CommandModel when no trim was built, so transitions are
            // recalculated only after a length change.
            if (_medisTrimCommand == null)
            {
                return new CommandModel();
            }

            using (var transitionLogic = new TransitionLogic())
            {
                return transitionLogic.UpdateAllVideoTransition();
            }
        }
    }
}
