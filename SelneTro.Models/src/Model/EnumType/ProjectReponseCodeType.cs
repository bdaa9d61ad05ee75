namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Result codes of project requests.
    /// </summary>
    public enum ProjectReponseCodeType
    {
        Success = 1,
    }
}
