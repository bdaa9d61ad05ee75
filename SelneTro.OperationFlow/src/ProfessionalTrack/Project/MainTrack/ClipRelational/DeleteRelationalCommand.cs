/*
 * Composite command that deletes a main-track clip and, when sliceRelational is true, the clips
 * related to it. The constructor builds the child command list at once. The main clip's delete
 * comes first: a text delete for video text, a media delete otherwise. Then comes one delete per
 * related clip that MediaLogic finds, skipping ids listed in deleteAttachIds and any clip for
 * which the helper returns no command. Execute and UnExecute both run the children in list order
 * and merge their CommandModels, passing along each child's SendToCpp flag. AfterExecuteCmd
 * forwards to every child.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    /// <summary>
    /// 删除主轨片段及其关联片段
    /// 对应场景：普通删除、解除关联删除
    /// </summary>
    class DeleteRelationalCommand : BaseCommand
    {
        AddClipContent _clipContent;
        List<BaseCommand> _lstDeleteCommand;
        bool _sliceRelational;
        List<string> _deleteAttachIds;

        public DeleteRelationalCommand(AddClipContent clipContent,
            bool sliceRelational,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd, 
            List<string> deleteAttachIds)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _sliceRelational = sliceRelational;
            _deleteAttachIds = deleteAttachIds;
            // The child list is fixed here, so related clips are looked up once, when the command
            // is constructed, not when it runs.
            InitCommand();
        }
        void InitCommand()
        {
            _lstDeleteCommand = new List<BaseCommand>();
            DeleteMainClip();
            if (_sliceRelational)
            {
                DeleteRelationalClip();
            }
        }
        void DeleteMainClip()
        {
            // Both checks must pass for the text delete; any other text clip, and every non-text
            // clip, falls through to the media delete.
            if (_clipContent.RawModel._Type == Models.MaterialType.Text && _clipContent.RawModel.IsVideoText())
            {
                _lstDeleteCommand.Add(new BasicDeleteTextCommand(_clipContent, AfterExecCmd));
                return;
            }
            
            _lstDeleteCommand.Add(new BasicMediaDeleteCommand(_clipContent, AfterExecCmd));

        }

        void DeleteRelationalClip()
        {
            var lstRelational = GetMainClipRelational();
            foreach (var t in lstRelational)
            {
                // Ids the caller lists are left out; _deleteAttachIds must not be null when
                // sliceRelational is true, or Contains throws.
                if (_deleteAttachIds.Contains(t.ID)) continue;

                // The helper can return null, and such a clip simply gets no delete command.
                var command = ClipRelationalHelper.GenerateDeleteCommand(t, AfterExecCmd);
                if (command != null)
                {
                    _lstDeleteCommand.Add(command);
                }
            }
        }

        List<ContentBase> GetMainClipRelational()
        {
            using (MediaLogic trackLogic = new MediaLogic())
            {
                return trackLogic.GetMainClipRelational(_clipContent);
            }
        }


        public override void AfterCPPCmd(string msg)
        {
            //删除命令暂不处理
        }
        public override void AfterExecuteCmd()
        {
            _lstDeleteCommand.ForEach(t => t.AfterExecuteCmd());
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();
            // Children run in the order built: main clip first, then related clips.
            _lstDeleteCommand.ForEach(t => cmd.Combine(t.Execute(), t.SendToCpp));
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            // Undo walks the list in the same order as Execute.
            _lstDeleteCommand.ForEach(t => cmd.Combine(t.UnExecute(), t.SendToCpp));
            return cmd;
        }
    }
}
