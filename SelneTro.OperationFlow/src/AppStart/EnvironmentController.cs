/*
 * Prepares the process before the UI starts. It sets the working directory and the startup JIT
 * profile, fixes the culture to English for all threads, and enforces a single running instance
 * through a named mutex. When a second instance is found, it brings the existing window forward
 * and exits. It also marks the first run so the advert is shown.
 */
using System;
using System.Runtime;
using System.Threading;
using UtilsClass = SelneTro.Common.Utls;
using System.Globalization;
using System.Diagnostics;
using SelneTro.Common.Utls;
using System.IO;
using SelneTro.Permission;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Bll.Services;
using SelneTro.LogFactory.ITF;

namespace SelneTro.OperationFlow.AppStart
{
    internal class EnvironmentController
    {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced for the life of the process.
        /// </summary>
        private static Mutex _Mutex;
        /// <summary>
        /// 设置当前环境路径
        /// </summary>
        internal void SetCurrentEnvironment()
        {
            // BaseDirectory ends with a separator, so GetDirectoryName strips it: a base of
            // C:\app\ gives C:\app.
            Environment.CurrentDirectory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            // 设置缓存文件夹路径 
            ProfileOptimization.SetProfileRoot(PathUtils.CachePath);
            // 启用代码缓存器
            ProfileOptimization.StartProfile("Startup.Profile");
        }

        /// <summary>
        /// 设置当前的语言环境
        /// </summary>
        internal void SetCurrentCultureInfo()
        {
            CultureInfo culture = new CultureInfo("en");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // The default-thread settings cover threads that have not set their own culture, so
            // formatting matches the main thread.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        /// <summary>
        /// 检测软件运行状态
        /// </summary>
        internal void CheckSoftwareRunStatus()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            // A true result means another process already owns the mutex named after this process.
            if (CheckRunning(processName))
            {
                ActiveProcess(processName);
                // Exits with code 0 after handing focus to the running instance.
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// 检测软件运行次数，第一次运行时显示广告
        /// </summary>
        internal void CheckSoftwareRunNumber()
        {
            if (HelpMediaService.IsFirstRun())
            {
                // Only a first run switches ShowAD on; later runs leave it as it is.
                Bll.Services.UserPreferencesService.ShowAD = true;
            }
        }
        /// <summary>
        /// 检测软件运行状态
        /// </summary>
        /// <param name="appName">进程名称</param>
        /// <returns></returns>
        private bool CheckRunning(string appName)
        {
            bool createdNew;
            // Requests initial ownership; createdNew is false when a mutex with this name already
            // exists.
            _Mutex = new Mutex(true, appName, out createdNew);
            return !createdNew;
        }

        /// <summary>
        /// 将已有运行的软件置于前端
        /// </summary>
        /// <param name="processName"></param>
        private void ActiveProcess(string processName)
        {
            Process[] process = Process.GetProcessesByName(processName);
            if ((process != null) && (process.Length != 0))
            {
                try
                {
                    // Switches to the first matching process's main window; any exception is
                    // ignored so startup still exits normally.
                    UtilsClass.UnsafeMethodNative.SwitchToThisWindow(process[0].MainWindowHandle, true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
