/*
 * Trims a clip on the main track as one undoable command. The constructor computes the duration
 * change as trimRight minus trimLeft and logs the operation. It then builds a command that trims
 * the clip itself, shifts for the clips after it and, when relational slicing is on, updates for
 * attached segments whose times change. Execute and UnExecute run the trim command first, then the
 * list in build order, merging each result with that command's own SendToCpp flag. AfterExecuteCmd
 * forwards to the sub-commands and refreshes the preview, selection and properties from the trim
 * command's state.
 */
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    internal class MainTrackTrimMediaCommand : BaseCommand
    {
        /// <summary> 要剪裁的片段 </summary>
        private AddClipContent _clipContent;

        /// <summary> 剪切左边界 </summary>
        private int _trimLeft;

        /// <summary> 剪切右边界 </summary>
        private int _trimRight;

        /// <summary> 剪切素材 </summary>
        private BaseCommand _clipTrimCommand;

        /// <summary> 剪切依赖片段 </summary>
        private List<BaseCommand> _lstCommand;

        /// <summary> 预览秒针 </summary>
        private int _seekTime;

        /// <summary> 剪切带来的持续时间差：可能为负数 </summary>
        private int _changeDuration;

        /// <summary> 是否关联依赖分割：是 </summary>
        private bool _sliceRelational;

        #region Override Methods

        /// <summary>
        /// Separates the first AfterExecuteCmd from later runs, which also reselect the trimmed
        /// clip.
        /// </summary>
        private bool _firstExecute = true;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="trimLeft"></param>
        /// <param name="trimRight"></param>
        /// <param name="sliceRelational"></param>
        /// <param name="afterExecCmd"></param>
        public MainTrackTrimMediaCommand(AddClipContent clipContent, int trimLeft, int trimRight, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _sliceRelational = sliceRelational;
            // All sub-commands are built once here and replayed by every Execute and UnExecute.
            InitCommand();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _clipTrimCommand?.AfterExecuteCmd();
            _lstCommand.ForEach(t => t.AfterExecuteCmd());
            _seekTime = _clipContent.BeginTime;
            // Seeks to the new end only when just the right edge moved. For example, trimLeft 0
            // with trimRight 40 seeks to EndTime, while trimLeft 10 seeks to BeginTime.
            if (_trimLeft == 0 && _trimRight != 0)
            {
                _seekTime = _clipContent.EndTime;
            }
            PreviewSeek(_seekTime, true, LimitUpgradeAction.Trim);
            if (!_firstExecute)
            {
                await SetSelection();
            }
            // Unlike the property update below, the preview update passes true on every run.
            await UpdatePreviewEdit(_seekTime, _clipContent.ID, false, true);
            await NotifyPropertyEdit();
            _firstExecute = false;
        }

        /// <summary>
        /// CPP结果后执行
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 指令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            // The trim command's own SendToCpp is passed to Combine, while the shift commands in
            // the list carry false.
            stCmd.Combine(_clipTrimCommand?.Execute(), _clipTrimCommand?.SendToCpp);
            _lstCommand.ForEach(t =>
            {
                // Later-clip shifts come before attached-segment updates, the order in which
                // InitCommand added them.
                stCmd.Combine(t.Execute(), t.SendToCpp);
            });
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        /// <summary>
        /// 指令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            // Undo runs the commands in the same order as Execute.
            stCmd.Combine(_clipTrimCommand?.UnExecute(), _clipTrimCommand?.SendToCpp);
            _lstCommand.ForEach(t =>
            {
                stCmd.Combine(t.UnExecute(), t.SendToCpp);
            });
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// 初始化指令集
        /// </summary>
        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();
            // For example, trimLeft 10 and trimRight 40 give 30, while trimLeft 20 and trimRight 5
            // give -15.
            _changeDuration = _trimRight - _trimLeft;
            // Logging happens once, at construction, not on each Execute.
            RecodeOperate(_clipContent?.RawModel);
            // The main trim is kept apart from the list; shifts are appended to the list before
            // segment updates.
            InitMainClipTrimCommand();
            UpdateTrimAfterMainClip();
            UpdateAttachSegments();
        }

        /// <summary>
        /// 更新依赖的视频分割指令集
        /// </summary>
        private void UpdateAttachSegments()
        {
            // 判断是否跟随
            if (!_sliceRelational) return;

            // Copies the clip's segments, which TrimAttachRelationalSegments maps to new begin and
            // end times for these trim edges.
            var srcSegments = SegmentCopy.From(_clipContent);

            var trimSegments = new TrimAttachRelationalSegments(srcSegments, _trimLeft, _trimRight);

            // Segments whose begin and end are both unchanged get no command.
            var lstSegments = trimSegments.GetSegments().Where(t => t.SrcBeginTime != t.NewBeginTime || t.SrcEndTime != t.NewEndTime).ToList();
            foreach (var segment in lstSegments)
            {
                var cmd = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(segment, AfterExecCmd);
                // The helper may return null, and a null result is skipped.
                if (cmd != null)
                {
                    _lstCommand.Add(cmd);
                }
            }
        }

        /// <summary>
        /// 初始化片段剪切命令
        /// </summary>
        private void InitMainClipTrimCommand()
        {
            // Text clips get a text trim with 0 and the net change, e.g. trimLeft 10 and trimRight
            // 40 pass 0 and 30. Other clips get both edges as given.
            if (_clipContent.RawModel._Type == MaterialType.Text)
            {
                _clipTrimCommand = new BasicTrimTextCommand(_clipContent, 0, _trimRight - _trimLeft, AfterExecCmd);
                return;
            }
            _clipTrimCommand = new MedisTrimCommand(_clipContent, _trimLeft, _trimRight, AfterExecCmd);
        }

        /// <summary>
        /// 获取片段右移的命令
        /// </summary>
        private void UpdateTrimAfterMainClip()
        {
            var lstBeginEndTime = GetTrimAfterMainClip();
            foreach (var item in lstBeginEndTime)
            {
                // Each later clip gets the times computed by MediaLogic, with SendToCpp false so
                // Execute merges it without the send flag.
                var beginEndTimeCommand = new UpdateBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, AfterExecCmd)
                {
                    SendToCpp = false
                };
                _lstCommand.Add(beginEndTimeCommand);
            }
        }

        /// <summary>
        /// 获取主轨道后面的片段变化后的时间
        /// </summary>
        /// <returns></returns>
        private List<TrackClipOperEntity> GetTrimAfterMainClip()
        {
            using (var logic = new MediaLogic())
            {
                // MediaLogic computes the new times of the following clips from the net change,
                // and the list is returned before the logic object is disposed.
                return logic.UpdateAfterClipBeginEndTime(_clipContent, _changeDuration);
            }
        }

        /// <summary>
        /// 操作记录
        /// </summary>
        /// <param name="material"></param>
        private void RecodeOperate(MaterialModel material)
        {
            // A null material leaves only the prefix in the logged text.
            UserOperate?.GeneralOperate("trim", $"Video Trim:" + material?.FileName);
            GaService?.RecordBehavior(new MaterialTrimModel());
        }

        /// <summary> 设置选择信息 </summary>
        private async Task SetSelection()
        {
            Selections.Clear();
            // The selection is taken from the trim command rather than built here.
            Selections.AddRange(_clipTrimCommand.Selections);
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.DataSelected,
                EventData = Selections
            });
        }

        //通知属性编辑
        private async Task NotifyPropertyEdit()
        {
            // The property panel data also comes from the trim command; the second argument is
            // false on the first run.
            await UpdatePropertyEdit(_clipTrimCommand.PropertyEdits, !_firstExecute);
        }
        #endregion
    }
}
