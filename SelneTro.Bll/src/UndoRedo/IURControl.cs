namespace SelneTro.Bll.UndoRedo
{
    /// <summary>
    /// Runs edit commands and keeps their undo and redo stacks.
    /// </summary>
    public interface IURControl
    {
        #region Properties
        /// <summary>
        /// True when there is a command to undo.
        /// </summary>
        bool CanUndo { get; }

        /// <summary>
        /// True when there is a command to redo.
        /// </summary>
        bool CanRedo { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Executes a new command, pushes it on the undo stack and empties the redo stack.
        /// </summary>
        void Execute(IExecuteCommand command);

        /// <summary>
        /// Reverts the last executed command.
        /// </summary>
        void Undo();

        /// <summary>
        /// Executes again the last undone command.
        /// </summary>
        void Redo();

        /// <summary>
        /// Empties both stacks, so that a new or opened project replays no command of the one before.
        /// </summary>
        void Clear();
        #endregion
    }
}
