/*
 * Changes a clip's playback speed and reverse flag as an undoable step. The constructor records
 * the clip's current in/out points, source range, service and resource, then asks MediaLogic for
 * the target values. Execute applies the targets, and UnExecute reapplies the recorded originals
 * through the same SetMediaSpeedAndReverse call.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class SpeedMedisCommand : BaseCommand
    {
        private AddClipContent _stClipContent = null;
        Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private double _speed, _srcSpeed;
        private bool _reverse;
        private int _speedLength, _srcSpeedLength;
        private int _srcIn, _srcOut;//保存原始值
        private int _inFrame = 0, _outFrame = 0;//当前修改后的值
        Tuple<int, int, int, int, string, string> _srcData;//原始数据
        Tuple<int, int, int, int, string, string> _destData;//目标数据
        public SpeedMedisCommand(AddClipContent stClipContent, double speed, int speedLength, double srcSpeed, int srcSpeedLength, bool reverse, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._speed = speed;
            this._speedLength = speedLength;
            this._srcSpeed = srcSpeed;
            this._srcSpeedLength = srcSpeedLength;
            this._reverse = reverse;
            this._afterExecCmd = afterExecCmd;
            // In and Out are held as strings; int.Parse throws if either is not a whole number.
            this._srcIn = int.Parse(this._stClipContent.In);
            this._srcOut = int.Parse(this._stClipContent.Out);
            Init();
        }

        private void Init()
        {
            // Snapshot taken before any change; Recover uses items 1, 2, 5 and 6 (in, out,
            // service, resource).
            _srcData = Tuple.Create(_srcIn, _srcOut, _stClipContent.SourceStart, _stClipContent.SourceDuration, _stClipContent.MltService, _stClipContent.Resource);
            using (MediaLogic logic = new MediaLogic())
            {
                // The target is computed once here from the old and new speed lengths; a null
                // result makes Execute return an empty model.
                _destData = logic.CalcMediaSpeedAndReverse(_stClipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }
        }

        public override void AfterExecuteCmd()
        {
           
        }

        public override void AfterCPPCmd(string msg)
        {
         
        }

        public override CommandModel Execute()
        {
            this._executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            SetSpeed(stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            Recover(stCmd);
            return stCmd;
        }

        void SetSpeed(CommandModel stCmd)
        {
            // No target was computed, so the returned model stays empty.
            if (_destData == null)
            {
                return;
            }
            using (MediaLogic logic = new MediaLogic())
            {
                CommandModel st = logic.SetMediaSpeedAndReverse(_stClipContent, _destData.Item1,
                    _destData.Item2, _destData.Item5, _destData.Item6, this._reverse, out _inFrame, out _outFrame);
                stCmd.Combine(st, true);
            }
        }

        void Recover(CommandModel stCmd)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                // Restores the original in/out, service and resource, passing the same _reverse
                // flag as Execute; _inFrame and _outFrame are overwritten with the resulting
                // frames.
                CommandModel st = logic.SetMediaSpeedAndReverse(_stClipContent, _srcData.Item1,
                    _srcData.Item2, _srcData.Item5, _srcData.Item6, this._reverse, out _inFrame, out _outFrame);
                stCmd.Combine(st, true);
            }
        }
    }
}
