namespace Telvonex.QRManager.Options
{
    /// <summary>
    /// Struct that contains all options values retrieved from the settings file.
    /// </summary>
    public struct OptionsValues
    {
        // Email service related settings
        public string ServerAdress;
        /// <summary>
        /// Port is kept as text, so any conversion to a number happens where it is used.
        /// </summary>
        public string ServerPort;
        public string Email;
        public bool UseSSL;
        public bool RequireAuthentication;
        public string Username;
        public string Password;

        // Email mail template content and sending settings
        public string EmailSubject;
        public string EmailText;
        public string CCMail;
        public bool BCCMail;
        public bool SendMailAfterClose;
        /// <summary>
        /// Number of days after which the credential expires; the options slider limits it to 1 to
        /// 30.
        /// </summary>
        public int ExpirationTimeAfterDays;
    }
}
