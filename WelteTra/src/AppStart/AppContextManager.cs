/*
 * Runs application startup and shutdown as a singleton. AppStart shows the splash window after a
 * synchronous update check, loads system data on a worker thread (handing RegisterUIService to
 * ApiClient as a callback), builds the property-edit browser on the UI thread and checks OpenGL
 * support. It then waits for the splash animation, swaps in the main window and opens the project
 * window. A failed service start, or a declined graphics or OpenGL prompt, ends the process
 * through Environment.Exit. The worker-thread steps show their dialogs through Dispatcher.Invoke.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WelteTra.Services;
using WelteTra.Views;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model;
using SelneTro.Plugin;
using SelneTro.ProfessionalTrack.Services;
using SelneTro.ProfessionalTrack.Views;
using SelneTro.PropertyEditModule;
using SelneTro.RegistModule.Impl;
using SelneTro.RegistModule.ITF;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;
using SelneTro.UICommon.Impl;
using SelneTro.UICommon.ITF;
using FrameworkElement = System.Windows.FrameworkElement;
using HtmlEditorPlugin = SelneTro.ProfessionalTrack.Views.MainView;
using LogType = SelneTro.LogFactory.LogType;
using Path = System.IO.Path;
using PluginController = SelneTro.Plugin.PluginController;

namespace WelteTra.AppStart
{
    public class AppContextManager : SingletonBase<AppContextManager>
    {
        private ILog _Logger;

        private Window _MainWindow;
        private AdvertView _AdvertView;
        private IServiceCollection serviceCollection;
        public Action CloseLoadingWindow;
        public Action LoadMainWindow;

        /// <summary>
        /// The logger is resolved here, so an ILog must already be registered when the instance is
        /// first created.
        /// </summary>
        private AppContextManager()
        {
            _Logger = Application.Current.GetService<ILog>();
        }

        public void CheckUpdate()
        {
            SingletonBase<ServiceFactory>.Instance.ApplicationUpdateService.CheckUpdateOnStartup();
        }

        /// <summary>
        /// Exit sits in finally, so the process ends with code 0 even when stopping the native
        /// processes throws; that exception is ignored.
        /// </summary>
        public void Stop()
        {
            try
            {
                ApiClient.StopAllCppProcess();
            }
            catch (Exception)
            {
                
            }
            finally
            {
                Environment.Exit(0);
            }
            
        } 

        /// <summary>
        /// Registers each UI service as an instance created here. The limit-rule dialog service
        /// wraps the same ShowModalBoxImpl instance that is registered just before it.
        /// </summary>
        public void RegisterUIService(IServiceCollection serviceCollection)
        {
            this.serviceCollection = serviceCollection;
            var htmlConvert = new HtmlToXamlConverter();
            serviceCollection.AddSingleton<IHtmlToXamlConverter>(htmlConvert);

            ISkinManger skinManager = new SkinManger.SkinManger(_Logger);
            serviceCollection.AddSingleton(skinManager);

            serviceCollection.AddSingleton((IDialogService)new DialogService());

            IShowModalBox showModalBox = new ShowModalBoxImpl(_Logger);
            serviceCollection.AddSingleton(showModalBox);

            ILimitRuleDialogService limitRuleDialogService = new LimitRuleDialogService(showModalBox);
            serviceCollection.AddSingleton(limitRuleDialogService);

            // DiagramCanvasManagement is constructed inside this Invoke, so it is created on the
            // UI thread even when this method runs on LoadData's worker thread. The
            // PluginController factory is only stored here and runs when the controller is
            // resolved.
            Application.Current.Dispatcher.Invoke(() =>
            {
                serviceCollection.AddTransient<IPluginController>(s => new PluginController(_Logger));

                serviceCollection.AddSingleton<IPreviewEditOperate>(new DiagramCanvasManagement());
            });
        }

        /// <summary>
        /// The splash becomes MainWindow before the update check, which runs synchronously before
        /// the splash is shown.
        /// </summary>
        public AppStartWindow ShowStartWindow()
        {
            _Logger.Log(LogType.Debug, "init load view");
            var splashWindow = new AppStartWindow();
            Application.Current.MainWindow = splashWindow;
            CheckUpdate();
            _Logger.Log(LogType.Debug, "run update complete.");
            splashWindow.Show();
            return splashWindow;
        }

        /// <summary>
        /// Any exception is logged and not rethrown, so AppStart still closes the splash and opens
        /// the project window.
        /// </summary>
        void ShowMainWindow()
        {
            try
            {
                PathUtils.DeleteTimelineCache();
                _MainWindow = new MainView();
                Application.Current.MainWindow = _MainWindow;
                Application.Current.MainWindow.Show();
            }
            catch (Exception ex)
            {
                LogException(ex, _Logger);
            }
        }

        /// <summary>
        /// The modal task is not awaited, so AppStart returns without waiting for the project
        /// dialog to close.
        /// </summary>
        private void ShowProjects()
        {
            _AdvertView?.Close();
            var view = new ProjectWindow(Application.Current.GetService<IPluginController>());
            Application.Current.GetService<IShowModalBox>()?.ShowModalBoxAsync(view);
        }
        
        
        
        /// <summary>
        /// With the default null logger, HandleException throws NullReferenceException, so calls
        /// without a logger always end in the message box that shows the message and stack trace.
        /// </summary>
        public void LogException(Exception ex, ILog logger = null)
        {
            try
            {
                HandleException(ex, logger);
            }
            catch (Exception)
            {
                MessageBox.Show($"The program crashes unexpectedly, details:\n 1.Message:{ex.Message}\n 2.StackTrace:{ex.StackTrace}", "Info", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void HandleException(Exception ex, ILog logger)
        {
            logger.Log(LogType.Fatal, ex.Message, ex);
        }
        
        /// <summary>
        /// IPluginController is registered through RegisterUIService during LoadData before
        /// CreatePropertyEditWebBrowser resolves it. The main window is shown before the splash
        /// closes so a window stays open throughout; under WPF's default OnLastWindowClose mode,
        /// closing the splash first would end the application.
        /// </summary>
        public async Task AppStart()
        {
            var appLoadView = ShowStartWindow();
            await LoadData();
            await CreatePropertyEditWebBrowser();
            await CheckOpenGlVersion();
            await appLoadView.Complated();
            ShowMainWindow();
            appLoadView.Close();
            ShowProjects();

        }

        async Task CreatePropertyEditWebBrowser()
        {
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var pluginController = Application.Current.GetService<IPluginController>();
                pluginController.BrowserPlugin.CreateView();
                pluginController.BrowserPlugin.InitBrowser(new Uri(Path.Combine(PathUtils.TempFilesCachPath, "htmlediter.html")).ToString());
                HtmlEditorPlugin.SetPropertyEditWebBrowser(pluginController.BrowserPlugin);
            }));
        }
        
        /// <summary>
        /// A false or null dialog result ends the process through Stop; only true lets startup
        /// continue.
        /// </summary>
        Task CheckOpenGlVersion()
        {
            return Task.Run(() =>
            {
                var openGlVersion = SystemService.CheckOpenGlVersion();
                if (openGlVersion) return;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var openGlCheckFailedWindow = new OpenGlCheckFailedWindowView();
                    var result = openGlCheckFailedWindow.ShowDialog();
                    if (!result.GetValueOrDefault())
                    {
                        Stop();
                    }

                });
            });
        }

        
        /// <summary>
        /// ShowDialog runs inside the same Task.Run, so its dialogs start on the worker thread and
        /// reach the UI through Dispatcher.Invoke.
        /// </summary>
        public async Task LoadData()
        {
            await Task.Run(() =>
            {
                ApiClient.InitSystemResource();
                var result = ApiClient.LoadingSystemData(RegisterUIService);
                ShowDialog(result);
            });
        }
        
        void ShowDialog(bool serviceResult)
        {
            if (!serviceResult)
            {
                ShowServiceError();
                return;
            }
            
            ShowHardware();
        }

        /// <summary>
        /// Every path ends in Environment.Exit(1). The inner finally exits after the dialog or its
        /// failure, and the outer catch exits if stopping processes, the lookup or the Invoke
        /// throws.
        /// </summary>
        void ShowServiceError()
        {
            try
            {
                ApiClient.StopAllCppProcess();
                var dialogService = Application.Current.GetService<IDialogService>();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _Logger.Log(LogType.Debug, "Start timeout, close the program");
                        dialogService.ShowMessageDialog(new DialogOptions
                        {
                            DialogTitle = LanguageExtend._T("Common_Error"),
                            Buttons = ButtonType.Ok,
                            DialogMessage = LanguageExtend._T("AppContext_Startup_Timeout_Message"),
                        });
                    }
                    catch (Exception ex)
                    {
                        _Logger.Log(LogType.Error, ex.StackTrace, ex);
                    }
                    finally
                    {
                        Environment.Exit(1);
                    }
                }, DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Error, ex.StackTrace, ex);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// A missing or empty hardware list skips the check. If any entry has IsEnable false (e.g.
        /// two entries, one disabled), answering No or closing the dialog stops the native
        /// processes and exits with code 0.
        /// </summary>
        void ShowHardware()
        {
            var ipc = Application.Current.GetService<IPCContainer>();
            var logger = Application.Current.GetService<ILog>();
            var dialogService = Application.Current.GetService<IDialogService>();
            if (ipc.DecodeAccelInfo != null && ipc.DecodeAccelInfo.HwList != null && ipc.DecodeAccelInfo.HwList.Count > 0)
            {
                var state = ipc.DecodeAccelInfo.HwList.Exists(t => !t.IsEnable);
                logger.Log(LogType.Info, "directx drive " + (state ? "not " : "") + "avaiable.");
                if (state)
                {
                    var msg = LanguageExtend._T("AppContext_Unsupported_Graphics_Message", Environment.NewLine, Environment.NewLine);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var result = dialogService.ShowMessageDialog(new DialogOptions
                        {
                            DialogTitle = LanguageExtend._T("Common_Error"),
                            Buttons = ButtonType.YesNo,
                            DialogMessage = msg,
                        });
                        if (!result.HasValue || !result.Value)
                        {
                            ApiClient.StopAllCppProcess();
                            Environment.Exit(0);
                        }
                    });
                }
            }
        }
    }
}
