using SelneTro.Communication;
using SelneTro.Communication.ITF;
using System.Collections.Generic;

namespace SelneTro.Bll.UndoRedo
{
    /// <summary>
    /// Undo/redo control: runs a command, sends the CommandModel it returns to the engine port,
    /// hands the answer to AfterCPPCmd, then calls AfterExecuteCmd.
    /// </summary>
    public class URControl : IURControl
    {
        #region Fields
        private readonly IPCContainer _pcContainer;
        private readonly EPort _port;
        private readonly int _timeout;
        private readonly Stack<IExecuteCommand> _undoStack = new Stack<IExecuteCommand>();
        private readonly Stack<IExecuteCommand> _redoStack = new Stack<IExecuteCommand>();
        private readonly object _lock = new object();
        #endregion

        #region Constructors
        /// <summary>
        /// </summary>
        /// <param name="pcContainer">engine connections</param>
        /// <param name="port">engine port the commands go to</param>
        /// <param name="timeout">answer timeout in ms, -1 waits without limit</param>
        public URControl(IPCContainer pcContainer, EPort port, int timeout)
        {
            _pcContainer = pcContainer;
            _port = port;
            _timeout = timeout;
        }
        #endregion

        #region Properties
        public bool CanUndo
        {
            get { lock (_lock) { return _undoStack.Count > 0; } }
        }

        public bool CanRedo
        {
            get { lock (_lock) { return _redoStack.Count > 0; } }
        }
        #endregion

        #region Methods
        public void Execute(IExecuteCommand command)
        {
            if (command == null)
            {
                return;
            }
            lock (_lock)
            {
                Run(command, command.Execute());
                _undoStack.Push(command);
                _redoStack.Clear();
            }
        }

        public void Undo()
        {
            lock (_lock)
            {
                if (_undoStack.Count == 0)
                {
                    return;
                }
                var command = _undoStack.Pop();
                Run(command, command.UnExecute());
                _redoStack.Push(command);
            }
        }

        public void Redo()
        {
            lock (_lock)
            {
                if (_redoStack.Count == 0)
                {
                    return;
                }
                var command = _redoStack.Pop();
                Run(command, command.Execute());
                _undoStack.Push(command);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _undoStack.Clear();
                _redoStack.Clear();
            }
        }

        /// <summary>
        /// Sends the engine command of a step (an empty one is not sent) and runs the command's after-steps.
        /// </summary>
        private void Run(IExecuteCommand command, CommandModel cmdModel)
        {
            string answer = null;
            if (cmdModel != null && cmdModel.Actions.Count > 0 && _pcContainer != null)
            {
                answer = _pcContainer.Send(_port, cmdModel, _timeout);
            }
            command.AfterCPPCmd(answer);
            command.AfterExecuteCmd();
        }
        #endregion
    }
}
