namespace SelneTro.ProjectXmlService
{
    /// <summary>
    /// Converter of the engine's MLT project xml, registered as a service; no caller uses a member.
    /// </summary>
    public interface IMltXmlConverter
    {
    }
}
