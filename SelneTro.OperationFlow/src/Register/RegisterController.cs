/*
 * Drives product registration for the UI: reading registration state, online activation with a
 * license code, offline activation through a machine code and an activation code, and opening the
 * store and activation pages. The register service, logger and analytics service are resolved from
 * the application container. The two mail addresses are read from the executable's appSettings
 * once, in the constructor. Results reach the UI only through callbacks on each request entity,
 * such as DialogMessageAction, NewworkAction, MachineCodeAction and RegisterSuccessAction.
 * Successful online or offline activations are also recorded as an analytics behaviour.
 */
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.App;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.Permission;
using SelneTro.Translation;
using System;
using System.Configuration;
using System.Windows;

namespace SelneTro.OperationFlow.Register
{
    public class RegisterController : IDisposable
    {
        #region 常量

        /// <summary>
        /// appSettings keys read by LoadUrl. If a key is absent from the configuration, the
        /// matching address stays an empty string.
        /// </summary>
        private const string MailKey = "mail_url";
        private const string ExpiredMailKey = "expired_url";

        private const string RegisterShowKey = "re_show_url";

        #endregion

        #region 属性字段

        private ILog _Logger;
        private IRegister _Register;
        private IGAService _gAService;
        /// <summary>
        /// Filled once by LoadUrl during construction and emptied by Dispose. GetMailUrl chooses
        /// between this and the expired address.
        /// </summary>
        private string _MailUrl;
        private string _ExpiredMailUrl;

        private string _RegisterShowGAUrl;
        private string _RegisterCompleteGAUrl;

        #endregion

        #region 构造方法

        /// <summary>
        /// 关于页面相关操作
        /// </summary>
        public RegisterController()
        {
            _Logger = Application.Current.GetService<ILog>();
            _Register = Application.Current.GetService<IRegister>();
            _gAService = Application.Current.GetService<IGAService>();

            LoadUrl();
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 是否注册
        /// </summary>
        /// <returns></returns>
        public RegisterResponseEntity IsRegister()
        {
            // The boolean result of the service is ignored, and callers get only the response
            // filled through the out parameter.
            _Register.IsRegister(out var response);
            return response;
        }

        /// <summary>
        /// 注册菜单选项Ga
        /// </summary>
        public void RecordShowRegisterGA()
        {
            _gAService?.RecordBehavior(new RegisterMenuClick());
        }

        /// <summary>
        /// 试用是否过期
        /// </summary>
        /// <returns></returns>
        public bool CheckingExpired()
        {
            return _Register.CheckingExpired();
        }

        /// <summary>
        /// 获取Mail 地址
        /// </summary>
        /// <returns></returns>
        public void GetMailUrl(MailRequestEntity entity)
        {
            // When the trial is expired, the expired address is chosen; otherwise the normal one
            // is. Any {0} in the chosen value is then replaced by the current language alias, or
            // by "en" when no language is loaded.
            var expired = this.CheckingExpired();
            var url = expired ? _ExpiredMailUrl : _MailUrl;
            var language = LanguageLoader.GetCurrentLanguage();
            var alias = language == null ? "en" : language.Alias;
            url = string.Format(url, alias);
            // The callback receives the expired flag together with the formatted address, so the
            // UI can word its message to match.
            entity?.MailAction?.Invoke(expired, url);
        }

        /// <summary>
        /// 显示在线注册窗口
        /// </summary>
        public void ShowOnlineRegister()
        {
            var fullUrl = "https://www.video-editor-store.example";
            // The language conversion is applied before the pricing path is appended, so the path
            // comes after whatever the conversion adds to the base address.
            fullUrl = Application.Current.ConvertToUrlLanguage(fullUrl);
            fullUrl = $"{fullUrl}/pricing";
            Common.Utls.SystemWebBrowserUtil.Open(fullUrl);
            _gAService.RecordBehavior(new Visitonlinestore());
        }

        /// <summary>
        /// 在线注册
        /// </summary>
        /// <param name="store"></param>
        public void OnlineRegister(OnlineRegisterRequestEntity requestEntity)
        {
            // Normalised before any check. For example, " ab-12 " becomes "AB-12".
            var licenseCode = requestEntity.LicenseCode.Trim().ToUpper();
            // Local validation comes first, so a malformed code is reported without a network
            // call. The message output carries the reason into the error dialog.
            if (!_Register.CheckingLicenseCode(licenseCode, out var message))
            {
                _Logger.Log(LogType.Warn, $"license error[{message}]");

                requestEntity?.DialogMessageAction?.Invoke(
                        $"{"Common_Error"._T()}",
                        message
                    );

                return;
            }

            // Activation needs a connection. Without one, only the network callback fires and
            // nothing is activated.
            if (Common.Utls.InternetUtil.IsConnectInternet())
            {
                // The message from the format check is reused as the ref argument, so Activate can
                // overwrite it with its own reason.
                if (!_Register.Activate(licenseCode, ref message))
                {
                    // An empty message after a failed activation is treated as a network problem:
                    // the network callback runs instead of an error dialog.
                    if (string.IsNullOrEmpty(message))
                    {
                        requestEntity?.NewworkAction?.Invoke();
                        _Logger.Log(LogType.Info, $"register fail[error code:-1].");
                        return;
                    }

                    requestEntity?.DialogMessageAction?.Invoke(
                                $"{"Common_Error"._T()}",
                                message
                            );

                    _Logger.Log(LogType.Info, $"register fail.");
                    return;
                }
                else if (_Register.IsRegister(out var response))
                {
                    _Logger.Log(LogType.Info, $"register success.");

                    _gAService.RecordBehavior(new RegisterSuccess());

                    requestEntity?.DialogMessageAction?.Invoke(
                        $"{"RegisterController_Thank_You_Title"._T()}",
                        $"{"Common_Thank_You_For_Registration"._T()}"
                    );

                    requestEntity?.RegisterSuccessAction?.Invoke();
                    return;
                }
            }
            else
            {
                _Logger.Log(LogType.Info, $"the network is not connected.");
                requestEntity?.NewworkAction?.Invoke();
            }
        }


        /// <summary>
        /// 离线激活资源1
        /// </summary>
        public void ActivateURL1()
        {
            // Both activation methods only open a fixed page in the system browser. They change no
            // state and report nothing back.
            Common.Utls.SystemWebBrowserUtil.Open("http://www.activation-portal.example/offlineactivation/active.php");
        }

        /// <summary>
        /// 离线激活资源2
        /// </summary>
        public void ActivateURL2()
        {
            Common.Utls.SystemWebBrowserUtil.Open("http://pas2.activation-mirror.example/offlineactivation/active.php");
        }

        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <param name="entity"></param>
        public void GetMachineCode(OfflineMachineRequestEntity entity)
        {
            string machineCode = string.Empty;
            // Uses the same trim and upper-casing as online activation, so the machine code is
            // derived from the normalised license code.
            var licenseCode = entity.LicenseCode.Trim().ToUpper();
            try
            {
                // If this call throws, the exception text is shown and machineCode stays empty.
                // MachineCodeAction below still runs, with that empty value.
                machineCode = _Register.GetEncryptedLicenseInformation(licenseCode);
                _Logger.Log(LogType.Info, "offline get machinecode success."); ;
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Warn, $"GetEncryptedLicenseInformation fail.", ex);
                entity?.DialogMessageAction?.Invoke(
                                   $"{"Common_Error"._T()}",
                                   ex.Message
                               );
            }
            entity?.MachineCodeAction?.Invoke(machineCode);
        }

