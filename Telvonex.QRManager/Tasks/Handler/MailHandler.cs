/*
 * Fills in a mail body for one visitor by replacing placeholders in a shared static template.
 * GetMailMessage first takes the template from the options whenever that one is non-empty. A
 * template set through SetNewTemplate is therefore used only while the options template is empty.
 * Names are inserted first, then the expiry text from the visitor's access status.
 */
using Telvonex.QRManager.Options;
using Telvonex.QRManager.Properties;
using Telvonex.QRManager.Services.CardHolder;
using Genetec.Sdk.Entities.AccessControl;
using System.Text.RegularExpressions;

namespace Telvonex.QRManager.Tasks.Handler
{
    internal class MailHandler
    {
        /// <summary>
        /// Starts as the built-in default and is shared by every caller.
        /// </summary>
        private static string template = Resources.DefaultTemplate;

        public static string GetMailMessage(VisitorCardholderData visitorCardholderData)
        {
            if (!string.IsNullOrEmpty(TelvonexOptionsExtension.GetMailTemplate()))
            {
                template = TelvonexOptionsExtension.GetMailTemplate();
            }
            // Both capitalisations of each placeholder are replaced, e.g. "[firstName]" and
            // "[firstname]". The message is filled in a copy, so the shared template keeps its
            // placeholders for the next visitor.
            var message = Regex.Replace(template, @"\[firstName\]", visitorCardholderData.FirstName);
            message = Regex.Replace(message, @"\[lastName\]", visitorCardholderData.LastName);
            message = Regex.Replace(message, @"\[firstname\]", visitorCardholderData.FirstName);
            message = Regex.Replace(message, @"\[lastname\]", visitorCardholderData.LastName);
            // This fills [expirationDate] in the message and returns the whole message.
            return GetAccessStatus(message, visitorCardholderData);
        }

        internal static void SetNewTemplate(string newTemplate)
        {
            template = newTemplate;
        }

        /// <summary>
        /// With no access status the placeholder is removed and nothing takes its place.
        /// </summary>
        private static string GetAccessStatus(string message, VisitorCardholderData visitorCardholderData)
        {
            return visitorCardholderData.AccessStatus == null ? Regex.Replace(message, @"\[expirationDate\]", string.Empty) : Regex.Replace(message, @"\[expirationDate\]", GetExpirationData(visitorCardholderData.AccessStatus));
        }

        /// <summary>
        /// Example: ExpiresAfterFirstUseWithin with a duration of 3 gives "On first use after 3
        /// days.". An absolute date uses the date's default ToString, and any other type gives an
        /// empty string.
        /// </summary>
        private static string GetExpirationData(CardholderAccessStatus accessStatus)
        {
            return accessStatus.ExpirationType switch
            {
                ExpirationType.NeverExpires => "Never",
                ExpirationType.ExpiresOnAbsoluteDate => accessStatus.ExpirationDate.ToString(),
                ExpirationType.ExpiresAfterFirstUseWithin => "On first use after " + accessStatus.ExpirationDuration + " days.",
                ExpirationType.ExpiresWhenNotUsedWithin => "When not used after " + accessStatus.ExpirationDuration + " days.",
                _ => string.Empty
            };
        }
    }
}
