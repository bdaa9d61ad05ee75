/*
 * Holds one flag, SliceRelational, in a backing field that starts as true. The property only reads
 * and writes that field.
 */
using Newtonsoft.Json;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    /// <summary>
    /// 系统临时属性配置实体
    /// 此文件中的字段为临时变量，某个操作期间使用
    /// </summary>
    internal class SystemTempConfigEntity
    {

        private bool _sliceRelational = true;
        /// <summary>
        /// 批量切割关联属性
        /// </summary>
        public bool SliceRelational { 
            get => _sliceRelational; 
            set => _sliceRelational = value; 
        }
    }
}
