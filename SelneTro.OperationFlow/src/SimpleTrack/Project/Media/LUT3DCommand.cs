/*
 * Switches the LUT colour effect on one clip from one property model's LUT to another and back.
 * The label and value of each model's LUT item are copied at construction; Execute applies the new
 * pair, UnExecute restores the old one, and both obtain the actual command from MediaLogic.
 */
using SelneTro.Communication;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Infrastructure.Helpers;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class LUT3DCommand : BaseCommand
    {
        private MedisBasicEditPropertiesModel _srcPropertiesModel = null;
        private MedisBasicEditPropertiesModel _changePropertiesModel = null;
        private AddClipContent _stClipContent = null;

        /// <summary>
        /// Copied once in the constructor, so reassigning LUTItem later does not change what this
        /// command applies.
        /// </summary>
        private string _srcLutLabel;
        private string _srcLutSource;
        private string _changeLutLabel;
        private string _changeLutSource;

        public LUT3DCommand(AddClipContent stClipContent,
            MedisBasicEditPropertiesModel srcPropertiesModel,
            MedisBasicEditPropertiesModel changePropertiesModel)
        {
            _stClipContent = stClipContent;
            _srcPropertiesModel = srcPropertiesModel;
            _changePropertiesModel = changePropertiesModel;

            _srcLutLabel = srcPropertiesModel.LUTItem.Label;
            _srcLutSource = srcPropertiesModel.LUTItem.Value;
            _changeLutLabel = changePropertiesModel.LUTItem.Label;
            _changeLutSource = changePropertiesModel.LUTItem.Value;
        }

        public override void AfterExecuteCmd()
        {

        }

        public override void AfterCPPCmd(string msg)
        {
            // do nothing
        }

        public override CommandModel Execute()
        {
            CommandModel cmdModel = new CommandModel();

            // Only the labels are compared: equal labels produce an empty CommandModel even when
            // the values differ.
            if (_srcLutLabel != _changeLutLabel)
            {
                CommandModel colorCmd = ChangeLutEffect(_changeLutLabel, _changeLutSource);
                cmdModel.Combine(colorCmd);
            }

            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmdModel = new CommandModel();

            // Restores the original label and value under the same label check.
            if (_srcLutLabel != _changeLutLabel)
            {
                CommandModel cmd = ChangeLutEffect(_srcLutLabel, _srcLutSource);
                cmdModel.Combine(cmd);
            }

            return cmdModel;
        }

        private CommandModel ChangeLutEffect(string in_strLutLabel, string in_strLutSource)
        {
            CommandModel cmdModel = new CommandModel();

            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The model created above is replaced by MediaLogic's result.
                cmdModel = mediaLogic.ChangeLutEffect(this._stClipContent, in_strLutLabel, in_strLutSource);
            }

            return cmdModel;
        }
    }
}
