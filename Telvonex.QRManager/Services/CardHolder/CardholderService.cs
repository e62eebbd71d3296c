/*
 * Emails a visitor their QR code through the SDK's action manager and activates the visitor's
 * cardholder. SendEmails encodes the image once as a PNG attachment, then builds Email objects
 * whose recipients are entity Guids. A copy for the configured CC address goes through a temporary
 * cardholder entity: its email address is set to that address, and it is deleted after sending.
 * Depending on the BCC setting, the copy is either a separate message quoting the visitor mail or
 * an extra recipient on the visitor mail. Every SendEmail call is wrapped in
 * ExceptionHandler.TryCatch, so a failed send is tracked and later steps still run.
 */
using Telvonex.QRManager.Options;
using Telvonex.QRManager.Services.Cardholder;
using Telvonex.QRManager.Tasks.Handler;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Entities.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Telvonex.QRManager.Services.CardHolder
{
    class CardholderService : ICardholderService
    {
        /// <summary>
        /// The constructor casts the given IEngine to Engine, so any other IEngine implementation
        /// makes the constructor throw InvalidCastException.
        /// </summary>
        readonly Engine sdkEngine;

        public CardholderService(IEngine engine)
        {
            sdkEngine = (Engine)engine;
        }

        #region Send emails
        /// <summary>
        /// Sends email to visitor and, if requested, a cc mail to the configured address
        /// </summary>
        /// <param name="visitorCardholderData"></param>
        /// <param name="image"></param>
        /// <param name="sendCCMail"></param>
        public void SendEmails(VisitorCardholderData visitorCardholderData, BitmapImage image, bool sendCCMail = false)
        {

            // Encoding runs outside TryCatch, so an image that cannot be encoded throws before any
            // mail is sent; the one attachment is shared by every message built below.
            EmailAttachment attachment = CreateEmailAttachment(image);
            if (sendCCMail)
            {
                // Recipients are entity Guids, so the CC address needs a cardholder to carry it;
                // if the created entity is no Cardholder, the as-cast gives null and only the
                // visitor mail goes out.
                Genetec.Sdk.Entities.Cardholder cardholder = sdkEngine.CreateEntity("ccmail", EntityType.Cardholder) as Genetec.Sdk.Entities.Cardholder;

                // With BCC on, the visitor mail lists only the visitor, and the CC address gets
                // its own message that quotes it.
                if (TelvonexOptionsExtension.GetBCCSetting())
                {
                    SendBCCMail(visitorCardholderData, attachment, cardholder);
                    ExceptionHandler.TryCatch(() =>
                    {
                        sdkEngine.ActionManager.SendEmail(GetCustomEmail(visitorCardholderData, attachment));
                    });
                }
                else
                {
                    ExceptionHandler.TryCatch(() =>
                    {
                        sdkEngine.ActionManager.SendEmail(GetCustomEmail(visitorCardholderData, attachment, cardholder));
                    });
                }

                // Deletion runs even when the sends failed, because TryCatch swallows their
                // exceptions; each call therefore starts with a fresh temporary cardholder.
                if (cardholder != null)
                {
                    sdkEngine.DeleteEntity(cardholder.Guid);
                }
            }
            else
            {
                ExceptionHandler.TryCatch(() =>
                {
                    sdkEngine.ActionManager.SendEmail(GetCustomEmail(visitorCardholderData, attachment));
                });
            }
        }

        /// <summary>
        /// Sends the CC address a separate message with a fixed subject, the visitor mail's text
        /// and the same attachment; does nothing when the temporary cardholder is null.
        /// </summary>
        private void SendBCCMail(VisitorCardholderData visitorCardholderData, EmailAttachment attachment, Genetec.Sdk.Entities.Cardholder cardholder)
        {
            List<Guid> recepients = new List<Guid>();
            if (cardholder != null)
            {
                recepients.Add(cardholder.Guid);
                // The address must be set on the entity before sending, since the message only
                // names the entity's Guid.
                cardholder.EmailAddress = TelvonexOptionsExtension.GetCCMail();
                List<EmailAttachment> attachments = new List<EmailAttachment>();
                attachments.Add(attachment);

                ExceptionHandler.TryCatch(() =>
                {
                    sdkEngine.ActionManager.SendEmail(CreateEmail("Mail sent to visitor", GetBCCMessageText(visitorCardholderData), attachments, recepients));
                });
            }
        }

        private string GetBCCMessageText(VisitorCardholderData visitorCardholderData)
        {
            // The body is a line naming the visitor's address, an empty line, and then the exact
            // text the visitor receives.
            return "The following was sent to " + visitorCardholderData.Email + Environment.NewLine + Environment.NewLine + MailHandler.GetMailMessage(visitorCardholderData);
        }

        /// <summary>
        /// Renders the bitmap to PNG bytes in memory and wraps them as an attachment named
        /// QRCode.png.
        /// </summary>
        private EmailAttachment CreateEmailAttachment(BitmapImage image)
        {
            byte[] pngBitmapData;
            var bitmapEncoder = new PngBitmapEncoder();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(image));
            using (var bitmapStream = new MemoryStream())
            {
                bitmapEncoder.Save(bitmapStream);
                // ToArray copies the encoded bytes out before the using block disposes the stream.
                pngBitmapData = bitmapStream.ToArray();
            }
            return new EmailAttachment("QRCode.png", pngBitmapData);
        }

        /// <summary>
        /// Get Email with specified attachment, recepient and recepient of cc mail
        /// </summary>
        /// <param name="visitorCardholderData"></param>
        /// <param name="attachment"></param>
        /// <param name="cardholder"></param>
        /// <returns></returns>
        private Genetec.Sdk.Entities.Utilities.Email GetCustomEmail(VisitorCardholderData visitorCardholderData, EmailAttachment attachment, Genetec.Sdk.Entities.Cardholder cardholder = null)
        {
            List<EmailAttachment> attachments = new List<EmailAttachment>();
            attachments.Add(attachment);
            List<Guid> recepients = new List<Guid>();
            recepients.Add(visitorCardholderData.Guid);
            // With a null cardholder the visitor is the only recipient; otherwise the CC entity is
            // added after the visitor.
            AddCCMailToRecipients(cardholder, recepients);

            return CreateEmail(TelvonexOptionsExtension.GetMailSubject(), MailHandler.GetMailMessage(visitorCardholderData), attachments, recepients);
        }

        private Genetec.Sdk.Entities.Utilities.Email CreateEmail(string subject, string message, List<EmailAttachment> attachments, List<Guid> recipients)
        {
            return new Genetec.Sdk.Entities.Utilities.Email
            {
                Subject = subject,
                Message = message,
                Attachments = attachments,
                Recipients = recipients
            };
        }

        /// <summary>
        /// Sets the CC address on the entity before adding its Guid, so the mail reaches that
        /// address when it is sent.
        /// </summary>
        private void AddCCMailToRecipients(Genetec.Sdk.Entities.Cardholder cardholder, List<Guid> recipients)
        {
            if (cardholder != null)
            {
                cardholder.EmailAddress = TelvonexOptionsExtension.GetCCMail();
                recipients.Add(cardholder.Guid);
            }
        }
        #endregion

        /// <summary>
        /// Activates the cardholder with the visitor's Guid until the configured number of days
        /// after now.
        /// </summary>
        public void ActivateUser(VisitorCardholderData visitorCardholderData)
        {
            // Only acts when the Guid resolves to a Cardholder; any other entity or an unknown
            // Guid leaves everything unchanged.
            if (sdkEngine.GetEntity(visitorCardholderData.Guid) is Genetec.Sdk.Entities.Cardholder cardholder)
            {
                cardholder.AccessStatus.State = CardholderState.Active;
                cardholder.AccessStatus.ExpirationType = Genetec.Sdk.Entities.AccessControl.ExpirationType.ExpiresOnAbsoluteDate;
                // Expiry is counted from the local time of the call: with a setting of 30 days, a
                // visitor activated now expires 30 days from now.
                cardholder.AccessStatus.ExpirationDate = DateTime.Now.AddDays(TelvonexOptionsExtension.GetExpirationTimeAfterActivation());
            }
        }
    }
}
