using Telvonex.QRManager.Options;
using Telvonex.QRManager.Properties;
using Telvonex.QRManager.Services.CardHolder;
using Genetec.Sdk.Entities.AccessControl;
using System.Text.RegularExpressions;

namespace Telvonex.QRManager.Tasks.Handler
{
    /// <summary>
    /// Fills the mail template placeholders from cardholder data; the template is kept in one
    /// static field shared by all callers.
    /// </summary>
    internal class MailHandler
    {
        private static string template = Resources.DefaultTemplate;

        public static string GetMailMessage(VisitorCardholderData visitorCardholderData)
        {
            // A template from the options overrides the current one only when it is non-empty.
            if (!string.IsNullOrEmpty(TelvonexOptionsExtension.GetMailTemplate()))
            {
                template = TelvonexOptionsExtension.GetMailTemplate();
            }
            // Both capitalisations of each placeholder are replaced, e.g. "[firstName]" and
            // "[firstname]".
            template = Regex.Replace(template, @"\[firstName\]", visitorCardholderData.FirstName);
            template = Regex.Replace(template, @"\[lastName\]", visitorCardholderData.LastName);
            template = Regex.Replace(template, @"\[firstname\]", visitorCardholderData.FirstName);
            template = Regex.Replace(template, @"\[lastname\]", visitorCardholderData.LastName);
            // This fills [expirationDate] in the template and returns the whole template, so the
            // result replaces the template rather than being appended.
            template = GetAccessStatus(visitorCardholderData);
            return template;
        }

        internal static void SetNewTemplate(string newTemplate)
        {
            // Replaces the shared template that the next GetMailMessage call starts from unless
            // the options hold a non-empty template.
            template = newTemplate;
        }

        private static string GetAccessStatus(VisitorCardholderData visitorCardholderData)
        {
            // With no access status the placeholder is removed, leaving an empty string where the
            // date would be.
            return (object)visitorCardholderData.AccessStatus == null ? Regex.Replace(template, @"\[expirationDate\]", string.Empty) : Regex.Replace(template, @"\[expirationDate\]", GetExpirationData(visitorCardholderData.AccessStatus));
        }

        private static string GetExpirationData(CardholderAccessStatus accessStatus)
        {
            // Expiration types not listed here produce an empty string.
            return (((AccessStatus)accessStatus).ExpirationType) switch
            {
                ExpirationType.NeverExpires => "Never",
                ExpirationType.ExpiresOnAbsoluteDate => ((AccessStatus)accessStatus).ExpirationDate.ToString(),
                ExpirationType.ExpiresAfterFirstUseWithin => "On first use after " + ((AccessStatus)accessStatus).ExpirationDuration + " days.",
                ExpirationType.ExpiresWhenNotUsedWithin => "When not used after " + ((AccessStatus)accessStatus).ExpirationDuration + " days.",
                _ => string.Empty
            };
        }
    }
}
