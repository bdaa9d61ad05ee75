using SelneTro.StoryTimelinePT.Dtos.Track;

namespace SelneTro.StoryTimelinePT.Service.Track
{
    /// <summary>
    /// 游标类服务
    /// </summary>
    public interface IPlayLineService
    {

        /// <summary>
        /// 根据入参批量分割
        /// </summary>
        /// <param name="batchSplitDto"></param>
        void BatchSplit(BatchSplitDto batchSplitDto);

        /// <summary>
        /// 判断是否可以分割
        /// </summary>
        /// <param name="splitTime">框线起始时间</param>
        /// <returns></returns>
        bool CanShowSplit(int splitTime);
    }
}
