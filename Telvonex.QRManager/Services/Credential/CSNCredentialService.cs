using Genetec.Sdk;
using Genetec.Sdk.Credentials;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using Telvonex.LoggerRegistryConfig;
using Telvonex.ApplicationTracking;

namespace Telvonex.QRManager.Services.Credential
{
    internal class CSNCredentialService : ICredentialService<string>
    {
        private readonly Genetec.Sdk.IEngine sdkEngine;

        public CSNCredentialService(Genetec.Sdk.IEngine engine)
        {
            sdkEngine = engine;
        }

        /// <summary>
        ///     Get Partition Guid
        /// </summary>
        /// <returns></returns>
        public Guid GetPartitionGuid()
        {
            try
            {
                foreach (var partition in sdkEngine.GetEntities(EntityType.Partition))
                {
                    if(partition.LogicalId.HasValue)
                    {
                        // The dedicated partition is found only by this logical ID. The first
                        // match is reused, and the logged user is given access to it.
                        if(partition.LogicalId.Value == 31337)
                        {
                            CheckIfLoggedUserHasAccessAndAddIt(partition);
                            return partition.Guid;
                        }
                    }
                }

                // Create a custom partition, if it doesn't exist
                var newPartition = sdkEngine.CreateEntity("QRPartition", EntityType.Partition);
                // Must match the ID searched above, so later calls reuse this partition instead of
                // creating another one.
                newPartition.LogicalId = 31337;
                return newPartition.Guid;
            }
            catch (SdkException ex)
            {
                Log.Error("Could not setup custom partition", ex);
            }
            // On an SdkException the caller gets Guid.Empty. InsertCardholderInPartition then
            // skips the insertion, and the credential is still added.
            return Guid.Empty;
        }

        /// <summary>
        ///     Adds a CSN credential to a cardholder with the given guid
        /// </summary>
        /// <param name="cardholderGuid"></param>
        /// <param name="credential"></param>
        public void AddCredentialToEntity(Guid cardholderGuid, string credential)
        {
            // Credential creation, badge assignment, partition insertion and linking are grouped
            // in one transaction that is committed after the credential is linked, and rolled
            // back when the guid is no cardholder or a step throws.
            sdkEngine.TransactionManager.CreateTransaction();
            try
            {
                if (sdkEngine.GetEntity(cardholderGuid) is Genetec.Sdk.Entities.Cardholder cardholder)
                {
                    // Create credential
                    var csnWiegandCredential = CreateCSNCredential(cardholder.FirstName, credential);

                    // Add custom badge, if available
                    GetCustomBadgeIfAvailable(csnWiegandCredential);
                    
                    // Insert credential in a custom partition
                    InsertCardholderInPartition(GetPartitionGuid(), cardholder);

                    // Link Credential with Cardholder object
                    cardholder.Credentials.Add(csnWiegandCredential);
                    sdkEngine.TransactionManager.CommitTransaction();
                }
            }
            finally
            {
                if (sdkEngine.TransactionManager.IsTransactionActive)
                    sdkEngine.TransactionManager.RollbackTransaction();
            }
        }

        /// <summary>
        ///     Generates a new CSN credential
        /// </summary>
        /// <returns></returns>
        public string GenerateRandomNumberCsn()
        {
            using var randomNumber = new RNGCryptoServiceProvider();

            // NB: Standard 32 bit Wiegand we need a 4 byte array, with 40 bit we need a 5 byte array
            byte[] tempstore;

            var result = string.Empty;
            // Retries while the first hex digit is 0. Every result keeps its full 8 or 10 digits
            // with a non-zero lead, and about 1 draw in 16 is repeated.
            do
            {
                // The format check runs again on each retry. 4 bytes give 8 hex digits (32 bit)
                // and 5 bytes give 10 hex digits (40 bit).
                if (FortyBitCredentialExists())
                {
                    Log.Debug("Use 40 bit credential");
                    tempstore = new byte[5];
                }
                else
                {
                    Log.Debug("Use standard 32 bit credential");
                    tempstore = new byte[4];
                }
                randomNumber.GetBytes(tempstore);

                // create hex string
                result = string.Empty;
                // Bytes are written last to first as two lowercase hex digits each, e.g.
                // {0x1A,0x02,0xFF,0x3C} gives "3cff021a".
                for (var i = tempstore.Length; i > 0; i--)
                    result += Convert.ToString(tempstore[i - 1], 16).PadLeft(2, '0');

                // retry on leading 0
                if (result[0] == '0') Log.Debug("Starts with 0");

            } while (result[0] == '0');
            return result;
        }

