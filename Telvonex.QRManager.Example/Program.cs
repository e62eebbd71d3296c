using System;
using System.Linq;
using System.Windows;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;
using Genetec.Sdk.Workspace.Components.CardholderFieldsExtractor;
using Telvonex.QRManager.Tasks.QRWindow;

namespace Telvonex.QRManager.Example
{
    /// <summary>
    /// Does the client's part: loads the module into a Security Desk workspace over the stand-in
    /// engine, picks the extractor for one visitor, then opens the options dialog.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Telvonex.QRManager.Example.exe <first name> <last name> <e-mail>");
                return 2;
            }

            var engine = new Engine();
            engine.LoggedUser.IsAdministrator = true;
            var visitor = (Cardholder)engine.CreateEntity(args[0] + " " + args[1], EntityType.Cardholder);
            visitor.FirstName = args[0];
            visitor.LastName = args[1];
            visitor.EmailAddress = args[2];

            var mainWindow = new Window { Title = "Security Desk", Width = 900, Height = 600 };
            mainWindow.Show();
            var workspace = new Workspace(engine, ApplicationType.SecurityDesk, mainWindow);
            var module = new CredentialHandler();
            module.Initialize(workspace);
            module.Load();

            var extractor = workspace.Components.Registered.OfType<CardholderFieldsExtractor>().Single();
            extractor.GetFields(new CardholderFieldsExtractorData(visitor.Guid));

            foreach (var sent in engine.ActionManager.SentEmails)
                Console.WriteLine($"Mail \"{sent.Email.Subject}\" to {string.Join(", ", sent.Addresses)} with {sent.Email.Attachments.Count} attachment(s)");
            foreach (var credentialGuid in visitor.Credentials)
            {
                var credential = (Credential)engine.GetEntity(credentialGuid);
                Console.WriteLine($"Credential {credential.Name}: {credential.Format}");
            }

            workspace.Options.ShowDialog();
            module.Unload();
            mainWindow.Close();
            return 0;
        }
    }
}
