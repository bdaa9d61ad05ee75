namespace SelneTro.Permission
{
    /// <summary>
    /// The first exports of an unregistered copy are free of the length limit.
    /// </summary>
    public class FreeRuleImpl : IFreeRule
    {
        /// <summary>Number of free exports.</summary>
        public const int FreeExportNum = 3;

        private readonly ISecurityRole _securityRole;

        public FreeRuleImpl(ISecurityRole securityRole)
        {
            _securityRole = securityRole;
        }

        public bool LimitFreeNum()
        {
            return _securityRole.ExportCount < FreeExportNum;
        }

        public void LimitExportFreeNum()
        {
            _securityRole.AddExportCount();
        }
    }
}
