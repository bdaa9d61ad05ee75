namespace SelneTro.Models.CppDto.System
{
    /// <summary>
    /// The engine's answer to the OpenGL version check.
    /// </summary>
    public class CheckOpenGlInfoResp
    {
        public OpenGlVersionInfo OpenGlVersionInfo { get; set; }
    }

    /// <summary>
    /// Whether the OpenGL version is good enough for the engine.
    /// </summary>
    public class OpenGlVersionInfo
    {
        public bool State { get; set; }
    }
}
