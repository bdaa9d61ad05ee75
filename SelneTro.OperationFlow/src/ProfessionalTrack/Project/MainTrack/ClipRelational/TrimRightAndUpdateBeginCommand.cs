/*
 * A command that moves a clip to a new begin time and, when a right trim is given, trims its right
 * side through a command chosen by material type. The inner command is built once in the
 * constructor. Execute and UnExecute first set the clip's begin and end directly and then delegate
 * to it. AfterExecuteCmd forwards to the same inner command. With a zero trim the inner command
 * only sets the new begin and end times.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    internal class TrimRightAndUpdateBeginCommand:BaseCommand
    {
        private ContentBase _clipContent;

        private int _srcBeginTime;

        private int _srcEndTime;

        private int _newBeginTime;

        private int _newEndTime;

        private int _trimRight;

        private BaseCommand _updateCommand;

        public TrimRightAndUpdateBeginCommand(ContentBase clipContent, int newBeginTime,
            int newEndTime, int trimRight, Func<ProfessionalTrackEventEntity,Task> afterExecCmd)
            :base(afterExecCmd)
        {
            _clipContent = clipContent;

            _newBeginTime = newBeginTime;
            _newEndTime = newEndTime;

            // Captured at construction so that Execute and UnExecute can rebuild the times from
            // the original values.
            _srcBeginTime = clipContent.BeginTime;
            _srcEndTime = clipContent.EndTime;

            _trimRight = trimRight;

            InitCommand();
        }

        private void InitCommand()
        {
            // The right trim goes through a type-specific trim command with a left trim of 0.
            // Types not listed fall back to setting the begin and end times only.
            if (_trimRight!=0)
            {
                switch (_clipContent.RawModel._Type)
                {
                    case MaterialType.Video:
                        if (_clipContent is AddClipContent videoContent)
                        {
                            _updateCommand = new BasicMediaTrimCommand(videoContent, 0, _trimRight, AfterExecCmd, false);
                        }
                        break;
                    case MaterialType.Animation:
                        if (_clipContent is AddClipContent animationContent)
                        {
                            _updateCommand = new BasicTrimAnimationCommand(animationContent, 0, _trimRight, AfterExecCmd);
                        }
                        break;
                    case MaterialType.Text:
                        if (_clipContent is AddClipContent textContent)
                        {
                            _updateCommand = new BasicTrimTextCommand(textContent, 0, _trimRight, AfterExecCmd);
                        }
                        break;
                    case MaterialType.Filter:
                        // Filter, effect and motion use AddFilterContent. The other types use
                        // AddClipContent, so a type mismatch leaves no trim command.
                        if (_clipContent is AddFilterContent filterContent)
                        {
                            _updateCommand = new BasicTrimTrackFilterCommand(filterContent, 0, _trimRight, AfterExecCmd);
                        }
                        break;
                    case MaterialType.Effect:
                        if (_clipContent is AddFilterContent effectContent)
                        {
                            _updateCommand = new BasicTrimTrackEffectCommand(effectContent, 0, _trimRight, AfterExecCmd);
                        }
                        break;
                    case MaterialType.Motion:
                        if (_clipContent is AddFilterContent motionContent)
                        {
                            _updateCommand = new BasicTrimTrackMotionCommand(motionContent, 0, _trimRight, AfterExecCmd);
                        }
                        break;
                }
                // After this check, _updateCommand is never null, so Execute and UnExecute call it
                // without testing for null.
                if (_updateCommand == null)
                {
                    _updateCommand = new UpdateBeginEndTimeCommand(_clipContent, _newBeginTime, _newEndTime, AfterExecCmd);
                }
            }

            else
            {
                _updateCommand = new UpdateBeginEndTimeCommand(_clipContent, _newBeginTime, _newEndTime, AfterExecCmd);

            }
        }


        /// <summary>
        /// Left empty; the message is not used by this command.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }


        public override void AfterExecuteCmd()
        {
            // Forwards to the inner command; the null-conditional never skips here because
            // InitCommand always assigns it.
            _updateCommand?.AfterExecuteCmd();
        }

        public override CommandModel Execute()
        {
            if (_trimRight!=0)
            {
                // Moves the clip while keeping its original length, before the trim command runs
                // on it. Example: source 100-500 and new begin 300 give 300-700, and the trim then
                // acts on that.
                var duration = _srcEndTime - _srcBeginTime;
                _clipContent.BeginTime = _newBeginTime;
                _clipContent.EndTime = _clipContent.BeginTime+duration;
            }
            // With a zero trim the clip times are left entirely to the UpdateBeginEndTimeCommand
            // built in InitCommand.
            return _updateCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            if (_trimRight != 0)
            {
                // Restores the original begin but keeps the length new end minus new begin. With
                // new times 300-600 and source begin 100, the clip is set to 100-400 before the
                // inner command undoes its own change.
                var duration = _newEndTime - _newBeginTime;
                _clipContent.BeginTime = _srcBeginTime;
                _clipContent.EndTime = _clipContent.BeginTime + duration;
            }

            return _updateCommand.UnExecute();
        }
    }
}
