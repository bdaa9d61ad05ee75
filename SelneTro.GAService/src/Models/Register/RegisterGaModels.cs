namespace SelneTro.GAService.Models.Register
{
    /// <summary>Analytics event RegisterMenuHelpLicense.</summary>
    public class RegisterMenuHelpLicense { }
}
