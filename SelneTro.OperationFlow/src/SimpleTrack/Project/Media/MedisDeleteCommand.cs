/*
 * Deletes one clip from the timeline as an undoable command, and undoes the delete by inserting
 * the same clip object again. Execute and UnExecute record in _executeType which of them ran, and
 * AfterExecuteCmd reads it. AfterExecuteCmd always sends UnlockTimeLine tagged with whether the
 * run was an undo. It then sends RefreshProject after a delete or UpdateClipInfo after an undo.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Media;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 删除媒体命令
    /// </summary>
    class MedisDeleteCommand : BaseCommand
    {
        private SelneTro.Models.JsonModels.AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Holds "Execute" or "UnExecute"; it stays null until one of them runs, and null is
        /// treated as not an undo.
        /// </summary>
        private string _executeType;

        public MedisDeleteCommand(SelneTro.Models.JsonModels.AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _afterExecCmd = afterExecCmd;
        }

        /// <summary>
        /// 执行完命令后,调用此方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            //解锁
            var pos = new ProjectOperEntity() { Status = ProjectOperStatus.UnlockTimeLine, ClipContent = this._clipContent };
            // The undo flag rides in Tag so that the UnlockTimeLine handler can tell a delete from
            // a restore.
            bool isUndo = _executeType == "UnExecute";
            pos.Tag = isUndo;
            if (_afterExecCmd != null) _afterExecCmd(pos);

            //刷新项目 
            ProjectOperEntity pos2 = new ProjectOperEntity() { Status = ProjectOperStatus.RefreshProject, ClipContent = this._clipContent };
            if (_executeType == "UnExecute")
            {
                // After an undo, only the clip info is updated instead of the whole project being
                // refreshed.
                pos2.Status = ProjectOperStatus.UpdateClipInfo;
            }
            if (_afterExecCmd != null) _afterExecCmd(pos2);
        }

        /// <summary>
        /// CPP执行完命令后,调用此方法
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        #region 接口成员

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return Delete();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            return Add();
        }


        private SelneTro.Communication.CommandModel Add()
        {
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            using (MediaLogic logic = new MediaLogic())
            {
                // Re-insertion uses the Index stored on the clip object, so the clip returns to
                // the position that field holds.
                SelneTro.Communication.CommandModel tempStCmd = logic.InsertClip(_clipContent, _clipContent.Index);
                stCmd.Combine(tempStCmd);
            }
            return stCmd;
        }
        private SelneTro.Communication.CommandModel Delete()
        {
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            using (MediaLogic logic = new MediaLogic())
            {
                // The CommandModel from DeleteClip replaces the empty one created above rather
                // than being combined into it.
                stCmd = logic.DeleteClip(_clipContent);
            }
            return stCmd;
        }
        #endregion
    }
}
