/*
 * Removes a text clip as an undoable command. Execute deletes the clip through TextLogic.
 * UnExecute re-adds the same clip object and then makes sure its play and full-screen HTML files
 * exist in the temp cache, copying them from the material's URLs when either is missing.
 * AfterExecuteCmd reports TextDelete, or TextAdd after an undo, with the HTML path as Tag.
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
    class DeleteTextCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        /// <summary>
        /// Set only by CreateHtml during UnExecute, so the report after the first Execute carries a
        /// null Tag.
        /// </summary>
        private string _htmlFile;

        private int _seekFrame;
        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        public DeleteTextCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _afterExecCmd = afterExecCmd;
            // Captured once at construction, before the clip is deleted.
            _seekFrame = clipContent.BeginTime;
        }

        public override void AfterExecuteCmd()
        {
            ProjectOperEntity result = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TextDelete,
                ClipContent = _clipContent,
                Tag = _htmlFile
            };

            if (_executeType == "UnExecute")
            {
                result.Status = ProjectOperStatus.TextAdd;
            }

            // Unlike AddTextCommand, the callback is invoked whatever IsBatchUpdate holds.
            _afterExecCmd?.Invoke(result);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel result = new CommandModel();
            Delete(result);

            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel result = new CommandModel();
            Recovery(result);
            // Runs after Recovery so the restored clip has its HTML files; when both files are
            // already present, the cache is reused and nothing is copied.
            CreateHtml(_clipContent);

            return result;
        }

        #region "删除"
        private void Delete(CommandModel in_stCmd)
        {
            using (var oTextLogic = new TextLogic())
            {

                CommandModel cmdModel = oTextLogic.DeleteClip(_clipContent);
                in_stCmd.Combine(cmdModel);
            }
        }
        #endregion

        #region "撤销"
        private void Recovery(CommandModel in_stCmd)
        {
            using (var oTextLogic = new TextLogic())
            {
                CommandModel cmdModel = oTextLogic.AddClip(_clipContent);
                in_stCmd.Combine(cmdModel);
            }
        }

        #endregion

        #region HTML文件处理
        private void CreateHtml(AddClipContent in_stClipContent)
        {
            //剪辑ID
            string desFile = Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}.HTML");
            string desFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}_fullscreen.HTML");

            string file = desFile;
            // If only one of the two files is missing, both are copied again from the material.
            if (!File.Exists(desFile) || !File.Exists(desFullScreenFile))
            {

                file = this.CopyFile(in_stClipContent.RawModel, in_stClipContent.ID);
            }
            _htmlFile = file;
        }

        private string CopyFile(MaterialModel materialModel, string clipID)
        {
            // Always copies from the material, because this command has no source clip.
            return this.CopyHtml(materialModel, clipID);
        }

        private string CopyHtml(MaterialModel model, string filterId)
        {
            // The cache folder is created on demand before copying.
            if (!Directory.Exists(PathUtils.TempFilesCachPath))
                Directory.CreateDirectory(PathUtils.TempFilesCachPath);

            return CopyHtmlFile(model.PlayUrl, model.FullScreenUrl, filterId);

        }

        private string CopyHtml(AddClipContent clipContent, string id)
        {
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

            return desFile;
        }

        private void CopyFile(string srcFile, string desFile)
        {
            // A missing source file is skipped, yet CopyHtmlFile still returns the destination
            // play path.
            if (File.Exists(srcFile))
            {
                File.Copy(srcFile, desFile, true);
            }
        }
        #endregion
    }
}
