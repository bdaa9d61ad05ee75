/*
 * Removes a text clip when executed and adds it back on undo, returning the CommandModel built by
 * TextLogic. Execute and UnExecute record which direction ran in CurrentCmdExecuteType, and
 * AfterExecuteCmd reads it, so AfterExecuteCmd has to follow one of them. On undo, the clip's play
 * and fullscreen HTML files are made sure to exist in the temp cache. The resulting play-file path
 * is sent with the clip in the event.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using SelneTro.Common.Utls;
using System.IO;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    /// <summary>
    /// 文字-删除素材
    /// </summary>
    class BasicDeleteTextCommand : BaseCommand
    {
        /// <summary>
        /// The same instance is passed to DeleteClip, AddClip and every event, so changes made to
        /// it elsewhere show up in all of them.
        /// </summary>
        private AddClipContent _clipContent = null;
        private string _htmlFile = string.Empty;
        private int _seekFrame = 0;
        /// <summary>
        /// This is the clip's begin time, captured when the command was built.
        /// </summary>
        public int SeekFrame => _seekFrame;

        public BasicDeleteTextCommand(AddClipContent clipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
          : base(afterExecCmd)
        {
            _clipContent = clipContent;
            // Captured at construction, so later moves of the clip do not change where the preview
            // seeks.
            _seekFrame = _clipContent.BeginTime;
        }

        public override void AfterExecuteCmd()
        {
            // The event mapping is the reverse of the add command: undoing a delete reports
            // TextAdd.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType =
                    this.CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.TextAdd : ProfessionalTrackEventType.TextDelete,
                EventData = new TextAddEntity
                {
                    ClipContent = _clipContent,
                    HtmlFile = _htmlFile
                }
            });
        }

        /// <summary>
        /// This command has no follow-up work for messages from the native side.
        /// </summary>
        public override void AfterCPPCmd(string msg) { }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // The model returned to the caller holds only what DeleteClip produced, merged into a
            // fresh model.
            Delete(stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            this.Recovery(stCmd);
            // After the clip is restored, its HTML files are rebuilt from the material if either
            // one is missing from the cache. _htmlFile stays empty until the first undo.
            CreateHtml(_clipContent);
            return stCmd;
        }


        private void Delete(CommandModel in_stCmd)
        {
            // Each call creates its own TextLogic, and the using block disposes it after its model
            // has been merged.
            using (TextLogic logic = new TextLogic())
            {
                CommandModel cmd = logic.DeleteClip(_clipContent);
                in_stCmd.Combine(cmd);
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
        private void CreateHtml(AddClipContent in_stClipContent)
        {
            //容错处理
            string bubblePlayFile = Path.Combine(PathUtils.TempFilesCachPath, in_stClipContent.ID + ".HTML");
            string bubbleFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, in_stClipContent.ID + "_fullscreen.HTML");
            string filePath = bubblePlayFile;
            // When only one of the two files is missing, both are copied again from the material,
            // which overwrites the file that still existed.
            if (!File.Exists(bubblePlayFile) || !File.Exists(bubbleFullScreenFile))
            {
                filePath = CopyFile(in_stClipContent.RawModel, in_stClipContent.ID);
            }

            // Either branch gives the same path, because CopyHtmlFile is called with the clip ID.
            // For example, ID "a1" gives TempFilesCachPath/a1.HTML whether the file was already
            // cached or was just copied.
            _htmlFile = filePath;
        }

        private string CopyFile(MaterialModel materialModel, string clipID)
        {

            // The argument is a MaterialModel, so this call goes to the CopyHtml overload that
            // copies from the material's URLs.
            return CopyHtml(materialModel, clipID);
        }
        private string CopyHtml(MaterialModel model, string filterId)
        {
            // The cache folder is created first so that File.Copy has a folder to write into.
            if (!Directory.Exists(PathUtils.TempFilesCachPath))
            {
                Directory.CreateDirectory(PathUtils.TempFilesCachPath);
            }

            // PlayUrl and FullScreenUrl are used as local source file paths and checked with
            // File.Exists.
            return CopyHtmlFile(model.PlayUrl, model.FullScreenUrl, filterId);
        }
        private string CopyHtml(AddClipContent clipContent, string id)
        {
            string srcPlayFile = Path.Combine(PathUtils.TempFilesCachPath, clipContent.ID + ".HTML");
            string srcFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, clipContent.ID + "_fullscreen.HTML");


            return CopyHtmlFile(srcPlayFile, srcFullScreenFile, id);
        }
        /// <summary>
        /// return file path
        /// </summary>
        private string CopyHtmlFile(string srcPlayFile, string srcFullScreenFile, string id)
        {
            string desPlayFile = Path.Combine(PathUtils.TempFilesCachPath, id + ".HTML");
            string desFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, id + "_fullscreen.HTML");
            CopyFile(srcPlayFile, desPlayFile);
            CopyFile(srcFullScreenFile, desFullScreenFile);

            // The destination path is returned even if nothing was copied because neither source
            // file existed.
            return desPlayFile;
        }

        private void CopyFile(string srcFile, string desFile)
        {
            // A missing source is skipped without an error, which leaves that destination file
            // absent.
            if (File.Exists(srcFile))
            {
                // With overwrite set to true, an earlier cached copy with the same name is
                // replaced.
                File.Copy(srcFile, desFile, true);
            }
        }
        #endregion
    }
}
