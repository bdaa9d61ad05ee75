using SelneTro.Communication;

namespace SelneTro.Bll.UndoRedo
{
    /// <summary>
    /// An undoable edit: Execute/UnExecute change the project and return the engine command to send.
    /// </summary>
    public interface IExecuteCommand
    {
        #region Methods
        /// <summary>
        /// Applies the edit and returns the engine command for it.
        /// </summary>
        CommandModel Execute();

        /// <summary>
        /// Reverts the edit and returns the engine command for it.
        /// </summary>
        CommandModel UnExecute();

        /// <summary>
        /// Receives the engine's answer to the command sent.
        /// </summary>
        void AfterCPPCmd(string msg);

        /// <summary>
        /// Runs after the engine has answered (notifies the UI).
        /// </summary>
        void AfterExecuteCmd();
        #endregion
    }
}
