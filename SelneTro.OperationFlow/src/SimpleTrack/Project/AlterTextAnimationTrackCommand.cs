/*
 * Moves a text or animation clip to another track level as an undoable command. Execute moves it
 * to the level given at construction, and UnExecute moves it back to the level the clip had when
 * the command was created. Both collect the work returned by TextLogic or AnimationLogic into a
 * new CommandModel. Each run saves the clip's track ID before moving it and records whether it was
 * an execute or an undo. AfterExecuteCmd reads both, so it is only meaningful after one of those
 * runs.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{

    /// <summary>
    /// 文本，动画拖动轨道
    /// </summary>
    internal class AlterTextAnimationTrackCommand : BaseCommand
    {
        /// <summary>
        /// 添加内容
        /// </summary>
        private AddClipContent _clipContent;

        /// <summary>
        /// Target level used by Execute.
        /// </summary>
        private int _trackLevel;
        /// <summary>
        /// 源轨道层级
        /// </summary>
        private int _srcTrackLevel;
        /// <summary>
        /// 源轨道id
        /// </summary>
        private string _srcTrackID;
        /// <summary>
        /// 回调函数
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// 执行类型
        /// </summary>
        private string _executeType;

        /// <summary>
        /// 初始化命令
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="trackLevel"></param>
        public AlterTextAnimationTrackCommand(AddClipContent clipContent, int trackLevel, Action<ProjectOperEntity> afterExecCmd)
        {
            this._clipContent = clipContent;
            this._trackLevel = trackLevel;
            this._afterExecCmd = afterExecCmd;
            // Read once here, so undo restores the level from creation time, not the level at the
            // last Execute.
            _srcTrackLevel = clipContent.GetTrackLevel();
        }


        public override void AfterExecuteCmd()
        {
            string trackID = this._clipContent.TrackID;

            // After an undo, the callback gets the track ID saved before the undo's move, instead
            // of the clip's current ID.
            if (this._executeType == "UnExecute")
            {
                trackID = this._srcTrackID;
            }

            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AlterTextAnimationTrack,
                ClipContent = this._clipContent,
                Tag = trackID
            });
        }

        /// <summary>
        /// Messages from the native side are ignored by this command.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            // Read by AfterExecuteCmd to choose which track ID to report.
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();

            AlterTextAnimationTrack(this._trackLevel, stCmd);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();

            AlterTextAnimationTrack(this._srcTrackLevel, stCmd);

            return stCmd;
        }

        /// <summary>
        /// 更改文本、动画层级
        /// </summary>
        /// <param name="trackLevel"></param>
        /// <param name="stCmd"></param>
        private void AlterTextAnimationTrack(int trackLevel, CommandModel stCmd)
        {
            // Overwritten on every run before the move. A clip that is neither text nor animation
            // leaves stCmd as it was created.
            _srcTrackID = this._clipContent.TrackID;

            //文本
            if (this._clipContent.RawModel._Type == SelneTro.Models.MaterialType.Text)
            {
                using (TextLogic textLogic = new TextLogic())
                {
                    var cmdModel = textLogic.AlterTrack(this._clipContent, trackLevel);
                    stCmd.Combine(cmdModel, true);
                }
            }
            //动画
            else if (this._clipContent.RawModel._Type == SelneTro.Models.MaterialType.Animation)
            {
                using (AnimationLogic logic = new AnimationLogic())
                {
                    var cmdModel = logic.AlterTrack(this._clipContent, trackLevel);
                    stCmd.Combine(cmdModel, true);
                }
            }
        }
    }
}
