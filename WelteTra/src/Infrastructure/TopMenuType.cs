namespace WelteTra.Infrastructure
{
    /// <summary>
    /// 主界面顶部菜单类型
    /// </summary>
    public enum TopMenuType
    {
        /// <summary>
        /// None is 0, so it is the value of any field not yet assigned.
        /// </summary>
        None,
        /// <summary>
        /// 主页
        /// </summary>
        Main,
        /// <summary>
        /// 统计
        /// </summary>
        Statistics,
        /// <summary>
        /// 退出
        /// </summary>
        Exit,
        /// <summary>
        /// 主界面左部菜单栏类型
        /// </summary>
        LeftMenu,
        /// <summary>
        /// 主界面右部菜单栏类型
        /// </summary>
        RightMenu,   
    }
}
