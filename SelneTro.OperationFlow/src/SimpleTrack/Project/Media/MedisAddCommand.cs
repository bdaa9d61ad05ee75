/*
 * Adds one media clip to the track as an undoable command, either from a material with its effect,
 * colour, speed and trim settings or by re-inserting an existing clip at its stored index. Execute
 * calls Add, which creates the clip through MediaLogic the first time, or inserts the kept clip on
 * later runs, and records its begin frame as the seek point. UnExecute deletes that clip and seeks
 * to the frame saved during the first add. AfterExecuteCmd posts a DELETE_CLIP notification and
 * builds a query notification. The query is sent at once, or only kept in ProjectOper when a batch
 * update is in progress.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.Model;
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.Models;
using SelneTro.Models.PropertyEffects;
using SelneTro.GAService.Models.Material;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class MedisAddCommand : BaseCommand
    {
        AddMediaEntity _stAddMedia;
        AddClipContent _addClipContent;
        int _index;
        System.Action<ProjectOperEntity> _afterExecCmd;
        String _executeType;
        int _seekFrame;
        /// <summary>
        /// Seek frame used after undo. It is set only when the clip is created from a material; for
        /// a clip passed to the constructor it stays 0.
        /// </summary>
        int _upBeginTime;
        bool _restoreMedia;

        public int SeekFrame
        {
            get
            {
                return _seekFrame;
            }
        }

        /// <summary>
        /// Length in frames. When an out point exists, the range is inclusive, so In 10 and Out 59
        /// give 59 − 10 + 1 = 50 frames. Without an out point, the material's full FpsLength is
        /// used.
        /// </summary>
        public int Duration
        {
            get
            {
                int iDur = 0;
                if (_stAddMedia.Out.HasValue)
                {
                    iDur = _stAddMedia.Out.Value - _stAddMedia.In.Value + 1;
                }
                else
                {
                    iDur = _stAddMedia.Material.FpsLength;
                }

                return iDur;
            }
        }

        /// <summary>
        /// Set to the added clip after Execute and cleared to null after UnExecute, so callers can
        /// read what should be selected.
        /// </summary>
        public AddClipContent Selection;

        ProjectOperEntity _projectOper;
        
        public ProjectOperEntity ProjectOper
        {
            get { return _projectOper; }
        }

        /// <summary>
        /// 添加操作
        /// </summary>
        /// <param name="in_stMaterial">素材</param>
        /// <param name="in_lstEffectIds">多个特效</param>
        /// <param name="in_stAttributeInfo">特效属性</param>
        /// <param name="brightness">亮度</param>
        /// <param name="saturation">饱和</param>
        /// <param name="contrast">对比</param>
        /// <param name="in_strLUT3D">lut3d 路径</param>
        /// <param name="in_iIndex">位置</param>
        /// <param name="in_iSpeed">速度</param>
        /// <param name="in_bReverse">反转</param>
        /// <param name="in_strType">拼接类型</param>
        /// <param name="in_iIn">音频截取点</param>
        /// <param name="in_iOut">音频截取点</param>
        public MedisAddCommand(System.Action<ProjectOperEntity> afterExecCmd,
            MaterialModel in_stMaterial,
            List<AddFilterContent> in_lstEffectIds,
            EffectAttributeModel in_stAttributeInfo,
            float brightness,
            float saturation,
            float contrast,
            String in_strLUT3D,
            int in_iIndex,
            double in_iSpeed,
            bool in_bReverse,
            String in_strType,
            Nullable<int> in_iIn, Nullable<int> in_iOut)
        {
            _index = in_iIndex;
            _afterExecCmd = afterExecCmd;
            // All settings are stored in one AddMediaEntity, which MediaLogic.AddByMaterial
            // consumes on the first Execute.
            _stAddMedia = new AddMediaEntity() { Material = in_stMaterial, EffectIds = in_lstEffectIds, AttributeInfo = in_stAttributeInfo, Index = _index, Speed = in_iSpeed, Reverse = in_bReverse, In = in_iIn, Out = in_iOut, Type = in_strType, LUT3D = in_strLUT3D, Brightness = brightness, Saturation = saturation, Contrast = contrast };
            
        }

        /// <summary>
        /// Shortcut for a plain add: no effects or attributes, brightness, saturation and contrast
        /// 0, no LUT, speed 1, not reversed, no type and no in or out point, so Duration falls back
        /// to the material length.
        /// </summary>
        public MedisAddCommand(
            System.Action<ProjectOperEntity> afterExecCmd,
            MaterialModel in_stMaterial,
            int in_iIndex) : this(afterExecCmd, in_stMaterial, null, null, 0, 0, 0, null, 
                in_iIndex, 1, false, null, null, null)
        {
            
        }

        /// <summary>
        /// Used to put back an existing clip. Since _addClipContent is already set, Add takes the
        /// InsertClip path at the clip's own index instead of creating a new clip.
        /// </summary>
        public MedisAddCommand(AddClipContent in_stClipContent,
            System.Action<ProjectOperEntity> afterExecCmd)
        {
            _addClipContent = in_stClipContent;
            _index = in_stClipContent.Index;
            _afterExecCmd = afterExecCmd;
            _stAddMedia = new AddMediaEntity() { Index = _index };

            _restoreMedia = false;
        }

        #region override

        public override void AfterExecuteCmd()
        {
            if (!_restoreMedia)
            {
                ProjectOperEntity projectOper = new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.DELETE_CLIP,
                    ClipContent = _addClipContent,
                    Tag = _executeType != "UnExecute"
                };
                _afterExecCmd?.Invoke(projectOper);
            }
            _projectOper = new ProjectOperEntity() {
                Status = _executeType == "UnExecute" ? ProjectOperStatus.QUERY_EMPTY :ProjectOperStatus.QUERY_SINGLE_CLIP,
                ClipContent = _addClipContent
            };

            // During a batch update the notification is only kept in ProjectOper, so the caller
            // can send it once for the whole batch.
            if (!IsBatchUpdate)
            {
                _afterExecCmd?.Invoke(_projectOper);
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            var res = Add();
            // Read after Add, because on the first run _addClipContent is only assigned inside
            // Add.
            _seekFrame = _addClipContent.BeginTime;

            Selection = _addClipContent;
            return res;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var res = Delete();
            _seekFrame = _upBeginTime;
            Selection = null;
            return res;
        }
        #endregion

        void FindUpClipBeginTime(MediaLogic logicMedia)
        {
            // If the new clip is the last one, undo will seek to the begin time of the clip before
            // it. Otherwise the following clip will shift into this clip's begin time once it is
            // deleted, so that time is kept.
            if (logicMedia.IsLastMedia(_addClipContent.Index))
            {
                var clipContent = logicMedia.FindByIndex(_addClipContent.Index - 1);
                if (clipContent != null)
                {
                    _upBeginTime = clipContent.BeginTime;
                }
            }
            else
            {
                _upBeginTime = _addClipContent.BeginTime;
            }
        }

        CommandModel Add()
        {
            using (MediaLogic logicMedia = new MediaLogic())
            {
                if (_addClipContent == null)
                {
                    // AddByMaterial returns the created clip and its engine command as a pair. The
                    // clip is kept so that later redos insert the same instance rather than
                    // creating another.
                    var result = logicMedia.AddByMaterial(_stAddMedia);
                    _addClipContent = result.Item1;
                    FindUpClipBeginTime(logicMedia);
                    return result.Item2;
                }
                else
                {
                    return logicMedia.InsertClip(_addClipContent, _stAddMedia.Index);
                }
            }

        }

        CommandModel Delete()
        {
            using (MediaLogic logicMedia = new MediaLogic())
            {
                return logicMedia.DeleteClip(_addClipContent);
            }
        }
    }
}
