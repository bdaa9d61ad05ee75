/*
 * Base for commands that edit one clip. It holds the clip, before-and-after property values of
 * type TS and the frame index, and it starts with an empty Selections list.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    public abstract class EditBaseCommand<T, TS> : BaseCommand where T : ContentBase
    {
        protected EditBaseCommand(
            int currentFrameIndex,
            T clipContent,
            TS srcProperties,
            TS destProperties,
            Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            CurrentFrameIndex = currentFrameIndex;
            ClipContent = clipContent;
            SrcProperties = srcProperties;
            DestProperties = destProperties;
            // Selections starts empty rather than null, so subclasses can add to it without a null
            // check.
            Selections = new List<SelectedOperEntity>();
        }

        public T ClipContent { get; }

        public TS SrcProperties { get; }

        public TS DestProperties { get; }

        protected int CurrentFrameIndex { get; private set; }
    }
}
