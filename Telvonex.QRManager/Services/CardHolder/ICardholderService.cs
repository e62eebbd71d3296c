using Telvonex.QRManager.Services.CardHolder;
using System.Windows.Media.Imaging;

namespace Telvonex.QRManager.Services.Cardholder
{
    /// <summary>
    /// Interface for an cardholder service.
    /// </summary>
    internal interface ICardholderService
    {
        /// <summary>
        /// Sends an email with all the information of the visitor, including the qr code. 
        /// </summary>
        /// <param name="visitorCardholderData">Data for the visitor cardholder.</param>
        /// <param name="image">The qr code image.</param>
        /// <param name="sendCCMail">Indicates if it should send cc mail.</param>
        void SendEmails(VisitorCardholderData visitorCardholderData, BitmapImage image, bool sendCCMail = false);

        /// <summary>
        /// Activates the visitor cardholder so it can be viewed from the security center client.
        /// </summary>
        /// <param name="visitorCardholderData">Data for the visitor cardholder.</param>
        void ActivateUser(VisitorCardholderData visitorCardholderData);
    }
}
