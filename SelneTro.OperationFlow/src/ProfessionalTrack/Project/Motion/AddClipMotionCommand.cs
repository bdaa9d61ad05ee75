/*
 * Adds a motion effect to a single clip, and undo removes it again. The first Execute asks
 * MediaLogic to build the effect from the material and keeps the returned filter content. Every
 * later Execute (redo) re-adds that same filter content, so its ID stays the one DeleteMotion
 * uses. Both directions clear and then reselect the clip. AfterExecuteCmd raises AddClipMotion
 * after execute or RedoClipMotion after undo, with the filter content as event data.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Threading.Tasks;
using SelneTro.Models.Ext;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion
{
    public class AddClipMotionCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;
        private readonly MaterialModel _material;
        private AddFilterContent _filterContent;

        public AddClipMotionCommand(AddClipContent clipContent,MaterialModel material,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _material = material;
            // The view seeks to the clip's start.
            SeekFrame = _clipContent.BeginTime;

        }

        public override void AfterExecuteCmd()
        {
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = CurrentCmdExecuteType is CmdExecuteType.Execute
                    ? ProfessionalTrackEventType.AddClipMotion
                    : ProfessionalTrackEventType.RedoClipMotion,

                EventData = _filterContent

            });
        }

        public override void AfterCPPCmd(string msg)
        {
          
        }

        public override CommandModel Execute()
        {
            ClearSelections();
            this.CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel st = AddMotion();
            SetSelections();
            return st;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            this.CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel st = DeleteMotion();
            SetSelections();
            return st;
        }

        #region 私有

        private CommandModel AddMotion()
        {
            using (var mediaLogic = new MediaLogic())
            {
                // _filterContent is null only before the first Execute. After that, redo reuses
                // the stored effect instead of creating a new one.
                if (_filterContent == null)
                {
                    Tuple<AddFilterContent, CommandModel> res = mediaLogic.AddMotion(_clipContent,_material);
                    _filterContent = res.Item1;
                    return res.Item2;
                }
                else
                {
                    return mediaLogic.AddMotion(_clipContent, _filterContent);
                }
            }
        }

        private CommandModel DeleteMotion()
        {
            using (var mediaLogic = new MediaLogic())
            {
                // This depends on Execute having run first, since _filterContent is set only
                // there.
                return mediaLogic.DeleteMotion(_clipContent, _filterContent.ID);
            }
        }

        private void ClearSelections()
        {
            //新剪辑会自动选中
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            this.Selections.Add(new SelectedOperEntity(_clipContent));
            this.PropertyEdits.Add(new PropertyEditEntity(_clipContent));
        }

        #endregion
    }
}
