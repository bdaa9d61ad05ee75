/*
 * Loads the online resource and trending index configuration into the elements service. The
 * constructor reads two encrypted settings from the exe configuration. LoadOnlineResource derives
 * a three-part app version and awaits the trending load and then the resource load in sequence.
 * Each load passes its setting through FTPUtl.DesDecrypt before handing it to the elements
 * service.
 */
using SelneTro.Common.Utls;
using SelneTro.Config;
using SelneTro.ElementsManager.ITF;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.OperationFlow.AppStart
{
    /// <summary>
    /// 在线资源管理
    /// </summary>
    internal class OnlineResouceController
    {
        /// <summary>
        /// 在线资源
        /// </summary>
        private string _onlineResourceUrl = null;
        /// <summary>
        /// 在线资源
        /// </summary>
        private string _onlineTrendindUrl = null;
        /// <summary>
        /// 构造
        /// </summary>
        public OnlineResouceController()
        {
            // Opens the exe's own configuration file rather than a user-level one.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            this._onlineResourceUrl = config.AppSettings.Settings["onlineCatesConfig"].Value;
            this._onlineTrendindUrl = config.AppSettings.Settings["onlineTrendingConfig"].Value;
        }
        /// <summary>
        /// 加载在线资源索引配置文件
        /// </summary>
        /// <returns></returns>
        public async Task LoadOnlineResource(IElementsService elementService)
        {
            // Builds the version from the entry assembly's ProductVersion string.
            Version version = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion);
            string appVersion = String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            // Trending is awaited before the resource list, so the two loads never overlap.
            await this.LoadOnlineTrendingConfig(elementService, appVersion);
            await this.LoadOnlineResourceConfig(elementService, appVersion);
        }
        /// <summary>
        /// 加载资源列表配置文件
        /// </summary>
        /// <param name="elementService"></param>
        /// <param name="appVersion"></param>
        private async Task LoadOnlineResourceConfig(IElementsService elementService, string appVersion)
        {
            // An empty or null setting skips the resource load.
            if (!string.IsNullOrEmpty(this._onlineResourceUrl))
            {
                string catsInfo = FTPUtl.DesDecrypt(this._onlineResourceUrl);
                await elementService.InitiateOnlineVersion(catsInfo, appVersion);
            }
        }
        /// <summary>
        /// 加载在线资源配置
        /// </summary>
        /// <param name="elementService"></param>
        /// <param name="appVersion"></param>
        private async Task LoadOnlineTrendingConfig(IElementsService elementService, string appVersion)
        {
            // Only null skips this step; an empty setting is still decrypted and passed on.
            if (this._onlineTrendindUrl != null)
            {
                string trendingInfo = FTPUtl.DesDecrypt(this._onlineTrendindUrl);

                await elementService.InitOnlineTrendingConfig(trendingInfo, appVersion);
            }
        }
    }
}
