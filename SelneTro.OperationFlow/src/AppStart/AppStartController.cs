/*
 * Drives application startup and keeps what it starts reachable for later control.
 * AppStartController prepares the run environment and launches cache and dump work on the thread
 * pool. InitSoftwareParamter then starts three IPC services, a hardware query, an online check, an
 * online resource load and a service registration callback in parallel, and blocks until each
 * finishes or times out. CommunicationController wraps the IPCContainer and holds the service and
 * hardware tasks so they can be waited on later. StartResourceTask must run before
 * InitSoftwareParamter, and StartService, StopService and StopAllCppProcess need the communication
 * controller that InitSoftwareParamter creates.
 */
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.App;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Permission;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.AppStart
{
    public class AppStartController : IDisposable
    {

        /// <summary>
        /// Supplies every service this class resolves and owns ServiceCollection; only Exit
        /// disposes it, Dispose does not.
        /// </summary>
        private DataServiceController _DataController;
        private FileResourceController _FileController;
        /// <summary>
        /// Null until InitSoftwareParamter creates it.
        /// </summary>
        private CommunicationController _communacation;
        /// <summary>
        /// Filled by StartResourceTask; InitSoftwareParamter joins it with _DumpResourceTask.
        /// </summary>
        private Task _CacheResourceTask;
        private Task _DumpResourceTask;
        /// <summary>
        /// Written on a pool thread by StartCheckOnline; read it through GetCheckOnlineResult only
        /// after InitSoftwareParamter has waited on that task.
        /// </summary>
        private string _CheckOnlineResult;

        public AppStartController()
        {
            _DataController = new DataServiceController();
            _FileController = new FileResourceController();
        }

        public void StartService(EPort ePort)
        {
            _communacation.StartService(ePort);
        }

        public void StopService(EPort ePort)
        {
            _communacation.StopService(ePort);
        }

        public void InitRunEnvironment()
        {
            ILog logger = _DataController.GetService<ILog>();
            var enc = new EnvironmentController();
            enc.CheckSoftwareRunStatus();
            RecordVersion(logger);
            enc.SetCurrentEnvironment();
            enc.SetCurrentCultureInfo();
            enc.CheckSoftwareRunNumber();
            logger.Log(LogFactory.LogType.Debug, "system environment init complete.");

        }

        public void StartResourceTask()
        {
            var logger = _DataController.GetService<ILog>();
            var userOperate = _DataController.GetService<IUserOperateData>();
            // Both resource jobs run on the thread pool and are not awaited here;
            // InitSoftwareParamter joins them later.
            _CacheResourceTask = Task.Run(() => _FileController.InitCacheResource(logger));
            _DumpResourceTask = Task.Run(() =>
            {
                // Temp XML files are removed before the dump upload, in sequence within the same
                // task.
                _FileController.DeleteTempXmlFile();
                _FileController.UploadDumpFile(logger, userOperate);
            });

            var messageService = _DataController.GetService<IAdMessageService>();
            // The message service is optional; when it is not registered nothing is loaded.
            messageService?.LoadMessage();

            // Needs a running WPF Application, since the analytics service is resolved from
            // Application.Current.
            System.Windows.Application.Current.GetService<IGAService>().RecordBehavior(new AppLaunchGaModel());
            logger.Log(LogFactory.LogType.Debug, "start resource init task.");
            _FileController.DeleteTempHtmlFile();
        }

        public bool InitSoftwareParamter(Action<IServiceCollection> serviceRegisterAction)
        {
            // The return value only reports whether the three IPC services finished within 120
            // seconds. The hardware wait, the resource tasks, the registration and the online load
            // are all waited on but do not change the result.
            var logger = _DataController.GetService<ILog>();
            var runRecordService = _DataController.GetService<IRunRecordService>();
            runRecordService.RecordRunStart();
            var communacationContainer = _DataController.GetService<IPCContainer>();
            _communacation = new CommunicationController(communacationContainer);

            var onlineController = new OnlineResouceController();
            // Any WelteTraServer processes still running are killed before the services start
            // again.
            _communacation.KillService(logger);
            _communacation.StartService();
            _communacation.StartHardware();
            var elementService = _DataController.GetService<IElementsService>();
            // May return null, which the final wait allows for.
            var loadOnlineTask = onlineController.LoadOnlineResource(elementService);
            logger.Log(LogFactory.LogType.Debug, "start sync online resource.");
            var initlizeTask = StartCheckOnline();

            logger.Log(LogFactory.LogType.Debug, "start register online task.");
            // The online check must finish before the registration callback starts, so
            // _CheckOnlineResult is set by then.
            initlizeTask.Wait();

            // Registration runs on a pool thread against the shared ServiceCollection while
            // services and hardware load; a null callback makes it a no-op.
            var registerInitlizeTask = Task.Run(() => serviceRegisterAction?.Invoke(_DataController.ServiceCollection));

            var isCommuncationComplete = _communacation.WaitServiceComplete();

            logger.Log(LogFactory.LogType.Debug, "service run complete.");

            // Task.WaitAll throws ArgumentException if StartResourceTask was not called first,
            // because a null task is passed.
            System.Threading.Tasks.Task.WaitAll(_CacheResourceTask, _DumpResourceTask);
            logger.Log(LogFactory.LogType.Debug, "cache resource init complete.");

            logger.Log(LogFactory.LogType.Debug, "register resource init complete.");
            logger.Log(LogFactory.LogType.Debug, "register checkonline task complete.");

            // Waits at most 10 seconds for hardware information; a timeout is not reported.
            _communacation.WaitHardwareComplete();
            // An exception from the registration callback surfaces here wrapped in an
            // AggregateException.
            System.Threading.Tasks.Task.WaitAll(registerInitlizeTask);
            logger.Log(LogFactory.LogType.Debug, "get hardware information complete.");

            if (loadOnlineTask != null)
            {
                loadOnlineTask.Wait();
            }
            runRecordService.RecordRunEnd();
            return isCommuncationComplete;
        }

        public string GetCheckOnlineResult()
        {
            return _CheckOnlineResult;
        }

        public void StopAllCppProcess()
        {
            _communacation.StopAllCppProcess();
        }

        private Task StartCheckOnline()
        {

            return Task.Run(() =>
            {
                var s = string.Empty;
                // With no IRegister service the result stays an empty string; otherwise
                // CheckingOnline fills it through the ref argument.
                _DataController.GetService<IRegister>()?.CheckingOnline(ref s);
                _CheckOnlineResult = s;
            });
        }

        private void RecordVersion(ILog logger)
        {
            // Reads version fields from the WPF resource assembly's file on disk.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(System.Windows.Application.ResourceAssembly.Location);
            logger.Log(LogFactory.LogType.Debug, $"file version:{info.FileVersion} product version:{info.ProductVersion}");
        }

        /// <summary>
        /// Releases only the communication tasks; Exit disposes the data controller, so full
        /// teardown needs both calls.
        /// </summary>
        public void Dispose()
        {
            _communacation?.Dispose();
        }

        public void Exit()
        {
            _DataController.Dispose();
        }
    }

    /// <summary>
    /// Starts the M, V and W services and the hardware load as separate tasks, so callers can wait
    /// on them later with bounded timeouts.
    /// </summary>
    class CommunicationController : IDisposable
    {
        private Task _MainServiceTask;
        private Task _PreviewServiceTask;
        private Task _CutServiceTask;
        private Task _HardwareTask;

        private IPCContainer _ipcContainer;

        public CommunicationController(IPCContainer container)
        {
            _ipcContainer = container;
        }

        internal void StartService()
        {
            // Replaces any previously stored tasks; WaitServiceComplete only sees the latest
            // three.
            _MainServiceTask = Task.Factory.StartNew(() => { StartService(EPort.M); });
            _PreviewServiceTask = Task.Factory.StartNew(() => { StartService(EPort.V); });
            _CutServiceTask = Task.Factory.StartNew(() => { StartService(EPort.W); });
        }

        internal void StartService(EPort ePort)
        {
            _ipcContainer.Start(ePort);
        }

        internal void StopService(EPort ePort)
        {
            _ipcContainer.KillProcess(ePort);
        }

        internal bool WaitServiceComplete()
        {
            // If StartService() was never called, this reports false instead of blocking.
            if (_MainServiceTask == null || _PreviewServiceTask == null || _CutServiceTask == null)
            {
                return false;
            }
            // 120 * 1000 ms is 120 seconds. WaitAll returns false on timeout and throws
            // AggregateException if any start task faulted.
            int timeOut = 120 * 1000;
            return Task.WaitAll(new[] { _MainServiceTask, _PreviewServiceTask, _CutServiceTask }, timeOut);
        }

        internal void StartHardware()
        {
            // The null-conditional makes the task a no-op when the container is null.
            _HardwareTask = Task.Factory.StartNew(() => { _ipcContainer?.LoadHardwareInfo(); });
        }

        internal void WaitHardwareComplete()
        {
            // Does nothing when StartHardware was not called; the timeout result is ignored.
            _HardwareTask?.Wait(10 * 1000);
        }

        internal void StopAllCppProcess()
        {
            _ipcContainer?.StopAll();
            _ipcContainer.CloseCppProcess();
        }

        internal void KillService(ILog logger)
        {
            try
            {
                Process[] AllProcess = Process.GetProcessesByName("WelteTraServer");
                foreach (Process p in AllProcess)
                {
                    if (!p.HasExited)
                    {
                        // The inner try keeps one failed kill from stopping the loop over the
                        // remaining processes, and each Process is disposed either way.
                        try
                        {
                            Common.Utls.ProccessUtil.KillProccess(p.Handle.ToInt32());
                            logger.Log(LogFactory.LogType.Normal,
                                $"close WelteTraServer process id {p.Id} end.");
                        }
                        catch (Exception exception)
                        {
                            logger.Log(LogFactory.LogType.Error, $"close WelteTraServer process id {p.Id} exception.", exception);
                        }
                        finally
                        {
                            p.Dispose();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures outside the per-process kill, such as in GetProcessesByName or
                // HasExited, land here and end the loop.
                logger.Log(LogFactory.LogType.Error, "Process getprocess fail.", exception);
            }
        }

        public void Dispose()
        {
            // Task.Dispose requires finished tasks, so call this after the waits in
            // InitSoftwareParamter.
            _MainServiceTask?.Dispose();
            _PreviewServiceTask?.Dispose();
            _CutServiceTask?.Dispose();
            _HardwareTask?.Dispose();
        }
    }
}
