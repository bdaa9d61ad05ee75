/*
 * Applies or undoes an edit to a text clip's HTML content. Execute and UnExecute both route into
 * EditText with the target and source property models swapped, so one path reaches either state.
 * EditText first puts HTML into the temp cache under the clip's ID. For a normal edit it writes
 * the target model's content there; for a reset it copies the clip's current play and full-screen
 * files there. It then rebuilds the clip through TextLogic. AfterExecuteCmd only refreshes the
 * project.
 */
using System;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    class BasicEditTextCommand : BaseCommand
    {
        /// <summary>
        /// Clip being edited. Both directions read it for its ID, raw model and file URLs.
        /// </summary>
        private AddClipContent _clipContent;
        private TextEditPropertiesModel _srcEditProperties;
        private TextEditPropertiesModel _desEditProperties;
        /// <summary>
        /// Only Execute honours this flag. UnExecute always writes the source model's HTML, so
        /// undoing a reset restores the text the source model held.
        /// </summary>
        private bool _isReset;

        public BasicEditTextCommand(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties,
            TextEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isReset = false ) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _isReset = isReset;
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var result = new CommandModel();

            EditText(_desEditProperties, _srcEditProperties, result, _isReset);
            return result;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var result = new CommandModel();

            EditText(_srcEditProperties, _desEditProperties, result);
            return result;
        }

        /// <summary>
        /// destTextEditModel is the state to reach and srcTextEditModel the state being left. Every
        /// command TextLogic returns is merged into stCmd.
        /// </summary>
        private void EditText(TextEditPropertiesModel destTextEditModel, TextEditPropertiesModel srcTextEditModel, CommandModel stCmd, bool isReset = false)
        {
            if (isReset)
            {
                SaveResetText();
            }
            else
            {
                SaveTextContent(_clipContent.ID, destTextEditModel);

            }
            using (var tLog = new TextLogic())
            {
                // Non-video text is deleted and re-added around the bubble background edit, and
                // both resulting commands are merged. Video text is altered in place with a single
                // command.
                if (!_clipContent.RawModel.IsVideoText())
                {
                    var delCmd = tLog.DeleteClip(_clipContent);
                    stCmd.Combine(delCmd, true);

                    // On a reset the bubble material passed is null; otherwise it is the target
                    // model's material. Both resize models are handed over so the logic sees the
                    // old and new sizes.
                    tLog.EditBubbleTextBackground(_clipContent, isReset ? null : destTextEditModel.BubbleMaterial, srcTextEditModel.ResizeModel, destTextEditModel.ResizeModel);

                    var addCmd = tLog.AddClip(_clipContent);
                    stCmd.Combine(addCmd, true);
                }
                else
                {
                    var editCmd = tLog.AlterClip(_clipContent);
                    stCmd.Combine(editCmd, true);
                }
            }
        }

        private void SaveResetText()
        {
            // Uses the same names as SaveTextContent, e.g. ID "t1" gives t1.HTML and
            // t1_fullscreen.HTML in the temp cache. Existing files are overwritten. A failed copy
            // is not caught here, so it leaves Execute.
            var htmlPath  = Path.Combine(PathUtils.TempFilesCachPath, _clipContent.ID + ".HTML");
            var fsHtmlPath  = Path.Combine(PathUtils.TempFilesCachPath, _clipContent.ID + "_fullscreen.HTML");

            File.Copy(_clipContent.RawModel.PlayUrl, htmlPath, true);
            File.Copy(_clipContent.RawModel.FullScreenUrl, fsHtmlPath, true);

        }

        private void SaveTextContent(string clipID, TextEditPropertiesModel model)
        {
            string tempHtmlPath = Path.Combine(PathUtils.TempFilesCachPath, clipID + ".HTML");
            string tempFsHtmlPath = Path.Combine(PathUtils.TempFilesCachPath, clipID + "_fullscreen.HTML");
            // A write failure is only logged, so EditText still goes on to rebuild the clip with
            // whatever the cache files hold.
            try
            {
                File.WriteAllText(tempHtmlPath, model.HtmlContent, System.Text.Encoding.UTF8);
                File.WriteAllText(tempFsHtmlPath, model.FullScreenHtmlContent, System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                Logger.Log(LogType.Error, $"execute({clipID}) edit text property save file fail.", e);
            }
        }
    }
}
