using System;

namespace SelneTro.Permission
{
    /// <summary>Asks for the support mail page; MailAction gets (trial expired, url).</summary>
    public class MailRequestEntity
    {
        public Action<bool, string> MailAction { get; set; }
    }

    /// <summary>Online activation of a licence code.</summary>
    public class OnlineRegisterRequestEntity
    {
        public string LicenseCode { get; set; }

        /// <summary>Shows a dialog: (title, message).</summary>
        public Action<string, string> DialogMessageAction { get; set; }

        /// <summary>Reports that the licence server can't be reached.</summary>
        public Action NewworkAction { get; set; }

        public Action RegisterSuccessAction { get; set; }
    }

    /// <summary>Asks for the machine code of the offline activation page.</summary>
    public class OfflineMachineRequestEntity
    {
        public string LicenseCode { get; set; }

        /// <summary>Shows a dialog: (title, message).</summary>
        public Action<string, string> DialogMessageAction { get; set; }

        public Action<string> MachineCodeAction { get; set; }
    }

    /// <summary>Offline activation with the code the activation page gave.</summary>
    public class OfflineRegisterRequestEntity
    {
        public string LicenseCode { get; set; }

        public string ActivationCode { get; set; }

        /// <summary>Shows a dialog: (title, message).</summary>
        public Action<string, string> DialogMessageAction { get; set; }

        public Action RegisterSuccessAction { get; set; }
    }
}
