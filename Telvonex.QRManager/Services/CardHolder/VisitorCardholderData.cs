/*
 * Carries a visitor cardholder's Guid, name, email address and optional access status between the
 * services that mail, credential and activate that visitor. Every property can be set; the
 * constructor does not set EntityType, so it keeps its default value until someone assigns it.
 */
using System;
using Genetec.Sdk;
using Genetec.Sdk.Entities.AccessControl;

namespace Telvonex.QRManager.Services.CardHolder
{
    public class VisitorCardholderData
    {
        public VisitorCardholderData(Guid cardholderGuid, string firstName, string lastName, string emailAddress, CardholderAccessStatus accessStatus = null)
        {
            Guid = cardholderGuid;
            FirstName = firstName;
            LastName = lastName;
            Email = emailAddress;
            AccessStatus = accessStatus;
        }

        public Guid Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public CardholderAccessStatus AccessStatus { get; set; }
        public EntityType EntityType { get; set; }


    }
}
