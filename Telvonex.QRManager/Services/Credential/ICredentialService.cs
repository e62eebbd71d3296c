using System;

namespace Telvonex.QRManager.Services.Credential
{
    /// <summary>
    /// Interface for an credential service.
    /// </summary>
    internal interface ICredentialService<T>
    {
        /// <summary>
        /// Generates a random number CSN (Card serial number), that is unique and not already in the database.
        /// </summary>
        /// <returns>A unique(ish) and random card serial number</returns>
        T GenerateRandomNumberCsn();

        /// <summary>
        /// Adds the given credential(QRCode(99999))  to the cardholder.
        /// </summary>
        /// <param name="cardholderGuid">The cardholder to add the credential to</param>
        /// <param name="credential">The credential to add</param>
        void AddCredentialToEntity(Guid cardholderGuid, T credential);
    }
}
