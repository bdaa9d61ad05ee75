namespace SelneTro.Common.WebService
{
    /// <summary>
    /// Access to the online material services (held by the material controllers).
    /// </summary>
    public interface IWebService
    {
    }
}
