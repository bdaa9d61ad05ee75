namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Result codes of the preview bridge.
    /// </summary>
    public enum ResponseCode
    {
        Sucess,
    }
}
