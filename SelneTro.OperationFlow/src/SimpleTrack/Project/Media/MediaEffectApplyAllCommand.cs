/*
 * Applies one effect material to many media clips as a single undoable command, either to the
 * clips passed in or, when none are passed, to every non-text clip the media logic returns. The
 * constructor builds one EffectAddCommand per non-text clip, works out a seek point, and logs the
 * use of the effect. Execute and UnExecute run every child in list order and merge their results
 * into one CommandModel. AfterExecuteCmd refreshes the project, lets each child post its own
 * notifications, then asks the UI to query a clip, move the playhead and update the selection.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.Model;
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System.Linq;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// Composite command whose children are built once in the constructor, so the same set of
    /// EffectAddCommand instances is run again on each redo and undo.
    /// </summary>
    class MediaEffectApplyAllCommand : BaseCommand
    {
        System.Action<ProjectOperEntity> _afterExecCmd;
        MaterialModel _stMaterial;
        String _executeType;
        List<AddClipContent> _lstMedia;
        List<EffectAddCommand> _lstEffectAddCommand;
        SelectionEneity _selectionEneity;
        /// <summary>
        /// Frame the playhead is sent to after each run, taken from the first non-text clip by
        /// index.
        /// </summary>
        int _currentPoint;
        /// <summary>
        /// True when no clips were passed in; the UI is then asked to query no particular clip and
        /// the selection is left empty.
        /// </summary>
        bool _applyAll;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="stMaterial">特效对象</param>
        /// <param name="lstMedia">为空时，全部应用</param>
        /// <param name="afterExecCmd"></param>
        public MediaEffectApplyAllCommand(MaterialModel stMaterial, List<AddClipContent> lstMedia = null, System.Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            _lstMedia = lstMedia;

            _selectionEneity = new SelectionEneity();

            // InitCommand runs before RecodeOperate, so the command list and seek point are ready
            // before any behaviour is recorded.
            InitCommand();

            RecodeOperate(_stMaterial);
        }

        #region 行文记录
        void RecodeOperate(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.Effect, material.DisplayName, OperateCommand.Add, $"Use effects:{material.DisplayName}");
            _gAService?.RecordBehavior( new UserEffectMaterial(material.DisplayName));
            _gAService?.RecordBehavior(new Effectapplytoall());
        }

        #endregion

        #region override

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            foreach (var cmd in _lstEffectAddCommand)
            {
                cmd.AfterExecuteCmd();
            }

            // When applying to all clips, ClipContent is null; otherwise it is the first clip of
            // the list in the order it was given, not the clip used for the seek point.
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.QUERY_SINGLE_CLIP, ClipContent = _applyAll ? null : _lstMedia?.FirstOrDefault(), SeekTime = _currentPoint });

            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SYNC_CURRENT_POINT, SeekTime = _currentPoint });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var cmd in _lstEffectAddCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            var cmds = new CommandModel();
            foreach (var cmd in _lstEffectAddCommand)
            {
                var cmd1 = cmd.Execute();
                cmds.Combine(cmd1);
            }

            return cmds;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            var cmds = new CommandModel();
            foreach (var cmd in _lstEffectAddCommand)
            {
                var cmd1 = cmd.UnExecute();
                cmds.Combine(cmd1);
            }

            return cmds;
        }
        #endregion

        void InitCommand()
        {
            _lstEffectAddCommand = new List<EffectAddCommand>();

            // A null or empty list switches to apply-all mode and replaces _lstMedia with every
            // non-text clip before the seek point is computed.
            if(_lstMedia == null || _lstMedia.Count == 0)
            {
                InitApplyAllCommand();
            }

            // Picks the lowest-indexed clip whose TextType is empty. For example, with clips at
            // index 5 (text) and index 3 (not text), the order is 3, 5 and clip 3 is chosen. If
            // every clip is text, the fallback below uses the first clip as listed.
            var c = _lstMedia?.OrderBy(t => t.Index).Where(m => string.IsNullOrEmpty(m.RawModel.TextType)).FirstOrDefault(); 
            if (c != null)
            {
                _currentPoint = Unitity.CalcBeginSeekTime(c);
            }
            else if (_lstMedia.Count > 0)
            {
                _currentPoint = Unitity.CalcBeginSeekTime(_lstMedia.First());
            }

            InitApplySelectedCommand();
        }

        void InitApplyAllCommand()
        {
            _applyAll = true;
            using (MediaLogic logicMedia = new MediaLogic())
            {
                _lstMedia = logicMedia.GetAllNotTextClip();
            }
        }

        void InitApplySelectedCommand()
        {
            // Every listed clip goes into the selection, text clips included, but only non-text
            // clips get an EffectAddCommand. In apply-all mode the selection stays empty.
            foreach (var item in _lstMedia)
            {
                if (!_applyAll)
                {
                    _selectionEneity.AddClips.Add(item);
                }

                if(string.IsNullOrEmpty(item.RawModel.TextType))
                {
                    _lstEffectAddCommand.Add(new EffectAddCommand(item, _stMaterial, _afterExecCmd));
                }
            }
        }

        void SetSelection()
        {
            // Sends the selection built once in InitApplySelectedCommand; it is not cleared or
            // rebuilt here.
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SELECTION_CHANGED, Selection = _selectionEneity });
        }
    }
}
