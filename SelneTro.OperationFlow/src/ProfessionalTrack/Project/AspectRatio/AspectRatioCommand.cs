/*
 * Sets the project's aspect ratio as an undoable command. The constructor snapshots the current
 * ratio through a new AspectRatioLogic before anything changes. Execute applies the requested
 * ratio and UnExecute restores the snapshot. AfterExecuteCmd refreshes the project and raises a
 * SetAspectRatio event carrying whichever ratio the last call applied.
 * AspectRatioOper.SetAspectRatio returns null instead of a command when the requested ratio
 * already equals the current one.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.AspectRatio;
using SelneTro.Bll.UndoRedo;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.AspectRatio
{
    /// <summary>
    /// 设置视频纵横比
    /// </summary>
    class AspectRatioCommand : BaseCommand
    {
        private AspectRatioModel _NewAspectRatio;
        /// <summary>
        /// Undo target, captured once at construction, so it reflects the ratio in place before
        /// this command first ran.
        /// </summary>
        private AspectRatioModel _OldAspectRatio;
        private AspectRatioLogic _LogicAspectRatio;
        /// <summary>
        /// Holds the name of the last of Execute or UnExecute to run, so AfterExecuteCmd knows
        /// which ratio to report.
        /// </summary>
        string _executeType;

        public AspectRatioCommand(AspectRatioModel aspectRatio,Func<ProfessionalTrackEventEntity,Task> afterExecCmd) :base(afterExecCmd)
        {
            _NewAspectRatio = aspectRatio;
            
            Init();
        }
        
        private void Init()
        {
            _LogicAspectRatio = new AspectRatioLogic();
            // This must run before Execute changes the ratio; taken later, the snapshot would hold
            // the new value and undo would restore nothing.
            _OldAspectRatio = _LogicAspectRatio.CurrentAspectRatio();
        }
        
        public override void AfterCPPCmd(string msg)
        {
            
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            ProfessionalTrackEventEntity stCmd = new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.SetAspectRatio
            };

            // Any value other than "Execute", including null before either method has run, reports
            // the old ratio.
            if (_executeType == nameof(Execute))
            {
                stCmd.EventData = this._NewAspectRatio;
            }
            else
            {
                stCmd.EventData = this._OldAspectRatio;
            }  
             
            AfterExecCmd?.Invoke(stCmd);
        }

        public override CommandModel Execute()
        {
            // Set before applying, so the following AfterExecuteCmd reports the new ratio.
            _executeType = nameof(Execute);
            UpdateProjectAspectRatio(_NewAspectRatio);
            return new CommandModel();
        }

        public override CommandModel UnExecute()
        {
            _executeType = nameof(UnExecute);

            UpdateProjectAspectRatio(_OldAspectRatio);
            return new CommandModel();
        }

        private void UpdateProjectAspectRatio(AspectRatioModel destAspectRatio)
        {
            _LogicAspectRatio.SetAspectRatio(destAspectRatio);
        }
    }

    public class AspectRatioOper
    {
        public static IExecuteCommand SetAspectRatio(AspectRatioModel aspectRatio,Func<ProfessionalTrackEventEntity,Task> afterExecCmd)
        {
            // A ratio that already equals the current one yields no command, so callers must check
            // for null.
            if(IsRatioEquals(aspectRatio))
            {
                return null;
            }
            return new AspectRatioCommand(aspectRatio, afterExecCmd);
        }
        
        static bool IsRatioEquals(AspectRatioModel destRatioModel)
        {
            // The using block disposes this temporary logic object once the comparison is done.
            using (AspectRatioLogic aspectRatioLogic = new AspectRatioLogic())
            {
                return aspectRatioLogic.IsRatioEquals(destRatioModel);
            }
        }

    }
}
