/*
 * Builds one undoable command that adds a batch of materials from a single request, handing each
 * material kind to a child command made by the matching *Oper factory. The constructor first
 * records the current video and audio track counts. The Init methods then read each section of the
 * MaterialsAddEntity, log usage, fill at most one child slot per kind, and set HasCommand when any
 * child is created. Execute and UnExecute forward to every existing child in a fixed order and
 * merge their results, plus a placeholder, into one CommandModel. After execution, AfterExecuteCmd
 * records new tracks once, runs each child's follow-up, then collects their selections, property
 * edits and seek frame to drive the preview and selection events.
 */
using SelneTro.Communication;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Material;
using SelneTro.GAService.Models.Track;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models;
using SelneTro.DependencyInjection;
using SelneTro.Models.Model;
using EnumType = SelneTro.Models.Model.EnumType;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    /// <summary>
    /// 批量素材添加
    /// </summary>
    public class BatchMaterialAddCommand : BaseCommand
    {
        /// <summary>
        /// Request describing every material section to add; the Init methods read it only while
        /// the constructor runs.
        /// </summary>
        private readonly MaterialsAddEntity _materialAddEntity;

        /// <summary>
        /// Filter, motion and effect children are stored as BaseCommand because each may come from
        /// either a track factory or a clip factory; only BaseCommand members such as SeekFrame,
        /// Selections and PropertyEdits are used on them.
        /// </summary>
        private BaseCommand _addFilterCommand;
        private BaseCommand _addMotionCommand;
        private BaseCommand _addEffectCommand;

        /// <summary>
        /// Track counts are read before InitCommand and before any execution, so RecodeAddTrackGa
        /// compares against the project as it was before this batch.
        /// </summary>
        public BatchMaterialAddCommand(MaterialsAddEntity materialAddEntity, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _materialAddEntity = materialAddEntity;
            // The analytics service is resolved from the application's service provider; only the
            // track-added records use this field, while the Recode* usage methods go through
            // GaService.
            _gAService = System.Windows.Application.Current.GetService<IGAService>();
            GetCurrentTrackLevel();
            InitCommand();
        }

        /// <summary>
        /// Snapshot taken once per command instance; later redo executions reuse it, but
        /// RecodeAddTrackGa ignores it after the first run.
        /// </summary>
        private void GetCurrentTrackLevel()
        {
            using TrackLogic trackLogic = new TrackLogic();
            _oldVideoTrackCount = trackLogic.GetVideoTrackCount();
            _oldAudioTrackCount = trackLogic.GetAudioTrackCount();
        }

        /// <summary>
        /// Sends at most one record per track kind, however many tracks were added. For example, 2
        /// video tracks before and 4 after gives a single AddVideoTrackGaModel, and equal or lower
        /// audio counts give no audio record.
        /// </summary>
        private void RecodeAddTrackGa()
        {
            if (_firstExecute)
            {
                using TrackLogic trackLogic = new TrackLogic();
                var currentVideoTrackCount = trackLogic.GetVideoTrackCount();
                var currentAudioTrackCount = trackLogic.GetAudioTrackCount();

                if (currentVideoTrackCount > _oldVideoTrackCount)
                {
                    _gAService?.RecordBehavior(new AddVideoTrackGaModel());
                }

                if (currentAudioTrackCount > _oldAudioTrackCount)
                {
                    _gAService?.RecordBehavior(new AddAudioTrackGaModel());
                }
            }
        }

        /// <summary>
        /// 是否有命令
        /// </summary>
        public bool HasCommand { get; private set; }

        /// <summary>
        /// async void, so callers cannot await or catch failures from the awaited steps. Recording
        /// runs before _firstExecute is cleared, so only the first execution reports tracks. Child
        /// follow-ups run before CalcSeekTimeSelectionAndPropertyEdit reads their SeekFrame,
        /// Selections and PropertyEdits, and the preview seek, selection event, preview update and
        /// property edit follow in that order.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RecodeAddTrackGa();
            _firstExecute = false;
            RefreshProject();
            _mainTrackBatchAddCommand?.AfterExecuteCmd();
            _attachMediaAddCommand?.AfterExecuteCmd();
            _animationAddCommand?.AfterExecuteCmd();
            _textAddCommand?.AfterExecuteCmd();
            _transitionAddCommand?.AfterExecuteCmd();
            _addFilterCommand?.AfterExecuteCmd();
            _addMotionCommand?.AfterExecuteCmd();
            _audioAddCommand?.AfterExecuteCmd();
            _addEffectCommand?.AfterExecuteCmd();
            CalcSeekTimeSelectionAndPropertyEdit();
            PreviewSeek(_seekFrame, true);
            await SetSelection();
            // An element ID is passed to the preview only when exactly one item is selected in
            // total and that item is a video, audio or image clip. One selected text item gives
            // null, and so do two selected video clips.
            var previewSeedElement = Selections.Where(t => t.ElementType == EnumType.TimeLineItemType.VideoClip || t.ElementType == EnumType.TimeLineItemType.AudioClip || t.ElementType == EnumType.TimeLineItemType.Image).ToList();
            var previewSeedElementID = Selections.Count == 1 ? previewSeedElement.FirstOrDefault()?.Element?.ID : null;
            await UpdatePreviewEdit(_seekFrame, previewSeedElementID, false, true);
            await NotifyPropertyEdit();
            await SwitchPlayEditView(false);

        }

        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// Children run in a fixed order: main track, attached media, audio, animation, text,
        /// transition, filter, motion, effect. An absent child adds a null result through the
        /// null-conditional call, and the placeholder result is combined last.
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel commandModel = new CommandModel();

            commandModel.Combine(_mainTrackBatchAddCommand?.Execute());
            commandModel.Combine(_attachMediaAddCommand?.Execute());
            commandModel.Combine(_audioAddCommand?.Execute());
            commandModel.Combine(_animationAddCommand?.Execute());
            commandModel.Combine(_textAddCommand?.Execute());
            commandModel.Combine(_transitionAddCommand?.Execute());
            commandModel.Combine(_addFilterCommand?.Execute());
            commandModel.Combine(_addMotionCommand?.Execute());
            commandModel.Combine(_addEffectCommand?.Execute());
            commandModel.Combine(AppendPlaceholder());
            return commandModel;
        }

        /// <summary>
        /// Undo walks the children in the same order as Execute, not in reverse, and also appends
        /// the placeholder result.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CommandModel commandModel = new CommandModel();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            commandModel.Combine(_mainTrackBatchAddCommand?.UnExecute());
            commandModel.Combine(_attachMediaAddCommand?.UnExecute());
            commandModel.Combine(_audioAddCommand?.UnExecute());
            commandModel.Combine(_animationAddCommand?.UnExecute());
            commandModel.Combine(_textAddCommand?.UnExecute());
            commandModel.Combine(_transitionAddCommand?.UnExecute());
            commandModel.Combine(_addFilterCommand?.UnExecute());
            commandModel.Combine(_addMotionCommand?.UnExecute());
            commandModel.Combine(_addEffectCommand?.UnExecute());
            commandModel.Combine(AppendPlaceholder());
            return commandModel;
        }

        /// <summary>
        /// _sliceRelational must be read first because the main-track factory receives it. Text
        /// init runs after main-track media init and can replace _mainTrackBatchAddCommand.
        /// </summary>
        private void InitCommand()
        {
            _sliceRelational = Unitity.GetSliceRelational();
            InitMainTrackMediaAddCommand();
            InitMediaAddCommand();
            InitAudioAddCommand();
            InitAnimationAddCommand();
            InitTextAddCommand();
            InitTransAddCommand();
            InitFilterAddCommand();
            InitMotionAddCommand();
            InitEffectAddCommand();
        }

        /// <summary>
        /// A Media section aimed at "Track1" is handled here, and a Media section aimed at any
        /// other track is handled by InitMediaAddCommand, so exactly one of the two acts. Only
        /// Media-type materials are kept; an empty filtered list or a null factory result leaves
        /// the slot null and HasCommand unchanged.
        /// </summary>
        private void InitMainTrackMediaAddCommand()
        {
            var mediaAdd = _materialAddEntity.Media;
            if (mediaAdd != null && mediaAdd.TrackId == "Track1")
            {
                var materials = mediaAdd.Materials.Where(data => data._Type == MaterialType.Media).ToList();
                if (materials.Count > 0)
                {
                    _mainTrackBatchAddCommand = MainTrackOper.MedisAddFromMaterial(materials,
                        mediaAdd.TrackId, mediaAdd.BeginTime, _materialAddEntity.DragAdd, _sliceRelational, AfterExecCmd);
                    if (_mainTrackBatchAddCommand != null)
                    {
                        HasCommand = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the main-track path, attached media receives the selected track item IDs and not
        /// _sliceRelational.
        /// </summary>
        private void InitMediaAddCommand()
        {
            var mediaAdd = _materialAddEntity.Media;
            if (mediaAdd != null && mediaAdd.TrackId != "Track1")
            {
                var materials = mediaAdd.Materials.Where(data => data._Type == MaterialType.Media).ToList();
                if (materials.Count > 0)
                {
                    _attachMediaAddCommand = MedisOper.BatchMediaAdd(materials,
                        mediaAdd.TrackId, mediaAdd.BeginTime, _materialAddEntity.DragAdd, mediaAdd.SelectedTrackItemsIds, AfterExecCmd);
                    if (_attachMediaAddCommand != null)
                    {
                        HasCommand = true;
                    }
                }
            }
        }

        /// <summary>
        /// Audio-type materials go to the audio factory whatever the section's TrackId is; other
        /// material types in the list are dropped.
        /// </summary>
        private void InitAudioAddCommand()
        {
            var audioAdd = _materialAddEntity.Audio;
            if (audioAdd != null)
            {
                var audioStartTime = audioAdd.BeginTime;
                var audioMaterials = audioAdd.Materials.Where(data => data._Type == MaterialType.Audio).ToList();
                var selectedTrackItemsIds = audioAdd.SelectedTrackItemsIds;
                if (audioMaterials.Count > 0)
                {
                    var trackId = audioAdd.TrackId;
                    _audioAddCommand = AudioOper.BatchAudioAdd(audioMaterials,
                        audioStartTime, trackId, selectedTrackItemsIds, _materialAddEntity.DragAdd, AfterExecCmd);
                    if (_audioAddCommand != null)
                    {
                        HasCommand = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first Animate material is used, and its own FpsLength sets the duration. Usage
        /// is logged before the factory call, so it is logged even when no command results.
        /// </summary>
        private void InitAnimationAddCommand()
        {
            var animationAdd = _materialAddEntity.Animation;
            if (animationAdd != null)
            {
                var material = animationAdd.Materials.FirstOrDefault(t => t._Type == MaterialType.Animate);
                if (material != null)
                {
                    RecodeAnimation(material);

                    _animationAddCommand = AnimationOper.AnimationAdd(material, animationAdd.BeginTime, material.FpsLength, animationAdd.TrackId
                    , _materialAddEntity.DragAdd, animationAdd.SelectedTrackItemsIds, AfterExecCmd);
                    if (_animationAddCommand != null)
                    {
                        HasCommand = true;
                    }
                }
            }
        }

        private void RecodeAnimation(MaterialModel material)
        {
            UserOperate?.MeterialOperate(UserOperateLogType.animation, material.DisplayName, OperateCommand.Insert, "Use Animation:" + material.DisplayName);
            GaService?.RecordBehavior(new UserAnimationMaterial(material.DisplayName));
        }

        /// <summary>
        /// Usage is logged before the main-track versus attached-track choice, so it is logged even
        /// when no command results.
        /// </summary>
        private void InitTextAddCommand()
        {
            var textAdd = _materialAddEntity.Text;
            if (textAdd != null)
            {
                // Only the first text material is used.
                var textMaterial = textAdd.Materials.FirstOrDefault(t => t._Type == MaterialType.Text);
                if (textMaterial != null)
                {
                    RecodeText(textMaterial);

                    // The main-track path needs both "Track1" and video text; non-video text aimed
                    // at "Track1" still goes to the attached-track path.
                    if (textAdd.TrackId == "Track1" && textMaterial.IsVideoText())
                    {
                        AddMainTrackTextVideo(textAdd, textMaterial);
                    }
                    else
                    {
                        AddAttachTrackText(textAdd, textMaterial);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the text section's whole Materials list unfiltered to the main-track factory. It
        /// writes the same slot as InitMainTrackMediaAddCommand, so when both apply the text result
        /// is the one kept.
        /// </summary>
        private void AddMainTrackTextVideo(MaterialAddEntity textMaterial, MaterialModel material)
        {
            _mainTrackBatchAddCommand = MainTrackOper.MedisAddFromMaterial(textMaterial.Materials,
                         textMaterial.TrackId, textMaterial.BeginTime, _materialAddEntity.DragAdd, _sliceRelational, AfterExecCmd);

            if (_mainTrackBatchAddCommand != null)
            {
                HasCommand = true;
            }
        }

        private void AddAttachTrackText(MaterialAddEntity textMaterial, MaterialModel material)
        {
            // Non-video text gets a fixed 125 as its show time; video text uses its own FpsLength
            // instead.
            var showTime = 125;
            if (material.IsVideoText())
            {
                showTime = material.FpsLength;
            }
            _textAddCommand = TextOper.AddTextFromMaterial(material,
            textMaterial.BeginTime, showTime, textMaterial.TrackId, _materialAddEntity.DragAdd, textMaterial.SelectedTrackItemsIds, AfterExecCmd);
            if (_textAddCommand != null)
            {
                HasCommand = true;
            }
        }

        private void RecodeText(MaterialModel material)
        {
            UserOperate?.MeterialOperate(UserOperateLogType.Text, material.DisplayName, OperateCommand.Insert, "Use Text:" + material.DisplayName);
            GaService?.RecordBehavior(new UserTextMaterial(material.DisplayName));
        }

        /// <summary>
        /// A transition needs a material and at least one clip ID; usage is logged only when both
        /// are present and a command is attempted.
        /// </summary>
        private void InitTransAddCommand()
        {
            var transAdd = _materialAddEntity.Trans;
            if (transAdd != null)
            {
                var transMaterial = transAdd.Material;
                if (transMaterial != null)
                {
                    var transitionType = transAdd.TransitionType;
                    var clipIds = transAdd.ClipIds;
                    if (clipIds != null && clipIds.Count > 0)
                    {
                        RecodeTransitions(transMaterial);
                        _transitionAddCommand = TransOper.TransAdd(transMaterial, transitionType, clipIds, AfterExecCmd);
                        if(_transitionAddCommand!=null)
                        {
                            HasCommand = true;
                        }
                    }
                }
            }
        }

        private void RecodeTransitions(MaterialModel material)
        {
            UserOperate?.MeterialOperate(UserOperateLogType.transition, material.DisplayName, OperateCommand.Insert, "Use Transit:" + material.DisplayName);
            GaService?.RecordBehavior(new UserTransitionsMaterial(material.DisplayName));
        }

        /// <summary>
        /// A null or empty ClipID adds a track filter at BeginTime with a fixed show time of 125.
        /// Otherwise the filter is applied to that clip, and BeginTime, DragAdd and the selected
        /// IDs are not used. Usage is logged before either branch.
        /// </summary>
        private void InitFilterAddCommand()
        {
            var filterAdd = _materialAddEntity.Filter;
            if (filterAdd != null)
            {
                var filterMaterial = filterAdd.Material;
                if (filterMaterial != null)
                {
                    RecodeUseFilters(filterMaterial);
                    if (string.IsNullOrEmpty(filterAdd.ClipID))
                    {
                        var showTime = 125;

                        _addFilterCommand = FilterOper.AddTrackFilter(filterMaterial, filterAdd.TrackId, filterAdd.BeginTime, showTime, _materialAddEntity.DragAdd, filterAdd.SelectedTrackItemsIds, AfterExecCmd);
                    }
                    else
                    {
                        _addFilterCommand = FilterOper.AddClipFilter(filterAdd.ClipID, filterAdd.TrackId, filterMaterial, AfterExecCmd);
                    }
                    if (_addFilterCommand != null)
                    {
                        HasCommand = true;
                    }
                }
            }
        }

        private void RecodeUseFilters(MaterialModel material)
        {
            UserOperate?.MeterialOperate(UserOperateLogType.filter, material.DisplayName, OperateCommand.Insert, "Use filters:" + material.DisplayName);
            GaService?.RecordBehavior(new UserFilterMaterial(material.DisplayName));
        }

        /// <summary>
        /// Effects follow the same track-or-clip split as filters, but the track factory receives
        /// no show time.
        /// </summary>
        private void InitEffectAddCommand()
        {
            var effectAdd = _materialAddEntity.Effect;
            if (effectAdd != null && effectAdd.Material != null)
            {
                var effectMaterial = effectAdd.Material;
                RecodeUseEffects(effectMaterial);
                if (string.IsNullOrEmpty(effectAdd.ClipID))
                {
                    _addEffectCommand = EffectOper.AddTrackEffect(effectMaterial, effectAdd.TrackId, effectAdd.BeginTime, _materialAddEntity.DragAdd, effectAdd.SelectedTrackItemsIds, AfterExecCmd);
                }
                else
                {
                    _addEffectCommand = EffectOper.AddClipEffect(effectAdd.ClipID, effectAdd.TrackId, effectMaterial, AfterExecCmd);
                }
                if (_addEffectCommand != null)
                {
                    HasCommand = true;
                }
            }
        }

        private void RecodeUseEffects(MaterialModel material)
        {
            UserOperate?.MeterialOperate(UserOperateLogType.filter, material.DisplayName, OperateCommand.Insert, "Use effects:" + material.DisplayName);
            GaService?.RecordBehavior(new UserEffectMaterial(material.DisplayName));
        }

        /// <summary>
        /// Motion follows the filter pattern: a track motion with a fixed show time of 125 when
        /// ClipID is null or empty, otherwise a clip motion.
        /// </summary>
        private void InitMotionAddCommand()
        {
            var motionAdd = _materialAddEntity.Motion;
            if (motionAdd != null)
            {
                var motionMaterial = motionAdd.Material;
                if (motionMaterial != null)
                {
                    RecodeMotion(motionMaterial);
                    if (string.IsNullOrEmpty(motionAdd.ClipID))
                    {
                        var showTime = 125;

                        _addMotionCommand = MotionOper.AddTrackMotion(motionMaterial, motionAdd.TrackId, motionAdd.BeginTime, showTime, _materialAddEntity.DragAdd, motionAdd.SelectedTrackItemsIds, AfterExecCmd);
                    }
                    else
                    {
                        _addMotionCommand = MotionOper.AddClipMotion(motionAdd.ClipID, motionAdd.TrackId, motionMaterial, AfterExecCmd);
                    }
                    if (_addMotionCommand != null)
                    {
                        HasCommand = true;
                    }
                }
            }
        }

        private void RecodeMotion(MaterialModel material)
        {
            UserOperate?.MeterialOperate(UserOperateLogType.motion, material.DisplayName, OperateCommand.Insert, "Use PanAndZoom:" + material.DisplayName);
            GaService?.RecordBehavior(new UserMotionMaterial(material.DisplayName));
        }


        /// <summary>
        /// Passes the shared Selections list itself as the event data, not a copy made here.
        /// </summary>
        private async Task SetSelection()
        {
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.SetSelection, EventData = Selections });
        }

        /// <summary>
        /// Both lists are cleared and then rebuilt from every present child in slot order, so an
        /// earlier execution's items do not linger. Each present child overwrites _seekFrame, so
        /// the last one wins: media on "Track1" plus a filter seeks to the filter's SeekFrame. With
        /// no children, _seekFrame keeps its previous value, which starts at 0.
        /// </summary>
        private void CalcSeekTimeSelectionAndPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();

            //主轨道视频素材添加
            if (_mainTrackBatchAddCommand != null)
            {
                _seekFrame = _mainTrackBatchAddCommand.SeekFrame;
                Selections.AddRange(_mainTrackBatchAddCommand.Selections);
                PropertyEdits.AddRange(_mainTrackBatchAddCommand.PropertyEdits);
            }

            //附挂轨道视频素材添加
            if (_attachMediaAddCommand != null)
            {
                _seekFrame = _attachMediaAddCommand.SeekFrame;
                Selections.AddRange(_attachMediaAddCommand.Selections);
                PropertyEdits.AddRange(_attachMediaAddCommand.PropertyEdits);
            }

            //音频轨道音频素材添加
            if (_audioAddCommand != null)
            {
                _seekFrame = _audioAddCommand.SeekFrame;
                Selections.AddRange(_audioAddCommand.Selections);
                PropertyEdits.AddRange(_audioAddCommand.PropertyEdits);
            }

            //动画添加
            if (_animationAddCommand != null)
            {
                _seekFrame = _animationAddCommand.SeekFrame;
                Selections.AddRange(_animationAddCommand.Selections);
                PropertyEdits.AddRange(_animationAddCommand.PropertyEdits);
            }

            //文本添加
            if (_textAddCommand != null)
            {
                _seekFrame = _textAddCommand.SeekFrame;
                Selections.AddRange(_textAddCommand.Selections);
                PropertyEdits.AddRange(_textAddCommand.PropertyEdits);
            }

            //转场添加
            if (_transitionAddCommand != null)
            {
                _seekFrame = _transitionAddCommand.SeekFrame;
                Selections.AddRange(_transitionAddCommand.Selections);
                PropertyEdits.AddRange(_transitionAddCommand.PropertyEdits);
            }

            //滤镜添加 
            if (_addFilterCommand != null)
            {
                _seekFrame = _addFilterCommand.SeekFrame;
                Selections.AddRange(_addFilterCommand.Selections);
                PropertyEdits.AddRange(_addFilterCommand.PropertyEdits);
            }

            //运动添加 
            if (_addMotionCommand != null)
            {
                _seekFrame = _addMotionCommand.SeekFrame;
                Selections.AddRange(_addMotionCommand.Selections);
                PropertyEdits.AddRange(_addMotionCommand.PropertyEdits);
            }


            //特效添加
            if (_addEffectCommand != null)
            {
                _seekFrame = _addEffectCommand.SeekFrame;
                Selections.AddRange(_addEffectCommand.Selections);
                PropertyEdits.AddRange(_addEffectCommand.PropertyEdits);
            }
        }

        /// <summary>
        /// Pushes the merged PropertyEdits gathered by CalcSeekTimeSelectionAndPropertyEdit.
        /// </summary>
        private async Task NotifyPropertyEdit()
        {
            await UpdatePropertyEdit(PropertyEdits, true);
        }

        #region private

        private AnimationAddCommand _animationAddCommand;
        private BatchMediaAddCommand _attachMediaAddCommand;
        private BatchAudioAddCommand _audioAddCommand;

        /// <summary>
        /// Frame chosen by CalcSeekTimeSelectionAndPropertyEdit and passed to both PreviewSeek and
        /// UpdatePreviewEdit.
        /// </summary>
        private int _seekFrame;

        private TextAddCommand _textAddCommand;
        private BatchTransitionAddCommand _transitionAddCommand;

        //附挂素材依赖主素材添加轨道，此字段判定切片是否关联
        private bool _sliceRelational;

        //创建命令前的轨道数量
        private int _oldVideoTrackCount;
        private int _oldAudioTrackCount;

        /// <summary>
        /// Cleared by the first AfterExecuteCmd so that redo runs do not send track-added records
        /// again.
        /// </summary>
        private bool _firstExecute = true;

        //埋点服务
        private IGAService _gAService;

        /// <summary>
        /// Shared by the main-track media path and the main-track video text path; whichever Init
        /// method runs last decides its value.
        /// </summary>
        private MainTrackBatchAddCommand _mainTrackBatchAddCommand;

        #endregion
    }
}
