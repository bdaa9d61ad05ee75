/*
 * Applies one set of image color properties to every picture clip on the same track as the given
 * clip. The constructor collects those clips once and builds one ImageColorPropertiesEditCommand
 * for each clip. Each child command starts from that clip's own current colors, and all of them
 * share the same destination. Execute and UnExecute run the base command's logic and then append a
 * placeholder result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Image
{
    public sealed class ImageColorPropertiesApplyAllCommand : ApplyAllBaseCommand<AddClipContent, ImageColorPropertiesModel>
    {
        public ImageColorPropertiesApplyAllCommand(int currentFrameIndex, AddClipContent clipContent, ImageColorPropertiesModel srcProperties, ImageColorPropertiesModel destProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(
            currentFrameIndex, clipContent, srcProperties, destProperties, afterExecCmd)
        {
            //初始化ApplyAll命令, 便于Execute或UnExecute
            InitApplyAllCommand();
        }
        public override CommandModel Execute()
        {
            var commandModel = new CommandModel();
            // The base result comes first, and the placeholder is appended after it in both
            // directions.
            commandModel.Combine(base.Execute());
            commandModel.Combine(AppendPlaceholder());

            return commandModel;
        }
        public override CommandModel UnExecute()
        {
            var commandModel = new CommandModel();
            commandModel.Combine(base.UnExecute());
            commandModel.Combine(AppendPlaceholder());
            return commandModel;
        }

        /// <summary>
        /// Makes the source clip the only entry in Selections and raises a DeselectAll event that
        /// carries that list.
        /// </summary>
        protected override async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(ClipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.DeselectAll,
                EventData = Selections
            });
        }


        /// <summary>
        /// Called from the constructor, so the set of clips is fixed when the command is built, and
        /// clips added to the track later are not affected.
        /// </summary>
        protected override void InitApplyAllCommand()
        {
            IList<AddClipContent> addClipContents;
            using (var mediaLogic = new MediaLogic())
            {
                addClipContents = mediaLogic.FindAllPicClip(ClipContent.TrackID);
            }

            // If MediaLogic returns null, the method returns early and does not assign
            // ApplyAllCommands.
            if (addClipContents == null)
                return;
            ApplyAllCommands=new List<BaseCommand>(addClipContents.Count);    
            // 根据Image剪辑片段创建ImageColorPropertiesEditCommand
            foreach (var addClipContent in addClipContents)
            {
                // Each clip's source model is taken from its own current state, so undo returns
                // every clip to its own earlier colors and not to the source clip's colors.
                var currBasicModel = ImageColorPropertiesModel.CreateImageColorPropertiesModel(addClipContent);
                ApplyAllCommands.Add(
                    new ImageColorPropertiesEditCommand(CurrentFrameIndex, addClipContent, currBasicModel,
                        DestProperties, AfterExecCmd));
            }
        }
    }
}
