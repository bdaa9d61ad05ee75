using SelneTro.AutoTaskService;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// Applies a new speed and reverse setting to a clip, and restores the old one on undo. At
    /// construction it snapshots the clip's in and out points, source start and duration, service
    /// and resource into _srcData, and asks MediaLogic once for the target values in _destData.
    /// Execute passes the target in, out, service and resource with the new length to
    /// SetMediaSpeedAndReverse; UnExecute passes the snapshot with the original length. Both calls
    /// overwrite _inFrame and _outFrame through out parameters.
    /// </summary>
    internal class SpeedMediaCommand : BaseCommand
    {
        private readonly SelneTro.Models.JsonModels.AddClipContent _clipContent;

        private readonly bool _reverse;

        private readonly double _speed;

        private readonly int _speedLength;

        private readonly int _srcIn;

        private readonly int _srcOut;

        private readonly double _srcSpeed;

        /// <summary>
        /// The clip length at the original speed, supplied by the caller and used only when
        /// recovering.
        /// </summary>
        private readonly int _srcSpeedLength;

        /// <summary>
        /// Target values from CalcMediaSpeedAndReverse; only items 1, 2, 5 and 6 are passed on.
        /// </summary>
        private Tuple<int, int, int, int, string, string> _destData;

        private int _inFrame;

        private int _outFrame;

        /// <summary>
        /// A snapshot taken before any change, in the same tuple layout as _destData; SourceStart
        /// and SourceDuration are stored but not passed back.
        /// </summary>
        private Tuple<int, int, int, int, string, string> _srcData;

        public SpeedMediaCommand(SelneTro.Models.JsonModels.AddClipContent clipContent, double speed, int speedLength, double srcSpeed,
            int srcSpeedLength, bool reverse, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _speed = speed;
            _speedLength = speedLength;

            _srcSpeed = srcSpeed;
            _srcSpeedLength = srcSpeedLength;

            _reverse = reverse;

            // Parsed at construction, so Recover uses the points from before the first Execute,
            // not later ones.
            _srcIn = int.Parse(_clipContent.In);
            _srcOut = int.Parse(_clipContent.Out);

            Init();
        }

        private void Init()
        {
            _srcData = Tuple.Create(_srcIn, _srcOut, _clipContent.SourceStart, _clipContent.SourceDuration, _clipContent.MltService, _clipContent.Resource);
            using (var logic = new MediaLogic())
            {
                // Calculated once at construction. If it returns null, SetSpeed changes nothing,
                // as MediaSpeedCommand likewise treats null as "nothing to change".
                _destData = logic.CalcMediaSpeedAndReverse(_clipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            NotifyUiBeginEndTime(_clipContent, Models.Model.EnumType.TimeLineItemType.MediaMove);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            var stRet = new CommandModel();
            SetSpeed(stRet);
            return stRet;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            var stRet = new CommandModel();
            Recover(stRet);
            return stRet;
        }

        private void SetSpeed(CommandModel stCmd)
        {
            if (_destData == null)
            {
                return;
            }

            using (var logic = new MediaLogic())
            {
                var cmdList = logic.SetMediaSpeedAndReverse(_clipContent, _destData.Item1, _destData.Item2, _speedLength, _destData.Item5, _destData.Item6, _reverse, out _inFrame, out _outFrame);
                stCmd.Combine(cmdList);
            }
        }

        private void Recover(CommandModel stCmd)
        {
            using (var logic = new MediaLogic())
            {
                // Undo reuses the same SetMediaSpeedAndReverse call with the snapshot values, so
                // one code path writes both states; the reverse flag passed is the command's own
                // _reverse.
                var cmdList = logic.SetMediaSpeedAndReverse(_clipContent, _srcData.Item1, _srcData.Item2, _srcSpeedLength, _srcData.Item5, _srcData.Item6, _reverse, out _inFrame, out _outFrame);
                stCmd.Combine(cmdList);
            }
        }
    }
}
