namespace SelneTro.StoryTimelinePT.Models.Enum
{
    /// <summary>
    /// 速度类型
    /// </summary>
    public enum SpeedType
    {
        /// <summary>
        /// ×0.001
        /// </summary>
        X0001 = 1,
        /// <summary>
        /// ×0.005
        /// </summary>
        X0005 = 5,

        /// <summary>
        /// ×0.01
        /// </summary>
        X0010 = 10,

        /// <summary>
        /// ×0.025
        /// </summary>
        X0025 = 25,
        
        /// <summary>
        /// ×0.05
        /// </summary>
        X0050 = 50,

        /// <summary>
        /// ×0.1
        /// </summary>
        X0100 = 100,

        /// <summary>
        /// ×0.2
        /// </summary>
        X0200 = 200,

        /// <summary>
        /// ×0.4
        /// </summary>
        X0400 = 400,

        /// <summary>
        /// ×0.8
        /// </summary>
        X0800 = 800,

        /// <summary>
        /// ×2
        /// </summary>
        X2000 = 2000,

        /// <summary>
        /// ×5
        /// </summary>
        X5000 = 5000
    }
}
