/*
 * Adds a text clip to the timeline as an undoable command, in one of three ways chosen by the
 * constructor: from a material at a given time, duration and level, as a copy of an existing clip,
 * or by re-adding a clip object that already exists. The first Execute on a new clip creates it
 * through TextLogic and then provides the clip's play and full-screen HTML files in the temp
 * cache. Once the clip exists, later Executes only re-add it. UnExecute deletes the clip, and
 * AfterExecuteCmd reports the add or delete through the callback, with the HTML path as Tag.
 */
using SelneTro.Common;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using System;
using System.IO;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    class AddTextCommand : BaseCommand
    {
        /// <summary>
        /// Null until Add creates the clip, unless the re-add constructor sets it; Execute checks
        /// this null to choose between creating a new clip and re-adding this one.
        /// </summary>
        private AddClipContent _clipContent;
        /// <summary>
        /// Copy 对象
        /// </summary>
        private AddClipContent _sourceClipContent;                 //Copy 对象
        private MaterialModel _materialModel;
        private int _startTime;
        private int _duration;
        private int _level;
        /// <summary>
        /// Holds "Execute" or "UnExecute" from the last call, so AfterExecuteCmd can report an undo
        /// as TextDelete.
        /// </summary>
        private string _executeType;

        /// <summary>
        /// Set only by CreateHtml, so it stays null for a command built from an existing clip, and
        /// it keeps its value across undo and redo.
        /// </summary>
        private string _htmlFile;
        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// The new clip's BeginTime, filled in by Add; it stays 0 when Execute re-adds an existing
        /// clip.
        /// </summary>
        private int _seekFrame;
        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        /// <summary>
        /// 选中项
        /// </summary>
        public AddClipContent Selection;
        private ProjectOperEntity _projectOper;
        /// <summary>
        /// 文本结果
        /// </summary>
        public ProjectOperEntity ProjectOper
        {
            get { return _projectOper; }
        }
        public AddTextCommand(MaterialModel stMaterial, int startTime, int duration, int level, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _materialModel = stMaterial;
            _startTime = startTime;
            _duration = duration;
            _level = level;
            _afterExecCmd = afterExecCmd;
        }
        /// <summary>
        /// Copy constructor: the level and material come from the source clip, while time and
        /// duration come from the caller, so the copy can sit elsewhere on the same level.
        /// </summary>
        public AddTextCommand(AddClipContent clipContent, int startTime, int duration, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _sourceClipContent = clipContent;
            _materialModel = clipContent.RawModel;
            _startTime = startTime;
            _duration = duration;
            _level = _sourceClipContent.GetTrackLevel();
            _afterExecCmd = afterExecCmd;

        }
        /// <summary>
        /// Re-add constructor: time, duration and level are read from the clip, and because
        /// _clipContent is set, Execute takes the Recovery path and writes no HTML.
        /// </summary>
        public AddTextCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _materialModel = _clipContent.RawModel;
            _startTime = _clipContent.BeginTime;
            _duration = _clipContent.Duration;
            _level = _clipContent.GetTrackLevel();
            _afterExecCmd = afterExecCmd;

        }

        public override void AfterExecuteCmd()
        {
            _projectOper = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TextAdd,
                ClipContent = _clipContent,
                Tag = _htmlFile
            };

            if (_executeType == "UnExecute")
            {
                _projectOper.Status = ProjectOperStatus.TextDelete;
            }
            // In a batch update the entity is still built and exposed through ProjectOper, but the
            // callback is not invoked.
            if (!this.IsBatchUpdate)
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

            CommandModel result = new CommandModel();

            // A redo after an undo finds _clipContent already set and re-adds the same clip
            // object, so its ID and its cached HTML file names stay the same.
            if (_clipContent == null)
            {
                Add(result);

                // Runs after Add because the destination file names come from the ID of the clip
                // that Add created.
                CreateHtml(_clipContent);
            }
            else
            {
                Recovery(result);
            }

            this.Selection = _clipContent;
            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel result = new CommandModel();
            Delete(result);
            // Only the clip is removed; its cached HTML files stay in the temp folder.
            this.Selection = null;

            return result;

        }

        #region "添加"
        /// <summary>
        /// 添加剪辑
        /// </summary>
        private void Add(CommandModel stCmd)
        {
            using (var oTextLogic = new TextLogic())
            {
                // Item1 of the returned tuple is the created clip and Item2 holds the engine
                // commands, which are merged into the caller's result.
                var addResult = oTextLogic.AddClipByMaterial(_materialModel, _startTime, _duration, _level);
                stCmd.Combine(addResult.Item2);

                _clipContent = addResult.Item1;
                _seekFrame = _clipContent.BeginTime;
            }
        }
        #endregion

        #region "删除"
        /// <summary>
        /// 删除剪辑
        /// </summary>
        private void Delete(CommandModel stCmd)
        {
            using (var oTextLogic = new TextLogic())
            {
                CommandModel cmdModel = oTextLogic.DeleteClip(_clipContent);
                stCmd.Combine(cmdModel);
            }
        }
        #endregion
        private void Recovery(CommandModel in_stCmd)
        {
            using (var oTextLogic = new TextLogic())
            {
                CommandModel cmdModel = oTextLogic.AddClip(_clipContent);
                in_stCmd.Combine(cmdModel);
            }
        }

        #region HTML文件处理
        private void CreateHtml(AddClipContent in_stClipContent)
        {
            //剪辑ID
            string desFile = Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}.HTML");
            string desFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}_fullscreen.HTML");

            string file = desFile;
            // The cache is reused only when both files exist; if either is missing, both are
            // copied again.
            if (!File.Exists(desFile) || !File.Exists(desFullScreenFile))
            {

                file = this.CopyFile(in_stClipContent.RawModel, in_stClipContent.ID);
            }
            _htmlFile = file;
        }

        private string CopyFile(MaterialModel materialModel, string clipID)
        {
            string file = string.Empty;
            // A copy takes its HTML from the source clip's cached files; otherwise the material's
            // URLs are used.
            if (_sourceClipContent == null)
            {
                file = this.CopyHtml(materialModel, clipID);
            }
            else
            {
                file = this.CopyHtml(_sourceClipContent, clipID);
            }
            return file;
        }

        private string CopyHtml(MaterialModel model, string filterId)
        {
            if (!Directory.Exists(PathUtils.TempFilesCachPath))
                Directory.CreateDirectory(PathUtils.TempFilesCachPath);

            // Only this overload creates the cache folder before copying.
            return CopyHtmlFile(model.PlayUrl, model.FullScreenUrl, filterId);

        }

        private string CopyHtml(AddClipContent clipContent, string id)
        {
            // Source paths use the same {ID}.HTML and {ID}_fullscreen.HTML naming as the
            // destinations, so the files cached under the source clip's ID are the ones copied.
            string srcPlayFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipContent.ID}.HTML");
            string srcFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipContent.ID}_fullscreen.HTML");

            return CopyHtmlFile(srcPlayFile, srcFullScreenFile, id);

        }

        private string CopyHtmlFile(string srcPlayFile, string srcFullScreenFile, string id)
        {
            string desFile = Path.Combine(PathUtils.TempFilesCachPath, $"{id}.HTML");
            string desFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, $"{id}_fullscreen.HTML");

            CopyFile(srcPlayFile, desFile);

            CopyFile(srcFullScreenFile, desFullScreenFile);

            // The play-file path is returned even when its source was missing and nothing was
            // copied.
            return desFile;
        }

        private void CopyFile(string srcFile, string desFile)
        {
            // A missing source is skipped without error; with overwrite set to true, File.Copy
            // replaces an existing destination.
            if (File.Exists(srcFile))
            {
                File.Copy(srcFile, desFile, true);
            }
        }

        #endregion
    }
}
