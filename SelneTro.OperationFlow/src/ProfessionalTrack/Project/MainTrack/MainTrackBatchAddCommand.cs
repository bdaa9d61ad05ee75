/*
 * Inserts a run of media and video-text materials onto a main track as one undoable step, shifting
 * the clips that follow. The constructor does all the planning through InitCommand. It first
 * adjusts the start frame, then may plan the deletion of a transition found on "Track1" at that
 * frame. Next it creates one add command per material, laid end to end, then one position update
 * for each later clip. When slice relational is on, it also adds begin/end updates for segments
 * attached to the main track. Execute combines the child results in order: transition delete,
 * position updates, then adds. It collects the added clips as the selection, and UnExecute runs
 * the same children in reverse.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    public class MainTrackBatchAddCommand : BaseCommand
    {
        /// <summary>
        /// 针对素材的add命令
        /// 
        /// 素材添加命令都在这里处理
        /// </summary>
        private List<BaseCommand> _lstMediaCommand;
        /// <summary>
        /// 受添加影响的主轨后续素材更新
        /// </summary>
        private List<BaseCommand> _lstUpdatePositionCommand;
        /// <summary>
        /// 因为添加 删除后续的转场
        /// </summary>
        private BasicDeleteTransitionCommand _deleteTransitionCommand;
        /// <summary>
        /// 要添加的主轨的素材
        /// </summary>
        private List<MaterialModel> _lstMaterial;
        /// <summary>
        /// 拖拽添加标志
        /// </summary>
        private bool _dragAdd;
        /// <summary>
        /// 时间
        /// </summary>
        private int _beginTime;
        /// <summary>
        /// 主轨trackId
        /// </summary>
        private string _trackId;
        /// <summary>
        /// 是否存在跟随关系
        /// </summary>
        private bool _sliceRelational;
        /// <summary>
        /// Returns the adjusted start from GetMainTrackAddTime, not the value passed to the
        /// constructor.
        /// </summary>
        public int BeginTime
        {
            get { return _beginTime; }
        }
        public MainTrackBatchAddCommand(List<MaterialModel> lstMaterial,
            string trackId,
            int beginTime,
            bool dragAdd,
            bool sliceRelational,Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _lstMaterial = lstMaterial;
            _trackId = trackId;
            _beginTime = beginTime;
            _dragAdd = dragAdd;
            _sliceRelational = sliceRelational;
            // Runs last because it reads every field assigned above and overwrites _beginTime.
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // The project refresh happens before any child command is notified.
            RefreshProject();
            _lstMediaCommand.ForEach(t => t.AfterExecuteCmd());
            _lstUpdatePositionCommand.ForEach(t => t.AfterExecuteCmd());
            _deleteTransitionCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            ClearSelection();
            CommandModel stCmd = new CommandModel();
            // When HandleTransition found no transition, both arguments passed here are null.
            stCmd.Combine(_deleteTransitionCommand?.Execute(), _deleteTransitionCommand?.SendToCpp);
            // Position updates run before the adds, so later clips are moved before the new clips
            // are placed.
            _lstUpdatePositionCommand.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            foreach (var cmd in _lstMediaCommand)
            {
                stCmd.Combine(cmd.Execute(), cmd.SendToCpp);
                // A child is selected only if it created a media or text model; other children add
                // no selection.
                if (cmd is BasicMediaAddCommand media && media.Media != null)
                {
                    AddSelection(media.Media);
                }
                else if (cmd is BasicAddTextCommand text && text.Text != null)
                {
                    AddSelection(text.Text);
                }
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            ClearSelection();
            CommandModel stCmd = new CommandModel();
            // Undo first removes the added clips newest first, then moves the later clips back,
            // and finally restores the transition, mirroring Execute.
            for (int i = _lstMediaCommand.Count - 1; i >= 0; i--)
            {
                var cmd = _lstMediaCommand[i];
                stCmd.Combine(cmd.UnExecute(), cmd.SendToCpp);
            }
            // Position updates are undone in the order they were created, after every added clip
            // has been removed.
            _lstUpdatePositionCommand.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            stCmd.Combine(_deleteTransitionCommand?.UnExecute(), _deleteTransitionCommand?.SendToCpp);
            return stCmd;
        }

        private void InitCommand()
        {
            //计算时间
            using (MediaLogic Bll = new MediaLogic())
            {
                // Replaces the requested time with what GetMainTrackAddTime returns for it and the
                // drag flag. The transition lookup, clip placement and shifting all use this
                // adjusted value.
                _beginTime = Bll.GetMainTrackAddTime(_beginTime, _dragAdd);
            }

            // Sets the base command's seek frame to the adjusted start.
            base.SeekFrame = _beginTime;

            // Must exist before InitMaterial fills it. HandleTransition runs first, so the
            // transition is found at the start frame before anything is planned.
            _lstMediaCommand = new List<BaseCommand>();
            HandleTransition();
            InitMaterial();
        }

        private void InitMaterial()
        {
            // endTime is the frame just after the last inserted material and feeds both shift
            // calculations.
            var endTime = InitAddMainClipCommand();
            InitAfterMainRelationalCommand(endTime);
            CalcAfterMainTrackAttachSegments(endTime);
        }

        /// <summary>
        /// Places materials back to back from the adjusted start and returns the end frame.
        /// Example: a start of 100, a media of duration 50 and a video text of FpsLength 30 give
        /// adds at 100 and 150, and a return of 180. Any other material type is skipped without
        /// advancing the time.
        /// </summary>
        private int InitAddMainClipCommand()
        {
            int beginTime = _beginTime;
            foreach (var item in _lstMaterial)
            {
                if (item._Type == MaterialType.Media)
                {
                    var mediaCommand = new BasicMediaAddCommand(AfterExecCmd, item, _trackId, beginTime);
                    _lstMediaCommand.Add(mediaCommand);
                    beginTime += mediaCommand.Duration;
                }
                else if (item._Type == MaterialType.Text && item.IsVideoText())
                {
                    var fpsLength = item.FpsLength;
                    var mediaCommand = new BasicAddTextCommand(item, beginTime, fpsLength, _trackId, AfterExecCmd);
                    _lstMediaCommand.Add(mediaCommand);
                    beginTime += fpsLength;
                }
            }
            return beginTime;
        }

        private void HandleTransition()
        {
            Models.JsonModels.AddClipContent sourceClip = null;
            using (MediaLogic bll = new MediaLogic())
            {
                // Looks up the clip at the adjusted start on "Track1"; if none is found, no
                // transition is deleted.
                sourceClip = bll.FindByTime(_beginTime, "Track1");
            }
            if (sourceClip == null)
            {
                return;
            }
            Models.JsonModels.TransitionContent transition = null;
            using (var transitonBll = new TransitionLogic())
            {
                // Looks up a transition by the found clip's track and ID; the result becomes the
                // transition deleted by Execute.
                transition = transitonBll.FindTransition(sourceClip.TrackID, "", sourceClip.ID);
            }
            if (transition == null)
            {
                return;
            }
            _deleteTransitionCommand =
                   new BasicDeleteTransitionCommand(transition, AfterExecCmd);
        }

        /// <summary>
        /// Repacks every clip that GetTimeAfterClip returns, each one starting where the previous
        /// one ends. Example: with beginTime 180 and later clips of duration 40 and 60, the first
        /// gets 180 and GetOut(220), the second 220 and GetOut(280). Space between those clips is
        /// not kept.
        /// </summary>
        private void InitAfterMainRelationalCommand(int beginTime)
        {
            _lstUpdatePositionCommand = new List<BaseCommand>();
            using (MediaLogic _mediaLogic = new MediaLogic())
            {
                //在之前的片段不需要推移
                //要推移时间AddFrame后frame
                var lstAfterClip = _mediaLogic.GetTimeAfterClip(_beginTime, _trackId);
                foreach (var item in lstAfterClip)
                {
                    var beginTimeNew = beginTime + item.Duration;
                    var beginTimeOld = beginTime;
                    var endTime = TimeConverter.GetOut(beginTimeNew);
                    _lstUpdatePositionCommand.Add(new UpdatePositionCommand
                            (item, beginTimeOld, endTime, AfterExecCmd, null, _sliceRelational));
                    beginTime = beginTimeNew;
                }
            }
        }
        /// <summary>
        /// 计算主轨道跟随主轨道的基础片段
        /// </summary>
        private void CalcAfterMainTrackAttachSegments(int endTime)
        {
            if (!_sliceRelational)
            {
                return;
            }

            // Length of the inserted run. Example: end 180 minus start 100 gives 80, so an
            // attached segment at 300–350 is moved to 380–430.
            int duration = endTime - _beginTime;
            //跟随主轨道的片段
            List<Models.JsonModels.ContentBase> clipContents = ClipRelationalHelper.GetAfterMainTrackAttachSegments();

            foreach (var item in clipContents)
            {
                var beginTimeOld = item.BeginTime + duration;
                var endTimeNew = item.EndTime + duration;
                _lstUpdatePositionCommand.Add(new UpdateBeginEndTimeCommand(item, beginTimeOld, endTimeNew, AfterExecCmd));
            }
        }

        private void AddSelection(SelneTro.Models.JsonModels.AddClipContent clipContent)
        {
            // A null clip is ignored; otherwise a selection entry and a property-edit entry are
            // added together.
            if (clipContent != null)
            {
                this.Selections.Add(new SelectedOperEntity(clipContent));
                this.PropertyEdits.Add(new PropertyEditEntity(clipContent));
            }
        }

        /// <summary>
        /// Called at the start of Execute and UnExecute, so after undo the selection stays empty.
        /// </summary>
        private void ClearSelection()
        {
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }
    }
}