        /// <summary>
        /// Checks if the logged user has access to partition. if not, add him to the access list of the partition
        /// </summary>
        /// <param name="partitionEntity"></param>
        private void CheckIfLoggedUserHasAccessAndAddIt(Entity partitionEntity)
        {
            try
            {
                // Access is added only when this check throws a SecurityException. Any other
                // outcome leaves the partition's access list unchanged.
                sdkEngine.SecurityManager.IsAccessLevelsOnLoggedUserSufficient(partitionEntity.Guid);
            }
            catch (SecurityException)
            {
                (partitionEntity as Genetec.Sdk.Entities.Partition)?.AddUserAccess(sdkEngine.LoggedUser.Guid);
            }
        }

        /// <summary>
        /// Try to get the Credential format
        /// </summary>
        /// <param name="guidToGet"></param>
        /// <param name="credentialCode"></param>
        /// <returns></returns>
        private CustomCredentialFormat GetCustomCredentialFormat(Guid guidToGet, string credentialCode)
        {
            try
            {
                // Any exception from building the custom format becomes null, which callers read
                // as "custom format not usable".
                return new CustomCredentialFormat(guidToGet, new Dictionary<string, string>
                {
                    {"CardNumber", credentialCode}
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Inserts cardholder within partition
        /// </summary>
        /// <param name="partitionGuid"></param>
        /// <param name="cardholder"></param>
        private void InsertCardholderInPartition(Guid partitionGuid, Genetec.Sdk.Entities.Cardholder cardholder)
        {
            if (partitionGuid != Guid.Empty)
            {
                ((PartitionSupportEntity)cardholder).InsertIntoPartition( partitionGuid);
            }
        }

        /// <summary>
        /// Sets Custom Badgetemplate, if Report Type called QR available
        /// </summary>
        /// <param name="genetecCredential"></param>
        private void GetCustomBadgeIfAvailable(Genetec.Sdk.Entities.Credential genetecCredential)
        { 
            // Applies the first badge template whose name contains "qr" in the order the query
            // returns. With no match the credential keeps its default badge.
            if (sdkEngine.ReportManager.CreateReportQuery(ReportType.EntityConfiguration) is EntityConfigurationQuery entityQuery)
            {
                entityQuery.EntityTypeFilter.Add(EntityType.BadgeTemplate,new byte[]{});
                entityQuery.Name = "qr";
                entityQuery.NameSearchMode = StringSearchMode.Contains;
                // Query Results
                QueryCompletedEventArgs args = entityQuery.Query();

                // Parse Query Results
                if (args.Success && args.Data.Rows.Count > 0)
                {
                    foreach (var row in args.Data.Rows)
                    {
                        // Expects the entity guid in the first column of each result row.
                        var guid = (Guid)(((System.Data.DataRow) row).ItemArray)[0];
                        genetecCredential.BadgeTemplate = guid;
                        TrackerFactory.Instance.TrackEvent("User used custom QR badge");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if credential with 40 bit exists
        /// </summary>
        /// <returns></returns>
        private bool FortyBitCredentialExists()
        {
            // Probes the custom format with a fixed sample number. The guid must stay the same as
            // the one in CreateCSNCredential.
            return GetCustomCredentialFormat(new Guid("8b19331e-cd61-4664-92ce-8d69839c7a13"), "3FFFFFFFFF") != null;
        }

        /// <summary>
        /// Creates a wiegand csn 32 bit credential or a custom credential
        /// </summary>
        /// <param name="cardHolderName"></param>
        /// <param name="credentialCode"></param>
        /// <returns></returns>
        private Genetec.Sdk.Entities.Credential CreateCSNCredential(string cardHolderName, string credentialCode)
        {
            var format = GetCustomCredentialFormat(new Guid("8b19331e-cd61-4664-92ce-8d69839c7a13"), credentialCode);
            
            if (format == null)
            {
                // Fallback when the custom format cannot be built. The code is parsed as base 16,
                // e.g. "3cff021a" becomes 1023345178. Non-hex text throws a FormatException.
                format = new WiegandCsn32CredentialFormat(Convert.ToInt64(credentialCode, 16));
            }

            // CredentialHandler.GetIfQrCode recognises existing QR credentials by this "QR_"
            // prefix, so the two must stay in sync. A null first name gives "QR_'s credential".
            var credName = string.Format(CultureInfo.InvariantCulture, "QR_{0}'s credential", cardHolderName);
            var csnWiegandCredential = sdkEngine.CreateEntity(credName, EntityType.Credential) as
                Genetec.Sdk.Entities.Credential;
            csnWiegandCredential.Format = format;

            return csnWiegandCredential;
        }
    }
}
