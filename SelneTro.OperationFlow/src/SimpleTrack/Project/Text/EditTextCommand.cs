/*
 * Replaces a text clip's HTML content as an undoable edit. Execute writes the new properties' play
 * and full-screen HTML into the clip's cache files, and UnExecute writes the old ones. In both
 * cases the clip is then deleted and re-added through TextLogic, and those commands are merged
 * into the result. AfterExecuteCmd refreshes the project and reports the edit, and it hands over
 * the new properties only on its first call. On later calls it also blocks the property panel
 * refresh and re-selects the clip.
 */
using SelneTro.Common;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using System;
using System.IO;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    class EditTextCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private TextEditPropertiesModel _srcEditProperties;
        private TextEditPropertiesModel _desEditProperties;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private SelectionEneity _selectionEneity;
        /// <summary>
        /// True until the first AfterExecuteCmd finishes, whether Execute or UnExecute came before
        /// it.
        /// </summary>
        private bool _firstExecute = true;

        private int _seekTime;

        public EditTextCommand(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Read after RefreshProject, from the clip's current begin time.
            _seekTime = _clipContent.BeginTime;

            ProjectOperEntity result = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TextEdit,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            };

            // Only the first report carries the new properties as Tag; reports after undo and redo
            // leave Tag unset.
            if (_firstExecute)
            {
                result.Tag = _desEditProperties;
            }

            _afterExecCmd?.Invoke(result);

            //无需刷新属性面板
            if (!_firstExecute)
            {
                // Sent after the TextEdit report, so the receiver gets the edit first and the
                // request not to refresh the panel second.
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.DisablePropertyPanelRefresh,
                    SeekTime = _seekTime
                });
            }

            //设置选中项
            if (!_firstExecute)
            {
                SetSelection();
            }

            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel result = new CommandModel();
            EditText(_desEditProperties, result);

            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel result = new CommandModel();
            EditText(_srcEditProperties, result);

            return result;
        }

        private void EditText(TextEditPropertiesModel textEditModel, CommandModel stCmd)
        {
            // 保存文本HTML 数据
            SaveTextContent(_clipContent.ID, textEditModel);

            //更新界面 
            using (var oTextLogic = new TextLogic())
            {
                // The same clip object is deleted and then re-added, so its ID, and with it the
                // cache file names, stay the same.
                stCmd.Combine(oTextLogic.DeleteClip(_clipContent));
                stCmd.Combine(oTextLogic.AddClip(_clipContent));
            }
        }

        #region HTML文件处理
        private void SaveTextContent(string clipID, TextEditPropertiesModel model)
        {
            string desFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipID}.HTML");
            string desFullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipID}_fullscreen.HTML");

            // Write failures, including a missing cache folder, are logged and swallowed; EditText
            // still goes on to re-add the clip.
            try
            {
                File.WriteAllText(desFile, model.HtmlContent);
                File.WriteAllText(desFullScreenFile, model.FullScreenHtmlContent);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"execute({clipID}) edit text property save file fail.", ex);
            }
        }

        #endregion

        /// <summary>
        /// 设置选中项
        /// </summary>
        private void SetSelection()
        {
            // The one selection object is cleared and reused, so after this call it holds only
            // this clip.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            //返回消息和参数
            var result = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetPropertyTopage,
                //传递选中项
                Selection = _selectionEneity
            };

            _afterExecCmd?.Invoke(result);
        }
    }
}
