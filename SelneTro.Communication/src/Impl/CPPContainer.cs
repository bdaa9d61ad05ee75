/*
 * Starts one engine server process per port and talks to the servers over loopback TCP, keeping
 * the processes in a dictionary guarded by a lock. Start launches the executable with the port
 * number, cache path and report path, then polls the port until it accepts a connection. Send
 * picks its target through Route: the port's own process when it is alive, otherwise the group
 * server from EPortExtension.Server. It opens a fresh connection per command, writes one JSON line
 * and reads one line back. StopAll asks the live servers to exit by command, while KillProcess and
 * CloseCppProcess remove entries under the lock and kill outside it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelneTro.Communication.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SelneTro.Communication.Impl
{
    /// <summary>
    /// Runs the engine servers (WelteTraServer.exe in the application folder, one process per
    /// started port, listening on 127.0.0.1 at the port number) and exchanges one JSON line per
    /// command with them: {"port","command"} out, {"result"} back.
    /// </summary>
    public class CPPContainer : IPCContainer
    {
        #region 字段
        /// <summary>
        /// File name of the engine server.
        /// </summary>
        public const string ServerName = "WelteTraServer";
        /// <summary>
        /// StopAll sends this action with priority and a 3-second timeout to ask each live server
        /// to exit.
        /// </summary>
        private const string ExitAction = "Exit";
        /// <summary>
        /// LoadHardwareInfo parses the answer to this action as a DecodeAccelInfo JSON object.
        /// </summary>
        private const string HardwareAction = "GetDecodeAccelInfo";
        /// <summary>
        /// Upper bound in milliseconds on Start's wait for the new server to accept a connection.
        /// </summary>
        private const int StartTimeout = 60 * 1000;

        private readonly ILog _logger;
        private readonly string _cachePath;
        private readonly bool _isDebug;
        private readonly string _appPath;
        private readonly string _rptPath;
        /// <summary>
        /// One process per started port, read and written only inside lock (_processes); an entry
        /// may still point to an exited process, which IsAlive filters out.
        /// </summary>
        private readonly Dictionary<EPort, Process> _processes = new Dictionary<EPort, Process>();
        #endregion

        #region 构造
        /// <param name="isDebug">appSettings "IsDeBug": "true" or "1" shows the server console</param>
        public CPPContainer(ILog logger, string cachePath, string isDebug, string appPath, string rptPath)
        {
            _logger = logger;
            _cachePath = cachePath;
            // Any other value, including null, keeps the console hidden; for example "TRUE" shows
            // it and "yes" does not.
            _isDebug = isDebug == "1" || string.Equals(isDebug, "true", StringComparison.OrdinalIgnoreCase);
            _appPath = appPath;
            _rptPath = rptPath;
        }
        #endregion

        #region 进程
        /// <summary>
        /// Set only by LoadHardwareInfo; it is null until that method first runs.
        /// </summary>
        public DecodeAccelInfo DecodeAccelInfo { get; private set; }

        public void Start(EPort ePort)
        {
            Process process;
            lock (_processes)
            {
                // A port whose entry exists but whose process has exited is started again, and its
                // entry is replaced.
                if (IsAlive(ePort))
                {
                    return;
                }
                // Arguments are the numeric port followed by the quoted cache and report paths,
                // for example 36031 for Preview.
                var info = new ProcessStartInfo(Path.Combine(_appPath ?? "", ServerName + ".exe"),
                    $"{(int)ePort} \"{_cachePath}\" \"{_rptPath}\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = !_isDebug,
                    WorkingDirectory = _appPath ?? ""
                };
                process = Process.Start(info);
                // Stored inside the lock, so a concurrent Start for the same port sees the entry
                // and returns early.
                _processes[ePort] = process;
            }
            _logger.Log(LogType.Info, $"start {ServerName} {ePort} process id {process.Id}.");
            // Polling runs outside the lock, so other ports can be started or used meanwhile. It
            // stops on success, when the process exits, or after StartTimeout; each round takes up
            // to 500 ms plus a 100 ms pause.
            var watch = Stopwatch.StartNew();
            while (!process.HasExited && watch.ElapsedMilliseconds < StartTimeout)
            {
                if (CanConnect((int)ePort))
                {
                    return;
                }
                Thread.Sleep(100);
            }
            // Reached on exit or timeout; Start returns normally here without throwing.
            _logger.Log(LogType.Error, $"{ServerName} {ePort} did not start.");
        }

        public bool ExistServer(EPort ePort)
        {
            lock (_processes)
            {
                // Also true when only the group server runs: Preview (36031) counts as existing
                // when V (36002) is alive, matching where Send routes it.
                return IsAlive(ePort) || IsAlive(ePort.Server());
            }
        }

        public void KillProcess(EPort ePort)
        {
            Process process;
            lock (_processes)
            {
                if (!_processes.TryGetValue(ePort, out process))
                {
                    return;
                }
                // Removed first so that the kill and dispose happen outside the lock.
                _processes.Remove(ePort);
            }
            Kill(process);
        }

        public void StopAll()
        {
            List<EPort> ports;
            lock (_processes)
            {
                // Only live entries are asked, and the entries stay in the dictionary, so
                // CloseCppProcess can still kill any server that does not exit.
                ports = _processes.Keys.Where(IsAlive).ToList();
            }
            foreach (var ePort in ports)
            {
                // Requests go out one after another, each waiting up to 3 seconds.
                Send(ePort, BuildCommand(ExitAction, null, true), 3000);
            }
        }

        public void CloseCppProcess()
        {
            List<Process> processes;
            lock (_processes)
            {
                processes = _processes.Values.ToList();
                // Snapshot and clear under the lock; Kill disposes each process, so no entry is
                // left pointing to a disposed object.
                _processes.Clear();
            }
            processes.ForEach(Kill);
        }

        public DecodeAccelInfo LoadHardwareInfo()
        {
            // Uses the default 30-second timeout; a failed send yields an empty answer.
            var answer = Send(EPort.M, BuildCommand(HardwareAction));
            try
            {
                DecodeAccelInfo = JsonConvert.DeserializeObject<DecodeAccelInfo>(answer);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, "read hardware info failed.", ex);
            }
            return DecodeAccelInfo;
        }
        #endregion

        #region 命令
        public CommandModel BuildCommand(string action, object content = null, bool priority = false)
        {
            var command = new CommandModel { Priority = priority };
            command.Add(action, content);
            return command;
        }

        public CommandModel BuildMultActionCommand(List<IAction> actions, bool priority)
        {
            var command = new CommandModel { Priority = priority };
            // A null list gives a command with no actions.
            command.Actions.AddRange(actions ?? new List<IAction>());
            return command;
        }

        public string Send(EPort ePort, CommandModel command, int timeout = 30000)
        {
            // Resolved once up front, while the JSON still carries the port's own name, so a group
            // server learns which port the command is for.
            var port = Route(ePort);
            try
            {
                using (var client = new TcpClient())
                {
                    // The connect waits up to timeout, and the same value then bounds each socket
                    // read and write.
                    if (!client.ConnectAsync(IPAddress.Loopback, (int)port).Wait(timeout))
                    {
                        throw new TimeoutException();
                    }
                    client.ReceiveTimeout = timeout;
                    client.SendTimeout = timeout;
                    using (var stream = client.GetStream())
                    using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true })
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        // Sends one line, for example
                        // {"port":"Preview","command":{"actions":[...],"priority":false}};
                        // Formatting.None keeps line breaks out of it.
                        writer.WriteLine(JsonConvert.SerializeObject(new JObject
                        {
                            ["port"] = ePort.ToString(),
                            ["command"] = JToken.FromObject(command)
                        }, Formatting.None));
                        // Only the first answer line is read; a closed connection or a missing
                        // result field gives an empty string.
                        var line = reader.ReadLine();
                        return line == null ? string.Empty : JObject.Parse(line).Value<string>("result") ?? string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // Timeouts, refused connections and unparsable answers all end here and return
                // empty, which AnswerExtension reads as 0 or false.
                _logger.Log(LogType.Error, $"send to {ePort} ({port}) failed.", ex);
                return string.Empty;
            }
        }

        public void SendAsync(EPort ePort, CommandModel command, Action<string> callback = null)
        {
            // The callback runs on a thread-pool thread; without a callback, the command is still
            // sent and the answer is dropped.
            Task.Run(() => callback?.Invoke(Send(ePort, command)));
        }
        #endregion

        #region 私有
        /// <summary>
        /// The port's own server when one runs, otherwise the server of its group.
        /// </summary>
        private EPort Route(EPort ePort)
        {
            lock (_processes)
            {
                // Timeline equals Preview (36031); when no process was started under that port,
                // the message goes to V at 36002.
                return IsAlive(ePort) ? ePort : ePort.Server();
            }
        }

        private bool IsAlive(EPort ePort)
        {
            return _processes.TryGetValue(ePort, out var process) && !process.HasExited;
        }

        private static bool CanConnect(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    // True only if the connect finishes within 500 ms; exceptions such as refused
                    // connections count as not ready.
                    return client.ConnectAsync(IPAddress.Loopback, port).Wait(500) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Kill(Process process)
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    _logger.Log(LogType.Normal, $"close {ServerName} process id {process.Id} end.");
                }
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"close {ServerName} process exception.", ex);
            }
            finally
            {
                // Disposed even when the kill throws, so the process object must not be used after
                // this call.
                process.Dispose();
            }
        }
        #endregion
    }
}
