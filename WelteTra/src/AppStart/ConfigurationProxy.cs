/*
 * Wraps a Configuration object to read and write appSettings entries by key, persisting each write
 * to disk.
 */
using System.Configuration;

namespace WelteTra.AppStart
{
    /// <summary>
    /// 使用代理对象来实现读取 app.config 配置参数；
    /// 原因是 xml 文件名是：XXX.exe.config，而代码中读取的参数参数名都是不确定的;
    /// 若直接调用 ConfigurationManager 获取 xml 内容，会出现代码耦合
    /// </summary>
    public class ConfigurationProxy
    {
        Configuration m_realConfig;

        /// <summary>
        /// Returns null when there is no configuration or no entry for the key, so callers see both
        /// cases the same way.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (m_realConfig == null)
                {
                    return null;
                }

                var tmpKeyValue = m_realConfig.AppSettings.Settings[key];

                if (tmpKeyValue == null)
                {
                    return null;
                }

                return tmpKeyValue.Value;
            }
            // Adds the key when it is absent, otherwise overwrites it. RefreshSection makes later
            // ConfigurationManager reads see the saved value.
            set
            {
                var tmpKeyValue = m_realConfig.AppSettings.Settings[key];
                if (tmpKeyValue == null)
                {
                    m_realConfig.AppSettings.Settings.Add(key, value);
                }
                else
                {
                    tmpKeyValue.Value = value;
                }
                m_realConfig.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        public ConfigurationProxy(Configuration config)
        {
            m_realConfig = config;
        }
    }
}
