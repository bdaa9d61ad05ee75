using System;
using System.Collections.Generic;

namespace SelneTro.Communication.ITF
{
    /// <summary>
    /// The link to the native engine processes: starts and stops them and sends commands.
    /// </summary>
    public interface IPCContainer
    {
        /// <summary>
        /// Hardware decoders, filled by <see cref="LoadHardwareInfo"/>; null before.
        /// </summary>
        DecodeAccelInfo DecodeAccelInfo { get; }

        /// <summary>
        /// Starts a server for the port unless one already runs for it; returns once it answers.
        /// </summary>
        void Start(EPort ePort);

        /// <summary>
        /// Whether the server that serves the port is running.
        /// </summary>
        bool ExistServer(EPort ePort);

        /// <summary>
        /// Kills the server started for the port.
        /// </summary>
        void KillProcess(EPort ePort);

        /// <summary>
        /// Asks every started server to exit.
        /// </summary>
        void StopAll();

        /// <summary>
        /// Kills the servers still running.
        /// </summary>
        void CloseCppProcess();

        /// <summary>
        /// Asks the main server for its hardware decoders.
        /// </summary>
        DecodeAccelInfo LoadHardwareInfo();

        /// <summary>
        /// A command of one action.
        /// </summary>
        CommandModel BuildCommand(string action, object content = null, bool priority = false);

        /// <summary>
        /// A command of several actions.
        /// </summary>
        CommandModel BuildMultActionCommand(List<IAction> actions, bool priority);

        /// <summary>
        /// Sends a command and waits for the answer; empty when the server does not answer.
        /// </summary>
        string Send(EPort ePort, CommandModel command, int timeout = 30000);

        /// <summary>
        /// Sends a command on a worker thread and hands the answer to the callback.
        /// </summary>
        void SendAsync(EPort ePort, CommandModel command, Action<string> callback = null);
    }
}
