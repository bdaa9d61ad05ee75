/*
 * Wraps a single SystemTempConfigEntity and exposes its SliceRelational flag through a getter and
 * a setter.
 */
using SelneTro.Common.Base;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    /// <summary>
    /// 系统临时关联属性配置
    /// </summary>
    public class SystemTempConfig : SingletonBase<SystemTempConfig>
    {
        private SystemTempConfigEntity _systemConfig;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SystemTempConfig()
        {
            // The entity is created once per instance. SliceRelational therefore reads true until
            // SetSliceRelational changes it.
            _systemConfig = new SystemTempConfigEntity();
        }

        /// <summary>
        /// 获取系统批量更新开始结束时间联动
        /// </summary>
        public bool GetSliceRelational() {
            return _systemConfig.SliceRelational;
        }

        /// <summary>
        /// 设置系统批量更新开始结束时间联动
        /// </summary>
        public void SetSliceRelational(bool val) {
            _systemConfig.SliceRelational = val;
        }

    }
}
