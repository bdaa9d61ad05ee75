namespace SelneTro.Permission
{
    /// <summary>
    /// The free exports an unregistered copy gets before the limits apply.
    /// </summary>
    public interface IFreeRule
    {
        /// <summary>True while free exports are left.</summary>
        bool LimitFreeNum();

        /// <summary>Uses up one free export.</summary>
        void LimitExportFreeNum();
    }
}
