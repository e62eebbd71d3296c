using Telvonex.QRManager.Services.CardHolder;
using Genetec.Sdk.Entities;

namespace Telvonex.QRManager.Tasks.QRWindow
{
  internal partial class QRWindowManager
  {
    /// <summary>
    /// Reads the picked cardholder; mails are addressed to its Guid.
    /// </summary>
    private void SetCardholderOrVisitorData(Entity entityData)
    {
      var cardholder = (Cardholder)entityData;
      visitorCardholderData = new VisitorCardholderData(cardholder.Guid, cardholder.FirstName, cardholder.LastName, GetEmailAddressFromEntity(entityData), cardholder.AccessStatus);
    }

    private string GetEmailAddressFromEntity(Entity entityData)
    {
      return ((Cardholder)entityData).EmailAddress;
    }
  }
}
