/*
 * Splits an audio clip at a timeline position into two undoable parts. The original clip is
 * trimmed to end at the split, and a new clip built from the same raw material covers the rest,
 * carrying the original's effects, speed and reverse setting. Both parts are prepared once, in the
 * constructor. Execute runs the trim and then the add, and UnExecute runs them in reverse order.
 * If the split would leave either part shorter than the minimum length, no part is created and the
 * command does nothing.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// <summary>
    /// 裁剪片段命令
    /// </summary>
    public class SplitAudioCommand : BaseCommand
    {
        #region 成员变量
        private AudioClipContent _audioClipContent;
        /// <summary>
        /// The split time is on the same scale as the clip's BlankLength, since the left length is
        /// the difference of the two.
        /// </summary>
        private int _splitTime; //分割的时间片位置
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        private AddAudioCommand _audioAddCommand;
        private TrimAudioAndEffectCommand _trimAudioAndEffectCommand;
        #endregion

        #region 外部需要属性

        /// <summary>
        /// Holds the new right part after Execute and the original clip after UnExecute.
        /// </summary>
        public AudioClipContent Selection;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="audioClipContent"></param>
        /// <param name="afterExecCmd"></param>
        public SplitAudioCommand(AudioClipContent audioClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            this._audioClipContent = audioClipContent;
            this._splitTime = splitTime;
            this._afterExecCmd = afterExecCmd;

            InitCommand();
        }
        


        /// <summary>
        /// 命令执行之后的响应，可以在此处执行一些UI刷新以及消息派发
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // Follow-up calls run in the order the sub-commands ran: trim then add after Execute,
            // add then trim after undo.
            if(this._executeType== ProjectConst.CmdExecuteType)
            {                
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
                _audioAddCommand?.AfterExecuteCmd();
            }
            else
            {   
                _audioAddCommand?.AfterExecuteCmd();
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }

            ProjectOperEntity beforeEntity = new ProjectOperEntity() {
                Status=ProjectOperStatus.SplitAudioClip, AudioClipContent=this._audioClipContent,
                SeekTime = _splitTime
            };
            // Both Execute and undo send two notifications: the split, carrying the original clip
            // and the split time, and then a selection change at the same time.
            this._afterExecCmd?.Invoke(beforeEntity);
            this._afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.ClipSeletedChanged, SeekTime = _splitTime });
            
        }

        /// <summary>
        /// C++执行一条命令之后的响应，例如获取和解析命令的返回数据，如在本方法调用后更新工程信息
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {            
            _trimAudioAndEffectCommand?.AfterCPPCmd(msg);
            _audioAddCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// 命令执行
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = ProjectConst.CmdExecuteType;
            CommandModel stCmd = new CommandModel();
            if (_trimAudioAndEffectCommand != null)
            {
                var context = _trimAudioAndEffectCommand.Execute();
                stCmd.Combine(context);
            }

            if (_audioAddCommand != null)
            {
                var context = _audioAddCommand.Execute();
                stCmd.Combine(context);
                // Selection moves to the newly added right part.
                Selection = _audioAddCommand.Selection;
            }

            return stCmd;
        }

        /// <summary>
        /// 撤销命令执行
        /// </summary>
        public override CommandModel UnExecute()
        {
            this._executeType = ProjectConst.CmdUnExecuteType;

            CommandModel stCmd = new CommandModel();
            // Undo removes the added part before restoring the trimmed length, the reverse of
            // Execute.
            if (_audioAddCommand != null)
            {
                var context = _audioAddCommand.UnExecute();
                stCmd.Combine(context);
            }

            if (_trimAudioAndEffectCommand != null)
            {
                var context = _trimAudioAndEffectCommand.UnExecute();
                stCmd.Combine(context);
            }
            Selection = _audioClipContent;
            return stCmd;
        }

        #region 辅助方法
        /// <summary>
        /// 初始化输入参数
        /// </summary>
        private void InitCommand()
        {
            if (this._audioClipContent == null)
                return;
            //判断拆分时间是否符合要求
            int blackLength = int.Parse(this._audioClipContent.ClipData.BlankLength);
            // BlankLength, In and Out are strings, and int.Parse throws on any that is not an
            // integer. TimeConverter.GetFPSLength converts the source span, Out minus In, into the
            // clip's length.
            int fileIn = int.Parse(this._audioClipContent.ClipData.In);
            int fileFPSLength = TimeConverter.GetFPSLength((int.Parse(this._audioClipContent.ClipData.Out) - fileIn));

            //拆分左侧时间
            int leftTime = _splitTime - blackLength;
            //拆分右侧时间
            int rightTime = fileFPSLength - leftTime;

            // Example: BlankLength 100, a split at 220 and a converted length of 300 give leftTime
            // 120 and rightTime 180, and both parts are kept if each is at least GetMinFPS. If
            // either part falls below the minimum, the method returns here and both sub-commands
            // stay null, so Execute and UnExecute return empty command data.
            if (leftTime < TimeConverter.GetMinFPS() || rightTime < TimeConverter.GetMinFPS())
            {
                return;
            }

            //拆分之后左侧的tail
            int newTail = fileIn + leftTime;
            //拆分之后右侧的Head
            int newHead = blackLength + leftTime;

            //拆分左侧
            this._trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(this._audioClipContent, 0, -rightTime, true,this._afterExecCmd);

            //拆分右侧
            List<AddFilterContent> effects = new List<AddFilterContent>();
            // The right part receives its own list holding the original clip's effects. The left
            // part is trimmed by moving its right edge by -rightTime.
            if (this._audioClipContent.Effects.Any())
            {
                effects.AddRange(this._audioClipContent.Effects);
            }
            // Speed and reverse are read from the original clip's resource and passed to the new
            // part. Continuing the example with In 20, the new part gets head 220 (BlankLength
            // plus leftTime), tail 140 (In plus leftTime) and length 180.
            double speed = 1.0;
            bool isReverse = false;
            using(AudioLogic logic = new AudioLogic())
            {
                isReverse = logic.GetIsReverse(_audioClipContent.ClipData.Resource);
                speed = logic.GetSpeedValue(_audioClipContent.ClipData.Resource);
            }
            _audioAddCommand = new AddAudioCommand(this._audioClipContent.ClipData.RawModel, newHead, newTail, rightTime,speed, isReverse,effects,true,_afterExecCmd);
        }

        #endregion
    }
}
