/*
 * Applies a clip's colour edits as one undoable command. Brightness, saturation and contrast go
 * through MediaLogic.ChangeColorEffect. A LUT change goes through a child LutEditCommand, created
 * only when the clip's current LUT label differs from the destination. Execute and UnExecute run
 * the same steps with source and destination swapped. AfterExecuteCmd refreshes the project and
 * the preview, reselecting the clip on undo or redo. VideoColorPropertiesApplyAllCommand builds
 * one such edit command for every media clip on the originating clip's track, each with its own
 * current colours as source and a shared destination.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Video
{
    public class VideoColorPropertiesEditCommand : EditBaseCommand<AddClipContent,VideoColorPropertiesModel>
    {
        
        /// <summary>
        /// Public read-only from outside; it stays null when the LUT does not change.
        /// </summary>
        public LutEditCommand LutEditCommand { get; private set; }
        
        private bool _firstExecute = true;

        public VideoColorPropertiesEditCommand(int currentFrameIndex, AddClipContent clipContent, VideoColorPropertiesModel srcPropertiesModel,
                                               VideoColorPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) :
            base(currentFrameIndex, clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd)
        {
            InitCommand();
        }

        private void InitCommand()
        {
            // The clip's LUT is compared with the destination once, at construction; a later
            // change to the clip does not add or drop the child.
            if (ClipContent.AttributeInfo.LUT3D != DestProperties.LutItem.Label )
            {
                LutEditCommand =
                    new LutEditCommand(CurrentFrameIndex, ClipContent, SrcProperties.LutItem, DestProperties.LutItem, AfterExecCmd);
            }
            
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel cmdModel = new CommandModel();
            EditColorProperty(SrcProperties, DestProperties, cmdModel);
            if (LutEditCommand != null)
            {
                CommandModel lutCmd = LutEditCommand.Execute();
                cmdModel.Combine(lutCmd, true);
            }
            return cmdModel;
        }
        
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel cmdModel = new CommandModel();
            EditColorProperty(DestProperties, SrcProperties, cmdModel);
            if (LutEditCommand != null)
            {
                CommandModel lutCmd = LutEditCommand.UnExecute();
                cmdModel.Combine(lutCmd, true);
            }
            return cmdModel;
        }
        
        private void EditColorProperty(VideoColorPropertiesModel srcVideoColorProperties, VideoColorPropertiesModel destVideoColorProperties, CommandModel commandModel)
        {
            // Differences are exact. Only the destination values are passed, so undo, which swaps
            // the models, restores the original colours.
            if (Math.Abs(srcVideoColorProperties.Contrast - destVideoColorProperties.Contrast) > 0 ||
                Math.Abs(srcVideoColorProperties.Saturation - destVideoColorProperties.Saturation) > 0 ||
                Math.Abs(srcVideoColorProperties.Brightness - destVideoColorProperties.Brightness) > 0
            )
            {
                using (MediaLogic mediaLogic = new MediaLogic())
                {
                    CommandModel ColorCmd = mediaLogic.ChangeColorEffect(ClipContent,
                                                                         destVideoColorProperties.Brightness,
                                                                         destVideoColorProperties.Saturation,
                                                                         destVideoColorProperties.Contrast);
                    commandModel.Combine(ColorCmd, true);
                }
            }
        }
        
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // The LUT child is notified before the preview and the property panel update.
            LutEditCommand?.AfterExecuteCmd();
            int seekTime = CurrentFrameIndex;
            // Later runs seek to the clip's BeginTime and reselect it, while the first run stays
            // at CurrentFrameIndex.
            if(_firstExecute == false)
            {
                seekTime = ClipContent.BeginTime;
                PreviewSeek(seekTime, false, null);
                await SetSelection();
            }
            await UpdatePreviewEdit(seekTime, ClipContent.ID, false, !_firstExecute);
            await UpdatePropertyEdit();
            // Set after the awaits, so it flips only once the refreshes have completed.
            _firstExecute = false;
        }
        
        private async Task UpdatePropertyEdit()
        {
            List<PropertyEditEntity> videoTextEdit = new List<PropertyEditEntity> { new PropertyEditEntity(ClipContent) };
            await UpdatePropertyEdit(videoTextEdit, !_firstExecute);
        }

        public override void AfterCPPCmd(string msg)
        {
            // Forwards the message only to the LUT child; it does nothing when there is no LUT
            // change.
            LutEditCommand?.AfterCPPCmd(msg);
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(ClipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.MultiSelectClip,
                EventData = Selections
            });
        }
    }
    public sealed class VideoColorPropertiesApplyAllCommand : ApplyAllBaseCommand<AddClipContent, VideoColorPropertiesModel>
    {
        public VideoColorPropertiesApplyAllCommand(int currentFrameIndex, AddClipContent clipContent, VideoColorPropertiesModel srcProperties, VideoColorPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(currentFrameIndex, clipContent, srcProperties, destProperties, afterExecCmd)
        {
            InitApplyAllCommand();
        }

        protected override void InitApplyAllCommand()
        {
            IList<AddClipContent> allClipContents;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // Collects every media clip on the originating clip's track, as returned by
                // FindAllMediaClip.
                allClipContents = mediaLogic.FindAllMediaClip(ClipContent.TrackID);
            }
            
            // A null result leaves ApplyAllCommands unset and creates no children.
            if (allClipContents == null)
            {
                return;
            }
            ApplyAllCommands = new List<BaseCommand>(allClipContents.Count);
            foreach (var itemClipContent in allClipContents)
            {
                // Each clip's own current colours, read at construction, become its undo target.
                VideoColorPropertiesModel srcProperties= VideoColorPropertiesModel.CreateVideoColorPropertiesModel(itemClipContent, false);
                // All children share one DestProperties instance and frame index, and each makes
                // its own LUT decision.
                ApplyAllCommands.Add(new VideoColorPropertiesEditCommand(CurrentFrameIndex, itemClipContent, srcProperties, DestProperties, AfterExecCmd));
            }
        }
        
        protected override async Task SetSelection()
        {
            Selections.Clear();
            // Only the clip that started the apply-all is selected, not every clip that was
            // changed.
            Selections.Add(new SelectedOperEntity(ClipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.MultiSelectClip,
                EventData = Selections
            });
        }
    }
}
