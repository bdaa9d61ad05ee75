/*
 * Removes a given clip from the project as an undoable command: Execute deletes it through
 * MediaLogic.DeleteClip and UnExecute puts it back with AddClip. AfterExecuteCmd refreshes the
 * project and raises a material-counter event and a clip event. Their direction is the reverse of
 * the add command's: a delete lowers the count and reports ClipDeleteEvent, while an undo raises
 * it and reports ClipAddEvent.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 基础媒体：删除操作
    /// </summary>
    internal class BasicMediaDeleteCommand : BaseCommand
    {
        #region 属性

        /// <summary>
        /// 片段内容
        /// </summary>
        private AddClipContent _clipContent = null;

        #endregion

        #region 构造函数

        public BasicMediaDeleteCommand(AddClipContent clipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
        }

        #endregion
        #region AfterExecuteCmd

        /// <summary>
        /// Unlike the add command, nothing here checks IsBatchUpdate, so both events are sent on
        /// every call.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            var eventEntity = new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.MaterialSelectCounterEvent,
                EventData = new MaterialSelectCounterEntity
                {
                    MaterialModel = _clipContent.RawModel,
                    IsAdd = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? true : false
                }
            };
            AfterExecCmd?.Invoke(eventEntity);

            var projectOper = new ProfessionalTrackEventEntity
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.ClipAddEvent : ProfessionalTrackEventType.ClipDeleteEvent,
                EventData = _clipContent
            };

            AfterExecCmd?.Invoke(projectOper);
        }
        #endregion

        #region AfterCPPCmd
        public override void AfterCPPCmd(string msg)
        {

        }
        #endregion

        #region 执行命令：CommandModel Execute()

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            return Delete();
        }

        #endregion

        #region 撤消命令：CommandModel UnExecute()

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            // Re-adds the same clip object that Execute removed.
            return Add();
        }

        #endregion

        #region Add：添加媒体
        /// <summary>
        /// 添加媒体
        /// </summary>
        private CommandModel Add()
        {
            // The logic result is merged into a new CommandModel through Combine, whereas Delete
            // returns the logic result as it is.
            CommandModel stResultCmd = new CommandModel();

            //处理的项目逻辑
            using (var logic = new MediaLogic())
            {
                //执行逻辑代码
                CommandModel cmdMedia = logic.AddClip(_clipContent);

                //保存结果数据
                stResultCmd.Combine(cmdMedia);

            }

            //返回数据
            return stResultCmd;
        }
        #endregion

        #region Delete：删除媒体
        /// <summary>
        /// 删除媒体
        /// </summary>
        private CommandModel Delete()
        {
            CommandModel stResultCmd = new CommandModel();

            //处理的项目逻辑
            using (var logic = new MediaLogic())
            {
                //执行逻辑代码
                stResultCmd = logic.DeleteClip(_clipContent);
            }

            //返回数据
            return stResultCmd;
        }
        #endregion
    }
}
