using SelneTro.Models.OperationFlow;

namespace SelneTro.Permission
{
    /// <summary>
    /// Licence state and activation. The licence server decides; nothing here grants a licence on its own.
    /// </summary>
    public interface IRegister
    {
        /// <summary>True only when the licence server has confirmed a licence during this run.</summary>
        bool IsRegister(out RegisterResponseEntity response);

        /// <summary>True when the confirmed licence's usable date has passed.</summary>
        bool CheckingExpired();

        /// <summary>Local form check of a licence code before it is sent.</summary>
        bool CheckingLicenseCode(string licenseCode, out string message);

        /// <summary>Online activation; an empty message on failure means the server was not reached.</summary>
        bool Activate(string licenseCode, ref string message);

        /// <summary>Offline activation with the code from the activation page.</summary>
        bool ActiveOffline(string licenseCode, string activationCode, ref string message);

        /// <summary>Machine code the offline activation page asks for.</summary>
        string GetEncryptedLicenseInformation(string licenseCode);

        /// <summary>Re-checks the stored licence code with the server; url gets a page to show, if any.</summary>
        bool CheckingOnline(ref string url);
    }
}
