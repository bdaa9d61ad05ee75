/*
 * Update dialog that shows one of five panels (checking, update found, no update, downloading,
 * downloaded) by switching visibility properties on its view model. The constructor registers
 * progress, completion and error handlers with the update service. Loaded then either starts the
 * download at once, runs a version check in the background, or shows the result of a check the
 * caller already made. A finished download can be launched from here, which ends the app. Every
 * close path stops any running download.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.ProfessionalTrack.Services;
using SelneTro.ProfessionalTrack.ViewModels;
using SelneTro.Themes;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;

namespace SelneTro.ProfessionalTrack.Views
{
	/// <summary>
	///     CheckUpdateWindow.xaml 的交互逻辑
	/// </summary>
	public partial class CheckUpdateWindow
	{
		private readonly IDialogService m_dialogService;
		private ILog m_logger;
		private UpdateResponseEntity _UpdateReponseEntity;
		private readonly CheckUpdateWindowVM _vm = new CheckUpdateWindowVM();
		private bool _autoStart;

		public CheckUpdateWindow(UpdateResponseEntity entity, bool autoStart = false, bool showTaskbar = false)
		{
			InitializeComponent();
			m_logger = Application.Current.GetService<ILog>();
			m_dialogService = Application.Current.GetService<IDialogService>();
			// Picks the active window as owner, or none if no window is active; SingleOrDefault
			// throws if more than one reports itself active.
			Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
			ShowInTaskbar = showTaskbar;
			Loaded += CheckUpdateWindowxaml_Loaded;
			Unloaded += CheckUpdateWindowxaml_Unloaded;
			// Only the "checking" panel starts visible; the Show* methods later make exactly one
			// panel visible.
			_vm.FindUpdateVisible = Visibility.Collapsed;
			_vm.NoUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadFullVisible = Visibility.Collapsed;
			_vm.CheckingUpdateVisible = Visibility.Visible;
			_autoStart = autoStart;
			// These handlers are raised by the download service, which is why the error handler
			// marshals to the UI thread.
			SingletonBase<ServiceFactory>.Instance.ApplicationUpdateService.AddUpdateVersionEvent(Instance_ReportProcess, Instance_FullyDownloaded, Instance_DownLoadError);
			_UpdateReponseEntity = entity;
			if (entity != null)
			{
				_vm.UpgradeInfos = entity.UpgradeInfos;
			}
			DataContext = _vm;
		}

		private void Instance_DownLoadError(Exception exception)
		{
			Dispatcher.Invoke(() =>
			{
				m_logger?.Log(LogType.Error, exception?.Message, exception);
				// DialogResult true tells the caller the download failed, so it shows the error
				// window; Close runs on the UI thread because the error is raised by the download
				// service.
				DialogResult = true;
				Close();
			});
		}

		/// <summary>
		/// The service passes the downloaded file path as the sender; it is kept so
		/// BtnApplayUpdate_Click can run it. Without a stored entity the event is ignored.
		/// </summary>
		private void Instance_FullyDownloaded(object sender, EventArgs e)
		{
			if (_UpdateReponseEntity != null)
			{
				_UpdateReponseEntity.FullyDownLoadPath = sender as string;
				ShowDownLoadFullyWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr,
					"CheckUpdateWindow_Version_Downloaded_Message"._T(_UpdateReponseEntity.UpdateInfo.LatestVersion));
			}
		}

		/// <summary>
		/// Only writes the percentage into the view model, for example 42 for 42%, without using
		/// the Dispatcher.
		/// </summary>
		private void Instance_ReportProcess(int Percentage)
		{
			_vm.UpdateProgress = Percentage;
		}

		private void CheckUpdateWindowxaml_Loaded(object sender, RoutedEventArgs e)
		{
			// Auto-start skips the found-update panel and goes straight to downloading by calling
			// the OK handler with null arguments.
			if (_autoStart)
			{
				_vm.CheckingUpdateVisible = Visibility.Collapsed;
				btnApplayOK_Click(null, null);
				return;
			}
			if (_UpdateReponseEntity == null)
			{
				// Checking runs on the thread pool so the window stays responsive; CheckUpdate
				// sets view model properties from that thread.
				Task.Run(() => { CheckUpdate(); });
				return;
			}

			// A pre-supplied entity with CheckUpdate false means the caller already knows there is
			// no update.
			if (_UpdateReponseEntity != null && _UpdateReponseEntity.CheckUpdate == false)
			{
				ShowNoUpdateWindow();
				return;
			}

			ShowFindUpdateWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr, _UpdateReponseEntity.UpdateDescription);
		}

		private void CheckUpdateWindowxaml_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Stops the download on every close, including after ClearUpdateVersion, then disposes the
		/// view model.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			ApiClient.StopUpdateVersion();
			_vm?.Dispose();
			base.OnClosed(e);
		}

		#region Method

		public void CheckUpdate()
		{
			try
			{
				_UpdateReponseEntity = ApiClient.CheckVersion();

				// A null response and CheckUpdate false both end on the no-update panel.
				if (_UpdateReponseEntity != null && _UpdateReponseEntity.CheckUpdate)
				{
					_vm.UpgradeInfos = _UpdateReponseEntity.UpgradeInfos;
					ShowFindUpdateWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr, _UpdateReponseEntity.UpdateDescription);
				}
				else
				{
					ShowNoUpdateWindow();
				}
			}
			catch (Exception)
			{
				// The check runs on a background thread, so the dialog has to be shown through the
				// Dispatcher.
				Dispatcher.Invoke(() =>
				{
					m_dialogService?.ShowMessageDialog(new DialogOptions
					{
						DialogTitle = "Common_Tips"._T(),
						Buttons = ButtonType.OK,
						DialogMessage = "CheckUpdateWindow_Unable_Check_Update"._T(Environment.NewLine)
					});
				});
			}
		}

		private void ShowFindUpdateWindow(string versionDis, string updateDes)
		{
			_vm.FindUpdateVisible = Visibility.Visible;
			_vm.DownLoadUpdateVisible = Visibility.Collapsed;
			_vm.CheckingUpdateVisible = Visibility.Collapsed;
			_vm.NoUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadFullVisible = Visibility.Collapsed;
			_vm.VersionInfo = versionDis;
			_vm.UpdateDescription = updateDes;
        }

		private void ShowNoUpdateWindow()
		{
			_vm.FindUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadUpdateVisible = Visibility.Collapsed;
			_vm.CheckingUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadFullVisible = Visibility.Collapsed;
			_vm.NoUpdateVisible = Visibility.Visible;
		}

		private void ShowDownLoadFullyWindow(string versionDis, string updateDes)
		{
			_vm.FindUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadUpdateVisible = Visibility.Collapsed;
			_vm.CheckingUpdateVisible = Visibility.Collapsed;
			_vm.NoUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadFullVisible = Visibility.Visible;
			_vm.VersionInfo = versionDis;
			_vm.UpdateDescription = updateDes;
		}
		#endregion

		#region Event
		private void btn_Close_Click(object sender, MouseButtonEventArgs e)
		{
		}

		private void gridHeader_MouseMove(object sender, MouseEventArgs e)
		{
			// Returns before DragMove, which needs the left button pressed; any other failure is
			// logged.
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				e.Handled = true;
				return;
			}

			try
			{
				DragMove();
			}
			catch (Exception err)
			{
				m_logger.Log(LogType.Error, err.Message, err);
			}
		}

		private void btnDownloadCancel_Click(object sender, RoutedEventArgs e)
		{
			ApiClient.StopUpdateVersion();
			Close();
		}

		private void btnApplayOK_Click(object sender, RoutedEventArgs e)
		{
			// Switches to the downloading panel before starting. If the start throws, an error
			// dialog is shown and the downloading panel stays visible.
			_vm.FindUpdateVisible = Visibility.Collapsed;
			_vm.DownLoadUpdateVisible = Visibility.Visible;
			try
			{
				ApiClient.StartUpdateVersion();
			}
			catch (Exception err)
			{
				m_dialogService?.ShowMessageDialog(new DialogOptions
				{
					DialogTitle = "Common_Error"._T(),
					Buttons = ButtonType.OK,
					DialogMessage = "CheckUpdateWindow_Download_Failed"._T(Environment.NewLine)
				});
				m_logger.Log(LogType.Error, err.Message, err);
			}
		}

		private void btnApplayCancel_Click(object sender, RoutedEventArgs e)
		{
			ApiClient.StopUpdateVersion();
			Close();
		}

		/// <summary>
		/// Clears update data before closing; OnClosed then also stops the download.
		/// </summary>
		private void btnNoUseUpdateOK_Click(object sender, RoutedEventArgs e)
		{
			ApiClient.ClearUpdateVersion();
			Close();
		}

		private void btnCheckingOK_Click(object sender, RoutedEventArgs e)
		{
			ApiClient.ClearUpdateVersion();
			Close();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			ApiClient.ClearUpdateVersion();
			Close();
		}

		private void BtnApplayUpdate_Click(object sender, RoutedEventArgs e)
		{
			// Runs the downloaded file with the "/ISMMUPGRADE" argument and ends this process at
			// once with exit code 0. Nothing happens if no download path was recorded.
			if (!string.IsNullOrEmpty(_UpdateReponseEntity.FullyDownLoadPath))
			{
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
				{
					FileName = _UpdateReponseEntity.FullyDownLoadPath,
					Arguments = "/ISMMUPGRADE"
				});
				Environment.Exit(0);
			}
		}

		private void BtnCancelUpdate_Click(object sender, RoutedEventArgs e)
		{
			// If a file was downloaded, opens Explorer on the download folder so the user can find
			// it, then closes either way.
			if (!string.IsNullOrEmpty(_UpdateReponseEntity.FullyDownLoadPath))
			{
				System.Diagnostics.Process.Start("explorer.exe", PathUtils.DownLoadPath);
			}
			Close();
		}

		#region 鼠标滚轮滚动问题处理事件

		private void listUpgradeInfos_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			base.OnPreviewMouseWheel(e);
			// Re-raises a copy of the wheel event on the outer scroll viewer, so scrolling over
			// the list moves the enclosing ScrollViewer.
			var eventArg =
				new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
				{
					RoutedEvent = MouseWheelEvent,
					Source = this.scrollUpgradeInfos
				};
			this.scrollUpgradeInfos.RaiseEvent(eventArg);
		}

		#endregion
		#endregion
	}
}
