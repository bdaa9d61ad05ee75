/*
 * Runs a background auto-save loop that calls ApiClient.AutoSaveProject every ten seconds until
 * stopped or until a save throws. Start and Stop share the token source and task fields. Clear
 * stops the loop before deleting the auto-saved project, so no save runs during deletion.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.ProfessionalTrack.Utils
{
    public class ProjectProcess
    {
        private static ProjectProcess instance;
        private static object lockObj = new object();
        private Task task;
        private CancellationTokenSource tokenSource;
        
        private ILog m_logger = null;
        private IProjectManager m_projectManager = null;
        private IPCContainer m_ipcContainer = null;
        public static ProjectProcess Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists,
                // and the inner test stops two threads racing past the first check from each
                // creating one.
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
        public ProjectProcess()
        {
            m_logger = Application.Current.GetService<ILog>();
            m_projectManager = Application.Current.GetService<IProjectManager>();
            m_ipcContainer = Application.Current.GetService<IPCContainer>();
        }
        /// <summary>
        /// Start does nothing while a task is recorded. Stop clears both fields, so Stop followed
        /// by Start begins a new loop with a fresh token source.
        /// </summary>
        public void Start()
        {
            if (this.tokenSource == null)
            {
                this.tokenSource = new CancellationTokenSource();
            }
            if (this.task == null)
            {
                this.task = Task.Factory.StartNew(() =>
                {
                    this.RunThread();
                }, this.tokenSource.Token);
            }
        }

        private async void RunThread()
        {
            // The source is captured locally because Stop sets the field to null. The loop keeps
            // watching the source that Stop cancelled.
            CancellationTokenSource source = this.tokenSource;
            while (source != null && !source.IsCancellationRequested)
            {
                CancellationToken token = source.Token;
                try
                {
                    // Cancellation makes Delay throw. The exception is swallowed here, and the
                    // token check below then ends the loop.
                    await Task.Delay(10000, token);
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
                    ApiClient.AutoSaveProject();
                }
                catch (Exception ex)
                {
                    // A failing save is logged as fatal and ends the loop. No further auto-saves
                    // run until Stop and Start are called again.
                    m_logger.Log(LogType.Fatal, ex.StackTrace, ex);
                    break;
                }
            }
        }

        public void Stop()
        {
            if (this.tokenSource != null)
            {
                // Cancelling the old source ends the running loop. Clearing the field lets the
                // next Start create a new one.
                this.tokenSource.Cancel();
                this.tokenSource = null;
            }
            if (this.task != null)
            {
                try
                {
                    // Any failure while disposing is only logged, and the finally block always
                    // clears the field.
                    this.task.Dispose();
                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.Fatal, ex.StackTrace, ex);
                }
                finally
                {
                    this.task = null;
                }
            }
        }

        public void Clear()
        {
            Stop();
            try
            {
                // The auto-save named "Project" is deleted only when ExistServer reports the
                // manager endpoint. Otherwise only an info entry is logged.
                if (m_ipcContainer.ExistServer(EPort.Manager))
                {
                    m_projectManager.DeleteAutoSaveProject("Project");
                }
                else
                {
                    m_logger.Log(LogType.Info, "9091 server crash.", null);
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Fatal, ex.StackTrace, ex);
            }
        }
    }
}
