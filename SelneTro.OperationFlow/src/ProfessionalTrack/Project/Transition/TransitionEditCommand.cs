/*
 * Wraps BasicEditTransitionCommand so that an edit also updates the workspace afterwards. Execute
 * and UnExecute delegate straight to the inner command. AfterExecuteCmd then refreshes the
 * project, lets the inner command notify, seeks the preview near the transition and refreshes the
 * property panel. On runs after the first it also resets the selection to this transition. The
 * seek point is clip A's end shifted by half the transition length.
 */
using SelneTro.Models.OperationFlow;
using System.Collections.Generic;
using SelneTro.Bll.UndoRedo;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.Model.PropertyEditModel;
    using System;
    using System.Threading.Tasks;

    internal class TransitionEditCommand : BaseCommand
    {
        private TransitionContent _clipContent;
        private TransitionPropertiesModel _srcEditProperties;
        private TransitionPropertiesModel _desEditProperties;
        /// <summary>
        /// Inner command that performs the actual edit; this class adds the preview, selection and
        /// property panel updates.
        /// </summary>
        private BasicEditTransitionCommand _editTransitionCommand;

        private int _seekTime;
        /// <summary>
        /// True until the first AfterExecuteCmd finishes. It separates the initial execute from
        /// later undo and redo runs.
        /// </summary>
        private bool _firstExecute = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        public TransitionEditCommand(TransitionContent clipContent,
            TransitionPropertiesModel srcEditProperties,
            TransitionPropertiesModel desEditProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _editTransitionCommand = new BasicEditTransitionCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }

        /// <summary>
        /// 执行命令后
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            // The project refresh and the inner command's notify run before the seek point is
            // computed.
            RefreshProject();
            _editTransitionCommand?.AfterExecuteCmd();
            _seekTime = CalcSeekTime();
            PreviewSeek(_seekTime);
            // Only on runs after the first is the selection reset to this transition.
            if (!_firstExecute)
            {
                await SetSelection();  //要放到预览跳转之后， 保证播放 竖线的位置正常
            }

            var list = new List<PropertyEditEntity>() { new PropertyEditEntity(_clipContent) };
            // The second argument is false on the first run and true afterwards.
            await UpdatePropertyEdit(list, !_firstExecute);
            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg) { }

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            return _editTransitionCommand.Execute();
        }

        /// <summary>
        /// 执行撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            return _editTransitionCommand.UnExecute();
        }

        private int CalcSeekTime()
        {
            // Starts from clip A's end frame, captured when the inner command was built, then
            // moves by half the transition length: Out adds Out/2 and In subtracts In/2. For
            // example, an end of 300 with In "20" gives 290.
            int endTime = _editTransitionCommand.SeekFrame;
            if (_clipContent.TransitionType == TransitionType.Out)
            {
                endTime += int.Parse(_clipContent.Out) / 2;
            }
            else if (_clipContent.TransitionType == TransitionType.In)
            {
                endTime -= int.Parse(_clipContent.In) / 2;
            }
            return endTime;
        }

        /// <summary>
        /// 设置 转场的  绿色边框 选中
        /// </summary>
        private async Task SetSelection()
        {
            // Replaces any existing selection with just this transition before notifying with
            // ClipSelect.
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.ClipSelect, EventData = Selections });
        }
    }
}
