namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Licence state of the product.
    /// </summary>
    public class RegisterResponseEntity
    {
        public bool IsRegister { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string CurretnDate { get; set; }
        public bool IsUltimate { get; set; }
        public string UsableDate { get; set; }
        public string VersionInfo { get; set; }
    }
}
