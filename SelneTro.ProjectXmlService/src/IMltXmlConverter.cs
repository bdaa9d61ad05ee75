namespace SelneTro.ProjectXmlService
{
    /// <summary>
    /// Converter of the engine's MLT project xml, registered as a service (no caller uses a member yet).
    /// </summary>
    public interface IMltXmlConverter
    {
    }
}
