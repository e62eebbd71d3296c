using Genetec.Sdk.Entities;
using System;
using System.Collections.Generic;

namespace Telvonex.QRManager.Tasks.Handler
{
    public partial class CredentialHandler
    {
        /// <summary>
        /// The Guids of the credentials linked to the cardholder.
        /// </summary>
        private IEnumerable<Guid> GetCredentialCollection(Services.CardHolder.VisitorCardholderData visitorCardholderData, Entity entityData)
        {
            return ((Cardholder)entityData).Credentials;
        }
    }
}
