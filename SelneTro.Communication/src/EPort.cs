namespace SelneTro.Communication
{
    /// <summary>
    /// Ports of the native engine. The value is the local TCP port a server started for this port
    /// listens on; a port without a server of its own reaches the server of its group (see
    /// <see cref="EPortExtension.Server"/>).
    /// </summary>
    public enum EPort
    {
        #region 服务进程
        /// <summary>main engine: project, manager</summary>
        M = 36001,
        /// <summary>preview engine: every player</summary>
        V = 36002,
        /// <summary>work engine: snapshots and media probing</summary>
        W = 36003,
        #endregion

        #region M
        SelneTroMain = 36011,
        MainPort,
        DefaultPort,
        ProjectManagePort,
        Manager,
        #endregion

        #region V
        /// <summary>
        /// the main preview: the player of the main window, which plays the project the edits and the
        /// restore are sent to
        /// </summary>
        Preview = 36031,
        PreviewPort,
        PlayerPort,
        PP,
        TemplateService,
        UIPreview,
        ePreviewMaterial1,
        二进制端口,

        // The parts name the main preview differently: each name below is the same port as Preview.
        CPP = Preview,
        ppPreviewPort = Preview,
        MediaMakePort = Preview,
        Player1 = Preview,
        MainPlayer = Preview,
        Previewer = Preview,
        StoryTimelinePT = Preview,
        Timeline = Preview,

        // The template editor starts its preview's server under PTPreview, its player plays on
        // TemplateService and its template's restore is sent to Import_ProjectRestore: one port.
        PTPreview = TemplateService,
        Import_ProjectRestore = TemplateService,
        #endregion

        #region W
        FFmpegServer = 36061,
        MDWork,
        Ffmpeg,
        #endregion
    }

    /// <summary>
    /// Maps a port to the engine process that serves it.
    /// </summary>
    public static class EPortExtension
    {
        /// <summary>
        /// The server group (M, V or W) of a port.
        /// </summary>
        public static EPort Server(this EPort ePort)
        {
            int value = (int)ePort;
            if (value <= (int)EPort.W)
            {
                return ePort;
            }
            if (value < (int)EPort.Preview)
            {
                return EPort.M;
            }
            return value < (int)EPort.FFmpegServer ? EPort.V : EPort.W;
        }
    }
}