        /// <summary>
        /// 离线注册
        /// </summary>
        /// <param name="entity"></param>
        public void OfflineRegister(OfflineRegisterRequestEntity entity)
        {
            // Rejects null, empty and whitespace-only activation codes. The second test, on the
            // trimmed value, catches the whitespace case.
            if (string.IsNullOrEmpty(entity.ActivationCode) ||
                string.IsNullOrEmpty(entity.ActivationCode.Trim()))
            {
                entity?.DialogMessageAction?.Invoke(
                                     $"{"Common_Error"._T()}",
                                     $"{"RegisterController_Invalid_Activation_Code_Message"._T()}"
                                 );
                return;
            }

            string message = string.Empty;
            bool result = false;
            try
            {
                // The license code is trimmed and upper-cased as elsewhere, while the activation
                // code is only trimmed and keeps its case.
                result = _Register.ActiveOffline(entity.LicenseCode.Trim().ToUpper(),
                                                 entity.ActivationCode.Trim(),
                                                 ref message);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Warn, "ActiveOffline fail.", ex);
                entity?.DialogMessageAction?.Invoke(
                                $"{"Common_Error"._T()}",
                                ex.Message
                            );
                return;
            }

            // A false result shows the message filled through the ref parameter by ActiveOffline.
            if (!result)
            {
                _Logger.Log(LogType.Info, "activeoffline fail.");
                entity?.DialogMessageAction?.Invoke(
                                  $"{"Common_Error"._T()}",
                                  message
                              );
            }
            else
            {
                _Logger.Log(LogType.Info, "activeoffline success.");
                _gAService.RecordBehavior(new RegisterSuccess());
                entity?.DialogMessageAction?.Invoke(
                                  $"{"RegisterController_Thank_You_Title"._T()}",
                                  $"{"Common_Thank_You_For_Registration"._T()}"
                              );

                var filePath = Common.Utls.PathUtils.PasCheckCachePath;
                var passFilePath = System.IO.Path.Combine(filePath, "SelneTro.PasCheck.exe.ini");
                var keyFilePath = System.IO.Path.Combine(filePath, "SelneTro.PasCheck.exe.key");

                // Whether both cache files exist only changes the log text. RegisterSuccessAction
                // runs either way.
                if (System.IO.File.Exists(passFilePath) &&
                    System.IO.File.Exists(keyFilePath))
                {
                    _Logger.Log(LogType.Info, "offline register success,exsit activate files");
                }
                else
                {
                    _Logger.Log(LogType.Info, "offline register success,but without .ini and .key files."); 
                }

                entity?.RegisterSuccessAction?.Invoke();
            }
        }

        #endregion

        #region private Method

        private void LoadUrl()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            _MailUrl = GetConfig(config, MailKey);
            _ExpiredMailUrl = GetConfig(config, ExpiredMailKey);
        }

        private string GetConfig(Configuration config, string key)
        {
            string result = string.Empty;
            // Checks the key list before indexing, so a missing key yields an empty string instead
            // of reading Value from an absent entry.
            if (Array.Exists(config.AppSettings.Settings.AllKeys, (f) => { return key == f; }))
            {
                result = config.AppSettings.Settings[key].Value;
            }
            return result;
        }
        #endregion
        public void Dispose()
        {
            _MailUrl = string.Empty;
            _ExpiredMailUrl = string.Empty;
        }
    }
}
