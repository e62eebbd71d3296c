/*
 * Picks the QR value a visitor gets and renders it as an image. The constructor checks the
 * visitor's credentials in order and reuses the value of the first one named with the "QR_"
 * prefix. If none matches, it has CSNCredentialService generate a new random value and sets
 * NewCredentialCreated. AddCredential later stores QRCodeString as a credential on a cardholder,
 * and GetQRImage encodes that same string.
 */
using Telvonex.QRManager.Services.Credential;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using QRCoder;
using System;
using System.Windows.Media.Imaging;

namespace Telvonex.QRManager.Tasks.Handler
{
    public partial class CredentialHandler
    {
        readonly ICredentialService<string> credentialService;

        public CredentialHandler(Entity entityData, IEngine engine, Services.CardHolder.VisitorCardholderData visitorCardholderData)
        {
            credentialService = new CSNCredentialService(engine);
            SetQRCodeOrGenerateNew(entityData, engine, visitorCardholderData);
        }

        public string QRCodeString { get; set; }
        /// <summary>
        /// True only after a value was generated here; SetQRCode resets it to false when an
        /// existing credential is reused.
        /// </summary>
        internal bool NewCredentialCreated { get; set; }

        public void CreateNewGeneratedCredential()
        {
            QRCodeString = credentialService.GenerateRandomNumberCsn();
            NewCredentialCreated = true;
        }

        public void AddCredential(Guid entityGuid)
        {
            credentialService.AddCredentialToEntity(entityGuid, QRCodeString);
        }

        public void SetQRCode(string qrWiegandCode)
        {
            QRCodeString = qrWiegandCode;
            NewCredentialCreated = false;
        }

        public BitmapImage GetQRImage()
        {
            return GenerateQRImage(QRCodeString);
        }

        private void SetQRCodeOrGenerateNew(Entity entityData, IEngine engine, Services.CardHolder.VisitorCardholderData visitorCardholderData)
        {
            foreach (Guid cred in GetCredentialCollection(visitorCardholderData, entityData))
            {
                string qrCode = GetIfQrCode(engine, cred);
                if(!String.IsNullOrEmpty(qrCode))
                {
                    SetQRCode(qrCode);
                    return;
                }
            }

            CreateNewGeneratedCredential();
        }

        private BitmapImage GenerateQRImage(string qrCodeData)
        {
            using QRCodeGenerator qrGenerator = new QRCodeGenerator();
            using QRCodeData qrCodeDataGenerated = qrGenerator.CreateQrCode(qrCodeData, QRCodeGenerator.ECCLevel.Q);
            using var qrCode = new QRCode(qrCodeDataGenerated);
            // 20 is the pixel size of each QR module, so the bitmap grows with the amount of data;
            // ECC level Q trades capacity for better recovery from damaged codes.
            using var graphic = qrCode.GetGraphic(20);
            
            return BitmapConvertor.GetConvertedBitmap(graphic);
        }

        private string GetIfQrCode(IEngine engine, Guid credential)
        {
            string result = null;
            Genetec.Sdk.Entities.Credential genetecCredential = (Genetec.Sdk.Entities.Credential)engine.EntityManager.GetEntity(credential);

            if (genetecCredential.Name.StartsWith("QR_"))
            {
                // Keeps the text after the last space of the format's string form, lowercased; a
                // format ending in "1A2B3C4D" yields "1a2b3c4d", the same lowercase hex form the
                // generator produces.
                result = genetecCredential.Format.ToString().Substring(genetecCredential.Format.ToString().LastIndexOf(' ') + 1).ToLower();
            }
            return result;
        }
    }
}
