/*
 * Moves one edge of a track effect by a signed number of units, and undoes that by negating both
 * amounts. Trim turns the left/right pair into an edge selector plus one change value for
 * EffectLogic.TrimClip. Execute and UnExecute both end with the same UI notice of the effect's
 * begin and end times.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class BasicTrimTrackEffectCommand : BaseCommand
    {
        private AddFilterContent _filterContent;

        private int _leftChanged;

        private int _rightChanged;


        public BasicTrimTrackEffectCommand(AddFilterContent filterContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _filterContent = filterContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
        }

        public override void AfterExecuteCmd()
        {
            // The same notice is sent for both directions, because it reads the current times from
            // _filterContent.
            NotifyUiBeginEndTime(_filterContent, TimeLineItemType.TrackEffect);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();
            cmd.Combine(Trim(_leftChanged, _rightChanged));
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            // Undo negates each value; for example, an execute with (0, -30) is undone with (0,
            // 30), which moves the right edge back out.
            cmd.Combine(Trim(-_leftChanged, -_rightChanged));
            return cmd;
        }

        private CommandModel Trim(int leftChanged, int rightChanged)
        {
            // Only one edge is trimmed per call, chosen by GetAlignmentAndChanged.
            GetAlignmentAndChanged(leftChanged, rightChanged, out int alignment, out int changed);
            CommandModel cmd;
            using (EffectLogic effectLogic = new EffectLogic())
            {
                cmd = effectLogic.TrimClip(_filterContent, alignment, changed);
            }

            return cmd;
        }

        /// <summary>
        /// 获取定位的边，和该边的改变量
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="alignment"></param>
        /// <param name="changed"></param>
        private void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed)
        {
            // A non-zero left change wins: (5, 10) gives alignment 0 with change 5, and (0, -30)
            // gives alignment 1 with change -30. (0, 0) leaves alignment 0 with change 0. So 0
            // selects the left edge and 1 the right edge.
            alignment = 0;
            changed = 0;
            if (left != 0)
            {
                alignment = 0;
                changed = left;
            }
            else if (right != 0)
            {
                alignment = 1;
                changed = right;
            }
        }
    }
}
