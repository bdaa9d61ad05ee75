/*
 * Keeps one lazily created, shared instance that runs a background loop asking ApiClient to
 * auto-save the project every ten seconds. Start creates the cancellation source and the task only
 * when they are missing. Stop cancels and forgets both, so a later Start begins a new loop. Clear
 * stops the loop, then deletes the auto-saved project named "Project" if the IPC server on the
 * default port is found. The constructor pulls its logger, project manager and IPC container from
 * Application.Current, so the application must be running before Instance is first read.
 */
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace WelteTra.Utils
{
    /// <summary>
    /// 工程处理
    /// </summary>
    public class ProjectProcess
    {
        /// <summary>
        /// 单例模式
        /// </summary>
        private static ProjectProcess instance = null;

        private static object lockObj = new object();

        private Task task;

        private CancellationTokenSource tokenSource;

        /// <summary>
        /// 日志
        /// </summary>
        private ILog m_logger;

        /// <summary>
        /// 工程接口
        /// </summary>
        private IProjectManager m_projectManager;

        /// <summary>
        /// 进程间通信
        /// </summary>
        private IPCContainer m_ipcContainer;

        /// <summary>
        /// 单例
        /// </summary>
        public static ProjectProcess Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the first check from each building one.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new ProjectProcess();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ProjectProcess()
        {
            m_logger = Application.Current.GetService<ILog>();
            m_projectManager = Application.Current.GetService<IProjectManager>();
            m_ipcContainer = Application.Current.GetService<IPCContainer>();
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            // Each of the two is created only when absent, so calling Start again without Stop
            // keeps the loop that is already running.
            if (tokenSource == null)
            {
                tokenSource = new CancellationTokenSource();
            }

            if (task == null)
            {
                // RunThread is async void, so this task completes at its first await. The token
                // here can only prevent the delegate from starting. The loop itself stops by
                // watching the token source.
                task = Task.Factory.StartNew(() => { this.RunThread(); }, tokenSource.Token);
            }
        }

        /// <summary>
        /// 线程
        /// </summary>
        private async void RunThread()
        {
            // The loop keeps the source it started with, since Stop sets tokenSource to null
            // and a later Start makes a new one.
            CancellationTokenSource source = tokenSource;
            while (null != source && !source.IsCancellationRequested)
            {
                CancellationToken token = source.Token;

                try
                {
                    // A cancelled delay throws. The exception is swallowed, and the token check
                    // below ends the loop.
                    await Task.Delay(10 * 1000, token);
                }
                catch (Exception)
                {

                }

                if (token.IsCancellationRequested)
                {
                    break;
                }

                try
                {
                    // Any failure in the auto-save is logged and ends the loop. Because task stays
                    // set, Start will not begin a new loop until Stop clears it.
                    ApiClient.AutoSaveProject();
                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.Error, ex.StackTrace, ex);
                    break;
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            if (null != tokenSource)
            {
                // Cancelling wakes the pending delay, so the loop exits without waiting out the
                // rest of the ten seconds.
                tokenSource.Cancel();
                tokenSource = null;
            }

            if (null != task)
            {
                try
                {
                    // Disposing a task that has not completed throws. That error is logged, and
                    // finally clears the field either way.
                    task.Dispose();
                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.Error, ex.StackTrace, ex);
                }
                finally
                {
                    task = null;
                } 
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            Stop();

            try
            {
                // The auto-saved project is deleted only when the server on the default port
                // exists. Otherwise only a warning is logged.
                if (m_ipcContainer.ExistServer(EPort.DefaultPort))
                {
                    m_projectManager.DeleteAutoSaveProject("Project");
                }
                else
                {
                    m_logger.Log(LogType.Warn, "9090 server crash.", null);
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
    }
}
