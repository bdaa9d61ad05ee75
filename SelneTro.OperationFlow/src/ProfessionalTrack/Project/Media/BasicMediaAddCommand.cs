/*
 * Adds one media clip to a track as an undoable command and reports the change. The constructors
 * pack the material, effects, colour values, speed, direction and in/out points into an
 * AddMediaEntity. The first Execute hands that entity to MediaLogic.AddByMaterial and keeps the
 * clip it returns; every later redo re-adds that same clip and every undo deletes it. Execute and
 * UnExecute also set the frame to seek to and the clip exposed through Media. AfterExecuteCmd
 * reads the kept clip, so it must follow one of them; it raises a material-counter event and a
 * clip add or delete event.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 基础媒体：添加操作
    /// </summary>
    internal class BasicMediaAddCommand : BaseCommand
    {

        #region 属性

        /// <summary>
        /// Input for the first add only; the undo constructor fills in nothing but BeginTime.
        /// </summary>
        private AddMediaEntity _stAddMedia;

        /// <summary>
        /// 添加的媒体（撤消时，通过这个媒体，删除操作）
        /// 注意：这个对象是通过执行而获得的
        /// </summary>
        private AddClipContent _addClipContent = null;
        /// <summary>
        /// 开始时间
        /// </summary>
        private int _beginTime;

        /// <summary>
        /// 撤消前的上一个开始时间
        /// </summary>
        private int _upBeginTime = 0;

        /// <summary>
        /// 定位帧
        /// </summary>
        private int _seekFrame = 0;

        /// <summary>
        /// 要还原播放讯息
        /// </summary>
        private bool _restoreMedia = false;

        /// <summary>
        /// 媒体信息
        /// </summary>
        private AddClipContent _media = null;

        /// <summary>
        /// 廣播操作
        /// </summary>
        private ProfessionalTrackEventEntity _projectOper = null;

        #endregion

        #region 属性信息

        /// <summary>
        /// The frame to seek to after the last call: the added clip's begin time after Execute, and
        /// the begin time saved by FindUpClipBeginTime after UnExecute.
        /// </summary>
        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        /// <summary>
        /// When Out is set, the span from In (0 when In is null) to Out is converted by
        /// TimeConverter.GetFPSLength; for example, In 100 and Out 400 pass 300. Otherwise the
        /// material's own FpsLength is used, as happens for the four-argument constructor when no
        /// iOut is given.
        /// </summary>
        public int Duration
        {
            get
            {
                int iDuration = 0;
                if(_stAddMedia.Out != null)
                {
                    iDuration = TimeConverter.GetFPSLength(_stAddMedia.Out.Value - (_stAddMedia.In != null ? _stAddMedia.In.Value : 0));
                }
                else
                {
                    iDuration = _stAddMedia.Material.FpsLength;
                }
                return iDuration;
            }
        }

        /// <summary>
        /// The added clip after Execute, and null after UnExecute.
        /// </summary>
        public AddClipContent Media { get => _media; }

        /// <summary>
        /// The event built by the last AfterExecuteCmd; it can be read here even when IsBatchUpdate
        /// kept it from being sent.
        /// </summary>
        public ProfessionalTrackEventEntity ProjectOper { get => _projectOper;  }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数：要在Execute（）方法执行完毕后，才能知道添加的媒体（用这对象来撤消）
        /// </summary>
        public BasicMediaAddCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd, MaterialModel in_stMaterial, string trackId, List<AddFilterContent> in_lstEffectIds, EffectAttributeModel in_stAttributeInfo, float brightness, float saturation, float contrast, string in_strLUT3D, int beginTime, double in_iSpeed, bool in_bReverse, string in_strType, int? in_iIn, int? in_iOut, int sourceSpeedTotalFrames = 0) : base(afterExecCmd)
        {
            _beginTime = beginTime;

            // This overload takes LUT3D, brightness, saturation and contrast from its own
            // arguments rather than from the attribute model, so the attribute model may be null
            // here, as the four-argument constructor passes it.
            _stAddMedia = new AddMediaEntity
            {
                Material = in_stMaterial,
                EffectIds = in_lstEffectIds,
                AttributeInfo = in_stAttributeInfo,
                BeginTime = _beginTime,
                Speed = in_iSpeed,
                Reverse = in_bReverse,
                In = in_iIn,
                Out = in_iOut,
                Type = in_strType,
                LUT3D = in_strLUT3D,
                Brightness = brightness,
                Saturation = saturation,
                Contrast = contrast,
                TrackId = trackId,
                SourceSpeedTotalFrames = sourceSpeedTotalFrames
            };
        }

        /// <summary>
        /// 构造函数：要在Execute（）方法执行完毕后，才能知道添加的媒体（用这对象来撤消）
        /// </summary>
        public BasicMediaAddCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd, MaterialModel in_stMaterial, string trackId, List<AddFilterContent> in_lstEffectIds, EffectAttributeModel in_stAttributeInfo, int beginTime, double in_iSpeed, bool in_bReverse, string in_strType, int? in_iIn, int? in_iOut, int sourceSpeedTotalFrames = 0) : base(afterExecCmd)
        {
            _beginTime = beginTime;

            // This overload reads LUT3D and the colour values from in_stAttributeInfo, so that
            // argument must not be null.
            _stAddMedia = new AddMediaEntity
            {
                Material = in_stMaterial,
                EffectIds = in_lstEffectIds,
                AttributeInfo = in_stAttributeInfo,
                BeginTime = _beginTime,
                Speed = in_iSpeed,
                Reverse = in_bReverse,
                In = in_iIn,
                Out = in_iOut,
                Type = in_strType,
                LUT3D = in_stAttributeInfo.LUT3D,
                Brightness= in_stAttributeInfo.Brightness,
                Saturation= in_stAttributeInfo.Saturation,
                Contrast = in_stAttributeInfo.Contrast,
                TrackId = trackId,
                SourceSpeedTotalFrames = sourceSpeedTotalFrames
            };
        }

        public BasicMediaAddCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd, MaterialModel in_stMaterial, string trackId, List<AddFilterContent> in_lstEffectIds, EffectAttributeModel in_stAttributeInfo, List<KeyFrameBaseEntity> keyFrameBaseEntities, int beginTime, double in_iSpeed, bool in_bReverse, string in_strType, int? in_iIn, int? in_iOut) : base(afterExecCmd)
        {
            _beginTime = beginTime;

            // Like the overload above, but it also carries key frames; SourceSpeedTotalFrames is
            // not set, so it keeps whatever default AddMediaEntity gives it.
            _stAddMedia = new AddMediaEntity
            {
                Material = in_stMaterial,
                EffectIds = in_lstEffectIds,
                AttributeInfo = in_stAttributeInfo,
                KeyFrameBaseEntities = keyFrameBaseEntities,
                BeginTime = _beginTime,
                Speed = in_iSpeed,
                Reverse = in_bReverse,
                In = in_iIn,
                Out = in_iOut,
                Type = in_strType,
                LUT3D = in_stAttributeInfo.LUT3D,
                Brightness = in_stAttributeInfo.Brightness,
                Saturation = in_stAttributeInfo.Saturation,
                Contrast = in_stAttributeInfo.Contrast,
                TrackId = trackId
            };
        }

        /// <param name="afterExecCmd"></param>
        /// <param name="material"></param>
        /// <param name="trackId"></param>
        /// <param name="beginTime"></param>
        public BasicMediaAddCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd, MaterialModel material, string trackId,
            int beginTime, int? iOut = null) : this(
                afterExecCmd,
                material,
                trackId,
                null,
                null,
                0.0f,
                0.0f,
                0.0f,
                null,
                beginTime,
                1.0f,
                false,
                null,
                null,
                iOut)
        {
        }

        /// <summary>
        /// 构造函数：撤消时使用
        /// 构造前提：AddClipContent已有值，在Execute后，可获得该值
        /// </summary>
        /// <param name="in_stClipContent"></param>
        public BasicMediaAddCommand(AddClipContent in_stClipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            // With a clip already known, Add skips AddByMaterial and goes straight to AddClip, so
            // the entity needs only BeginTime. _upBeginTime is not set on this path, so an undo
            // seeks to frame 0.
            _addClipContent = in_stClipContent;
            _beginTime = in_stClipContent.BeginTime;

            _stAddMedia = new AddMediaEntity
            {
                BeginTime = _beginTime,
            };
            _restoreMedia = false;
        }

        #endregion

        #region AfterExecuteCmd

        public override void AfterExecuteCmd()
        {
            // The counter event's IsAdd is false only for an undo; this block runs whenever
            // _restoreMedia is false.
            if (!_restoreMedia)
            {
                var eventEntity = new ProfessionalTrackEventEntity
                {
                    EventType = ProfessionalTrackEventType.MaterialSelectCounterEvent,
                    EventData = new MaterialSelectCounterEntity
                    {
                        MaterialModel = _addClipContent.RawModel,
                        IsAdd = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? false : true
                    }
                };
                AfterExecCmd?.Invoke(eventEntity);
            }

            // An undo reports ClipDeleteEvent and a redo reports ClipAddEvent, both carrying the
            // same clip object.
            _projectOper = new ProfessionalTrackEventEntity
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.ClipDeleteEvent : ProfessionalTrackEventType.ClipAddEvent,
                EventData = _addClipContent
            };

            // In a batch update the event is only stored in ProjectOper and is not sent.
            if (!IsBatchUpdate)
            {
                AfterExecCmd?.Invoke(_projectOper);
            }
        }
        #endregion

        #region AfterCPPCmd
        public override void AfterCPPCmd(string msg)
        {

        }
        #endregion

        #region 执行命令：CommandModel Execute()

        public override CommandModel Execute()
        {
            // Clearing first means the property and selection lists hold only this clip after each
            // run.
            PropertyEdits.Clear();
            Selections.Clear();

            CurrentCmdExecuteType = CmdExecuteType.Execute;

            var stCmd = Add();
            // Read after Add, because _addClipContent is null before the first add.
            _seekFrame = _addClipContent.BeginTime;

            _media = _addClipContent;

            PropertyEdits.Add(new PropertyEditEntity(_addClipContent));
            Selections.Add(new SelectedOperEntity(_addClipContent));

            return stCmd;
        }

        #endregion

        #region 撤消命令：CommandModel UnExecute()

        public override CommandModel UnExecute()
        {
            PropertyEdits.Clear();
            Selections.Clear();

            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            var stCmd = Delete();
            _seekFrame = _upBeginTime;

            _media = null;

            return stCmd;
        }

        /// <summary>
        /// Saves the new clip's begin time, which UnExecute uses as the seek frame; it is called
        /// only after AddByMaterial.
        /// </summary>
        private void FindUpClipBeginTime()
        {
            _upBeginTime = _addClipContent.BeginTime;
        }

        #endregion

        #region Add：添加媒体

        /// <summary>
        /// 添加媒体
        /// </summary>
        private CommandModel Add()
        {
            using (var logic = new MediaLogic())
            {
                // The first Execute creates the clip from the material, and the result tuple gives
                // the clip in Item1 and the command in Item2. Later executes re-add the same clip
                // object, so undo and redo keep working on one object.
                if (_addClipContent == null)
                {
                    //执行LOGIC：添加
                    var result = logic.AddByMaterial(_stAddMedia);
                    //保存：添加后的意义
                    _addClipContent = result.Item1;
                    FindUpClipBeginTime();
                    return result.Item2;
                }
                else
                {
                    return logic.AddClip(_addClipContent);
                }

            }
        }
        #endregion

        #region Delete：删除媒体

        /// <summary>
        /// 删除媒体
        /// </summary>
        private CommandModel Delete()
        {
            using (var logic = new MediaLogic())
            {
                // Removes the clip that Add kept or that was given to the undo constructor.
                return logic.DeleteClip(_addClipContent);
            }
        }
        #endregion
    }
}
