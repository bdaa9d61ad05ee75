/*
 * Undoable command that adds one text clip to a track. Execute builds the clip through TextLogic
 * from a material (or from a copy of an existing clip) on its first run, and re-adds that same
 * clip object on later runs. It then records the clip in PropertyEdits and Selections, and
 * UnExecute deletes it. On the first add it makes sure the clip's play and fullscreen HTML files
 * exist in the temp cache, copying them from the material URLs or from a source clip's cached
 * files. AfterExecuteCmd wraps the clip and HTML path in a TextAdd or TextDelete event for the
 * callback.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    /// <summary>
    /// 文字-添加素材
    /// </summary>
    class BasicAddTextCommand : BaseCommand
    {
        /// <summary>
        /// Null until the first Execute creates the clip through Add; once set, every later Execute
        /// takes the Recovery path with this same object.
        /// </summary>
        private AddClipContent _clipContent = null;
        /// <summary>
        /// Set only by the constructor that copies an existing clip; when present, CopyFile copies
        /// the HTML from this clip's cached files instead of the material URLs.
        /// </summary>
        private readonly AddClipContent _sourceClipContent = null;
        private readonly MaterialModel _materialModel = null;
        private readonly MaterialModel _bubbleMaterial = null;
        private readonly int _startTime = 0;
        private readonly int _duration = 0;
        private readonly string _trackId = string.Empty;
        /// <summary>
        /// Filled only by CreateHtml during the first Execute of a command that had no clip yet;
        /// otherwise it stays empty in the event data.
        /// </summary>
        private string _htmlFile = string.Empty;
        private readonly List<AddFilterContent> _effectIds;
        /// <summary>
        /// Mirrors _clipContent after Execute and is reset to null by UnExecute, so Text tells
        /// callers whether the clip is currently on the timeline.
        /// </summary>
        private AddClipContent _text = null;
        private ProfessionalTrackEventEntity _projectOper = null;

        public AddClipContent Text => _text;
        public ProfessionalTrackEventEntity ProjectOper => _projectOper;
        public BasicAddTextCommand(MaterialModel stMaterial, int startTime, int duration, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, List<AddFilterContent> effectIds = null)
            : base(afterExecCmd)
        {
            _materialModel = stMaterial;
            _startTime = startTime;
            _duration = duration;
            _trackId = trackId;
            _effectIds = effectIds;
        }

        public BasicAddTextCommand(MaterialModel stMaterial, int startTime, int duration, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : this(stMaterial, startTime, duration, trackId, afterExecCmd, null)
        {
        }

        /// <summary>
        /// Places a new clip at the given time and track using the source clip's material, bubble
        /// and effect list, and keeps the source so its cached HTML can be copied under the new
        /// clip's ID.
        /// </summary>
        public BasicAddTextCommand(AddClipContent clipContent, int startTime, int duration, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
          : base(afterExecCmd)
        {
            _sourceClipContent = clipContent;
            _materialModel = clipContent.RawModel;
            _bubbleMaterial = clipContent.BubbleMaterial;
            _startTime = startTime;
            _duration = duration;
            _trackId = trackId;
            _effectIds = clipContent.EffectIds;
        }
        /// <summary>
        /// 新加文字
        /// </summary>
        public BasicAddTextCommand(AddClipContent clipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            // Because the clip is preset, Execute goes straight to Recovery and re-adds this exact
            // clip without creating HTML files, so _htmlFile stays empty.
            _clipContent = clipContent;
            _materialModel = _clipContent.RawModel;
            _bubbleMaterial = _clipContent.BubbleMaterial;
            _startTime = _clipContent.BeginTime;
            _duration = _clipContent.Duration;
            _trackId = _clipContent.TrackID;
        }

        public override void AfterExecuteCmd()
        {
            // The event type follows the last run direction; after UnExecute the event still
            // carries the clip, since only _text is cleared on undo.
            _projectOper = new ProfessionalTrackEventEntity
            {
                EventType =
                    this.CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.TextDelete : ProfessionalTrackEventType.TextAdd,
                EventData = new TextAddEntity
                {
                    ClipContent = _clipContent,
                    HtmlFile = _htmlFile
                }
            };

            // During batch updates the event is still built and readable through ProjectOper, but
            // it is not sent to the callback.
            if (!IsBatchUpdate)
            {
                AfterExecCmd?.Invoke(_projectOper);
            }
        }

        public override void AfterCPPCmd(string msg) { }

        public override CommandModel Execute()
        {
            PropertyEdits.Clear();
            Selections.Clear();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // Add must run before CreateHtml because CreateHtml needs the ID of the clip that Add
            // creates.
            if (_clipContent == null)
            {
                Add(stCmd);
                CreateHtml(_clipContent);
            }
            else
            {
                // Redo re-adds the clip object built earlier, so it keeps its ID and no HTML copy
                // is made again.
                Recovery(stCmd);
            }
            _text = _clipContent;

            // Both lists were cleared above, so after Execute they hold only this clip.
            PropertyEdits.Add(new PropertyEditEntity(_clipContent));
            Selections.Add(new SelectedOperEntity(_clipContent));
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            PropertyEdits.Clear();
            Selections.Clear();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // _clipContent is left set after the delete so a later Execute can restore the same
            // clip through Recovery.
            Delete(stCmd);
            _text = null;
            return stCmd;
        }

        private void Add(CommandModel stCmd)
        {
            using (TextLogic text = new TextLogic())
            {
                // TextLogic returns the new clip together with the command model for the add. The
                // model is merged into stCmd, and the preview seek frame is moved to the clip's
                // begin time.
                Tuple<AddClipContent, CommandModel> pair = text.AddClipByMaterial(_materialModel, _bubbleMaterial, _startTime, _duration, _trackId, _effectIds);
                stCmd.Combine(pair.Item2);
                this._clipContent = pair.Item1;
                SeekFrame = this._clipContent.BeginTime;
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (TextLogic logic = new TextLogic())
            {
                CommandModel cmd = logic.DeleteClip(_clipContent);
                stCmd.Combine(cmd);
            }
        }

        private void Recovery(CommandModel in_stCmd)
        {
            using (TextLogic logic = new TextLogic())
            {
                CommandModel cmd = logic.AddClip(_clipContent);
                in_stCmd.Combine(cmd);
            }
        }

        #region //复制html文件
        /// <summary>
        /// The cached pair is named after the clip ID; for ID "a1" that is "a1.HTML" and
        /// "a1_fullscreen.HTML" in TempFilesCachPath. If either file is missing, both are copied
        /// again. The play file path is stored either way.
        /// </summary>
        private void CreateHtml(AddClipContent in_stClipContent)
        {
            //容错处理
            string bubblePlayFile = Path.Combine(PathUtils.TempFilesCachPath, in_stClipContent.ID + ".HTML");
            string bubbleFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, in_stClipContent.ID + "_fullscreen.HTML");
            string filePath = bubblePlayFile;
            if (!File.Exists(bubblePlayFile) || !File.Exists(bubbleFullScreenFile))
            {
                filePath = CopyFile(in_stClipContent.RawModel, in_stClipContent.ID);
            }

            _htmlFile = filePath;
        }

        private string CopyFile(MaterialModel materialModel, string clipID)
        {
            string filePath = string.Empty;
            // A command built from a source clip copies that clip's cached HTML; any other command
            // copies from the material's play and fullscreen URLs.
            if (_sourceClipContent == null)
            {
                filePath = CopyHtml(materialModel, clipID);
            }
            else
            {
                filePath = CopyHtml(_sourceClipContent, clipID);
            }

            return filePath;
        }
        private string CopyHtml(MaterialModel model, string filterId)
        {
            // The cache folder is created here because the copy targets live in it; the
            // source-clip branch reads its files from this same folder.
            if (!Directory.Exists(PathUtils.TempFilesCachPath))
            {
                Directory.CreateDirectory(PathUtils.TempFilesCachPath);
            }

            return CopyHtmlFile(model.PlayUrl, model.FullScreenUrl, filterId);
        }
        private string CopyHtml(AddClipContent clipContent, string id)
        {
            string srcPlayFile = Path.Combine(PathUtils.TempFilesCachPath, clipContent.ID + ".HTML");
            string srcFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, clipContent.ID + "_fullscreen.HTML");


            // Copies the source clip's cached pair to names built from the new ID, inside the same
            // cache folder.
            return CopyHtmlFile(srcPlayFile, srcFullScreenFile, id);
        }
        /// <summary>
        /// return file path
        /// </summary>
        private string CopyHtmlFile(string srcPlayFile, string srcFullScreenFile, string id)
        {
            // The play file path is returned even when no copy happened, because CopyFile skips
            // missing sources.
            string desPlayFile = Path.Combine(PathUtils.TempFilesCachPath, id + ".HTML");
            string desFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, id + "_fullscreen.HTML");
            CopyFile(srcPlayFile, desPlayFile);
            CopyFile(srcFullScreenFile, desFullScreenFile);

            return desPlayFile;
        }

        private void CopyFile(string srcFile, string desFile)
        {
            if (File.Exists(srcFile))
            {
                // A missing source is skipped without error, and an existing destination is
                // overwritten.
                File.Copy(srcFile, desFile, true);
            }
        }
        #endregion
    }
}
