/*
 * Applies an edit to a clip's basic video properties as one undoable command. Resize, rotate and
 * flip changes go through MediaLogic.EditLocationScale. Motions, filters and effects that are
 * present in the source properties but missing from the destination are removed by child delete
 * commands built at construction. Execute goes from source to destination, and UnExecute passes
 * the same models swapped and undoes the children. AfterExecuteCmd refreshes the project and the
 * children, then updates the preview and the property panel. _firstExecute separates the first
 * run, which stays at the constructor's frame, from later undo or redo runs, which seek to the
 * clip start and select the clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Video
{
    public class VideoBasicPropertiesEditCommand : EditBaseCommand<AddClipContent, VideoBasicPropertiesModel>
    {
       
        /// <summary>
        /// Each of the three child commands stays null when nothing of its kind is removed, and the
        /// null-conditional calls then skip it.
        /// </summary>
        private DeleteClipFilterCommand _deleteClipFilterCommand;

        private DeleteClipMotionCommand _deleteClipMotionCommand;
        
        private DeleteClipEffectCommand _deleteClipEffectCommand;

        /// <summary>
        /// Cleared at the end of the first AfterExecuteCmd, so every later call takes the undo/redo
        /// path.
        /// </summary>
        private bool _firstExecute=true; 
        public VideoBasicPropertiesEditCommand(int currentFrameIndex, AddClipContent clipContent, VideoBasicPropertiesModel srcPropertiesModel,
                                               VideoBasicPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) :
            base(currentFrameIndex, clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd)
        {
            //记录属性操作
            RecodeOperate(clipContent?.RawModel);
            InitCommand();
        }
        
        /// <summary>
        /// 属性操作记录
        /// </summary>
        /// <param name="material"></param>
        private void RecodeOperate(MaterialModel material)
        {
            // Logs a "property" operation labelled with the clip's file name.
            UserOperate?.GeneralOperate("property", "Video Property:" + material.FileName, false);
        }

        private void InitCommand()
        {
            // Only removals are detected, by ID: a source item whose ID is absent from the
            // destination is deleted. For example, source motions A and B with destination A yield
            // a delete command for B. Items present only in the destination are not handled here.
            IEnumerable<string> destMotionIds = DestProperties.Motions.Select(s => s.ID);
            List<AddFilterContent> delClipMotions = SrcProperties.Motions.Where(s => !destMotionIds.Contains(s.ID)).ToList();
            if (delClipMotions.Count > 0)
            {
                _deleteClipMotionCommand = new DeleteClipMotionCommand(ClipContent, delClipMotions, AfterExecCmd);
            }
            
            IEnumerable<string> destFilterIds = DestProperties.Filters.Select(s => s.ID);
            List<AddFilterContent> delClipFilters = SrcProperties.Filters.Where(s => !destFilterIds.Contains(s.ID)).ToList();
            if (delClipFilters.Count > 0)
            {
                _deleteClipFilterCommand = new DeleteClipFilterCommand(ClipContent, delClipFilters, AfterExecCmd);
            }
            
            
            IEnumerable<string> destEffectIds = DestProperties.Effects.Select(s => s.ID);
            List<AddFilterContent> delClipEffects = SrcProperties.Effects.Where(s => !destEffectIds.Contains(s.ID)).ToList();
            if (delClipEffects.Count > 0)
            {
                _deleteClipEffectCommand = new DeleteClipEffectCommand(ClipContent, delClipEffects, AfterExecCmd);
            }
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel cmdModel = new CommandModel();
            // The resize change is merged first, then the filter, motion and effect deletions, in
            // that order.
            EditResizeProperty(SrcProperties, DestProperties, cmdModel);
            cmdModel.Combine(_deleteClipFilterCommand?.Execute(), true);
            cmdModel.Combine(_deleteClipMotionCommand?.Execute(), true);
            cmdModel.Combine(_deleteClipEffectCommand?.Execute(), true);
            return cmdModel;
        }
        
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel cmdModel = new CommandModel();
            // Swapping the models makes EditResizeProperty apply the reverse change. Children are
            // undone in the same filter, motion, effect order.
            EditResizeProperty(DestProperties, SrcProperties, cmdModel);
            cmdModel.Combine(_deleteClipFilterCommand?.UnExecute(), true);
            cmdModel.Combine(_deleteClipMotionCommand?.UnExecute(), true);
            cmdModel.Combine(_deleteClipEffectCommand?.UnExecute(), true);
            return cmdModel;
        }
        
        private void EditResizeProperty(VideoBasicPropertiesModel srcVideoBasicProperties, VideoBasicPropertiesModel destVideoBasicProperties, CommandModel commandModel)
        {
            // Any exact difference in rotation, either scale, or either flip flag triggers the
            // edit, with no tolerance. When all of them match, MediaLogic is not called and
            // commandModel is left unchanged.
            if (Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Rotate - destVideoBasicProperties.ResizeEditProperties.Rotate) > 0 ||
                Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Scale_X - destVideoBasicProperties.ResizeEditProperties.Scale_X) > 0 ||
                Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Scale_Y - destVideoBasicProperties.ResizeEditProperties.Scale_Y) > 0 ||
                srcVideoBasicProperties.ResizeEditProperties.Flip_H != destVideoBasicProperties.ResizeEditProperties.Flip_H ||
                srcVideoBasicProperties.ResizeEditProperties.Flip_V != destVideoBasicProperties.ResizeEditProperties.Flip_V
                )
            {
                using (MediaLogic mediaLogic = new MediaLogic())
                {
                    // The old and new resize values are both passed to MediaLogic.
                    CommandModel resizeCmd = mediaLogic.EditLocationScale(ClipContent, srcVideoBasicProperties.ResizeEditProperties, destVideoBasicProperties.ResizeEditProperties);
                    commandModel.Combine(resizeCmd, true);
                }
            }
        }
        
        /// <summary>
        /// As an async void method, callers cannot await it or observe its completion.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _deleteClipFilterCommand?.AfterExecuteCmd();
            _deleteClipMotionCommand?.AfterExecuteCmd();
            _deleteClipEffectCommand?.AfterExecuteCmd();
            // On the first run the preview stays at the frame given to the constructor. Later runs
            // jump to the clip's BeginTime and reselect the clip.
            int seekTime = CurrentFrameIndex;
            if(_firstExecute == false)
            {
                seekTime = ClipContent.BeginTime;
                PreviewSeek(seekTime, false, null);
                await SetSelection(ClipContent);
            }
            // The final flag is false only on the first run.
            await UpdatePreviewEdit(seekTime, ClipContent.ID, false, !_firstExecute);
            await UpdatePropertyEdit(ClipContent);
            _firstExecute = false;
        }
        public override void AfterCPPCmd(string msg)
        {
        }

        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            // The selection is replaced by this clip alone, and the whole Selections list is sent
            // as a MultiSelectClip event.
            Selections.Add(new SelectedOperEntity(clipContent));

            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.MultiSelectClip,
                EventData = Selections
            });
        }
        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            // Refreshes the property panel for this one clip; the flag is true on every run after
            // the first.
            List<PropertyEditEntity> videoTextEdit = new List<PropertyEditEntity> {new PropertyEditEntity(clipContent)};
            await UpdatePropertyEdit(videoTextEdit, !_firstExecute);
        }
    }
}
