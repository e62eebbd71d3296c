using System;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using Genetec.Sdk;
using Genetec.Sdk.Credentials;
using Genetec.Sdk.Entities;
using Telvonex.QRManager;
using Telvonex.QRManager.Services.CardHolder;
using Telvonex.QRManager.Services.Credential;
using Telvonex.QRManager.Tasks.Handler;
using Xunit;

namespace Telvonex.Tests
{
    public class CredentialTests : IDisposable
    {
        private static readonly Guid FortyBitFormat = new Guid("8b19331e-cd61-4664-92ce-8d69839c7a13");
        private readonly Engine engine = new Engine();

        public void Dispose()
        {
            CustomCredentialFormat.DefinedFormats.Clear();
        }

        private Cardholder Visitor(string firstName)
        {
            var cardholder = (Cardholder)engine.CreateEntity(firstName + " Visitor", EntityType.Cardholder);
            cardholder.FirstName = firstName;
            cardholder.LastName = "Visitor";
            return cardholder;
        }

        private CredentialHandler Handler(Cardholder cardholder)
        {
            return new CredentialHandler(cardholder, engine, new VisitorCardholderData(cardholder.Guid, cardholder.FirstName, cardholder.LastName, "visitor@example.com"));
        }

        private Credential LinkedCredential(Cardholder cardholder)
        {
            return (Credential)engine.GetEntity(cardholder.Credentials.Single());
        }

        [Fact]
        public void AddCredentialToEntityLinksANamedQrCredentialInTheQrPartition()
        {
            engine.CreateEntity("Staff badge", EntityType.BadgeTemplate);
            var qrBadge = engine.CreateEntity("Visitor QR badge", EntityType.BadgeTemplate);
            var service = new CSNCredentialService(engine);
            var ann = Visitor("Ann");

            service.AddCredentialToEntity(ann.Guid, "3cff021a");

            var credential = LinkedCredential(ann);
            Assert.Equal("QR_Ann's credential", credential.Name);
            Assert.EndsWith(" 3CFF021A", credential.Format.ToString());
            Assert.Equal(qrBadge.Guid, credential.BadgeTemplate);
            var partition = engine.GetEntities(EntityType.Partition).Single();
            Assert.Equal(31337, partition.LogicalId);
            Assert.Equal(new[] { partition.Guid }, ann.Partitions);
            Assert.Throws<SecurityException>(() => engine.SecurityManager.IsAccessLevelsOnLoggedUserSufficient(partition.Guid));

            var bob = Visitor("Bob");
            service.AddCredentialToEntity(bob.Guid, "1234abcd");

            Assert.Equal(new[] { partition.Guid }, engine.GetEntities(EntityType.Partition).Select(p => p.Guid));
            Assert.Equal(new[] { partition.Guid }, bob.Partitions);
            Assert.True(engine.SecurityManager.IsAccessLevelsOnLoggedUserSufficient(partition.Guid));
        }

        [Fact]
        public void AddCredentialToEntityLeavesNoTransactionOpenWhenItCannotLink()
        {
            var service = new CSNCredentialService(engine);
            var ann = Visitor("Ann");

            service.AddCredentialToEntity(Guid.NewGuid(), "3cff021a");
            Assert.False(engine.TransactionManager.IsTransactionActive);

            Assert.Throws<FormatException>(() => service.AddCredentialToEntity(ann.Guid, "not hex"));
            Assert.False(engine.TransactionManager.IsTransactionActive);
            Assert.Empty(ann.Credentials);
        }

        [Fact]
        public void GeneratedCodesAreEightHexDigitsWithANonZeroLead()
        {
            var service = new CSNCredentialService(engine);

            for (var i = 0; i < 64; i++)
                Assert.Matches("^[1-9a-f][0-9a-f]{7}$", service.GenerateRandomNumberCsn());
        }

        [Fact]
        public void TheFortyBitFormatGivesTenDigitCodesThatAreStoredAndReadBack()
        {
            CustomCredentialFormat.DefinedFormats.Add(FortyBitFormat);
            var ann = Visitor("Ann");

            var handler = Handler(ann);
            handler.AddCredential(ann.Guid);

            Assert.Matches("^[1-9a-f][0-9a-f]{9}$", handler.QRCodeString);
            Assert.IsType<CustomCredentialFormat>(LinkedCredential(ann).Format);
            Assert.Equal(handler.QRCodeString, Handler(ann).QRCodeString);
        }

        [Fact]
        public void AnExistingQrCredentialIsReusedAndOtherCredentialsAreSkipped()
        {
            var ann = Visitor("Ann");
            var badge = (Credential)engine.CreateEntity("Staff card", EntityType.Credential);
            badge.Format = new WiegandCsn32CredentialFormat(0x1111);
            ann.Credentials.Add(badge);
            new CSNCredentialService(engine).AddCredentialToEntity(ann.Guid, "3cff021a");

            var handler = Handler(ann);

            Assert.Equal("3cff021a", handler.QRCodeString);
            Assert.False(handler.NewCredentialCreated);
        }

        [Fact]
        public void AVisitorWithoutQrCredentialGetsANewCodeThatIsReusedOnceAdded()
        {
            var ann = Visitor("Ann");

            var handler = Handler(ann);
            Assert.True(handler.NewCredentialCreated);
            handler.AddCredential(ann.Guid);
            var next = Handler(ann);

            Assert.Equal(handler.QRCodeString, next.QRCodeString);
            Assert.False(next.NewCredentialCreated);
        }

        [Fact]
        public void AFailingActionIsTrackedAndLoggedInsteadOfThrown()
        {
            var writer = new RecordingLogWriter();
            Telvonex.LoggerRegistryConfig.Log.Init(writer);
            var cause = new InvalidOperationException("cause");

            ExceptionHandler.TryCatch(() => throw cause, "opening the window");

            var line = writer.Lines.Take();
            Assert.Contains("opening the window", line.Text);
            Assert.Same(cause, line.Exception);
        }
    }
}
