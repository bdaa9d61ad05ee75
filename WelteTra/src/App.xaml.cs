/*
 * Sets up the WPF application process and its error handling. The constructor enlarges the thread
 * pool, starts the runtime environment through ApiClient and hooks the three global exception
 * sources before any window exists. OnStartup forces software rendering, switches every thread to
 * en-US culture, logs any arguments and then awaits AppContextManager.AppStart. The exception
 * handlers send every error to AppContextManager.LogException; only a terminating AppDomain error
 * also writes a dump, compresses logs, uploads a crash file and stops the context. OnExit tells
 * the bridge to exit before WPF completes its own shutdown.
 */
using WelteTra.AppStart;
using SelneTro.Bll.Services;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelteTra
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
        {
            ThreadPool.GetMinThreads(out var workerThreads, out var completionPortThreads);
            // Doubles only the minimum worker thread count, for example 8 becomes 16; the I/O
            // completion port minimum is passed back unchanged.
            ThreadPool.SetMinThreads(workerThreads * 2, completionPortThreads);
            // Runs before the exception handlers below are attached, so a failure here is not
            // reported through them.
            ApiClient.InitEnvironment();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        /// <summary>
        /// 修改为英文环境
        /// </summary>
        private void SettingEnglishEnvironment(ILog logger)
        {
            try
            {
                logger?.Log(LogType.INF, "SettingEnglishEnvironment begin.");

                // Both the current thread and the defaults for threads created later are set, so
                // thread-pool and task code also formats with en-US; a failure is logged and
                // startup carries on.
                var cul = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentCulture = cul;
                Thread.CurrentThread.CurrentUICulture = cul;
                CultureInfo.DefaultThreadCurrentCulture = cul;
                CultureInfo.DefaultThreadCurrentUICulture = cul;
            }
            catch (Exception e)
            {
                logger?.Log(LogType.ERROR, $"SettingEnglishEnvironment ERROR --", e);
            }
        }

        private void CheckAdministrator()
        {
            // 判断是否管理员启动
            if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                Process.Start("explorer.exe", Assembly.GetExecutingAssembly().Location);

                Current.Shutdown(); // 关闭当前应用程序
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception as observed keeps the runtime from escalating it.
            e.SetObserved();
            // Flatten unwraps nested AggregateExceptions so that each inner exception is logged on
            // its own; returning true marks each one as handled.
            e.Exception.Flatten().Handle(ex =>
            {
                var logger = this.GetService<ILog>();
                SingletonBase<AppContextManager>.Instance.LogException(ex, logger);
                return true;
            });
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var logger = this.GetService<ILog>();
            SingletonBase<AppContextManager>.Instance.LogException(e.Exception, logger);
            // Marking it handled keeps the UI thread and the application running after the error
            // is logged.
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be a non-Exception object; such errors are not logged at all.
            if (e.ExceptionObject is Exception ex)
            {
                var logger = this.GetService<ILog>();
                var userOperateDataService = this.GetService<IUserOperateData>();
                SingletonBase<AppContextManager>.Instance.LogException(ex, logger);
                if (e.IsTerminating)
                {
                    try
                    {
                        // Any failure while writing the dump is swallowed so that log compression
                        // and crash upload still run.
                        DumpUtil.RecordDump();
                    }
                    catch (Exception)
                    {

                    }

                    // Log compression and crash upload run only on the terminating path, after the
                    // exception has been logged.
                    new DMPService(logger, userOperateDataService).Compress(PathUtils.LogPath); //日志压缩
                    userOperateDataService.UploadCrashFile();
                    if (e.IsTerminating)
                    {
                        SingletonBase<AppContextManager>.Instance.Stop();
                    }
                }
            }
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            //强制UI渲染模式为软件模式，请勿删除此行代码
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            var logger = this.GetService<ILog>();
            logger.Log(LogType.INF, $"SolreVio SelneTro App OnStartup");

            SettingEnglishEnvironment(logger);

            // Arguments are joined with an empty separator, so "a" and "b" are logged as "[ab]".
            if (e.Args?.Length > 0)
            {
                logger.Log(LogType.INF, "command params : [" + string.Join("", e.Args) + "]");
            }

            base.OnStartup(e);
            // The application ends when the main window closes, not when the last window closes.
            this.ShutdownMode = ShutdownMode.OnMainWindowClose;

            // async void override: ConfigureAwait(true) resumes on the UI thread, and an exception
            // from AppStart reaches DispatcherUnhandledException.
            await SingletonBase<AppContextManager>.Instance.AppStart().ConfigureAwait(true);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The bridge exit request is sent before base.OnExit raises the Exit event.
            ApiClient.Exit();
            base.OnExit(e);
        }
    }
}
