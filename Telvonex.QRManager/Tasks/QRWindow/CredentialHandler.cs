/*
 * A workspace module that does its setup only in Security Desk, with each step run through
 * ExceptionHandler. It initialises logging and tracking, then creates, initialises and registers
 * the QR credentials extractor. After that it registers the options extension. Unload unregisters
 * the extractor.
 */
using Telvonex.QRManager.Modules;
using Telvonex.QRManager.Options;
using Telvonex.QRManager.Tasks.Handler;
using Genetec.Sdk.Workspace.Components;
using Genetec.Sdk.Workspace.Modules;

namespace Telvonex.QRManager.Tasks.QRWindow
{
  public sealed class CredentialHandler : Module
  {
    private readonly LoggingHandler loggingHandler = new LoggingHandler();
    private QRCredentialsExtractor qrCredentialsExtractor;
    private TelvonexOptionsExtension telvonexOptionsExtension;

    public override void Load()
    {
      if (Workspace.ApplicationType == Genetec.Sdk.ApplicationType.SecurityDesk)
      {
        ExceptionHandler.TryCatch(StartAndRegisterExtractor, "QRCredentialsExtractor Initiated");
        RegisterOptionsExtension();
      }
    }

    public override void Unload()
    {
      Workspace.Components.Unregister(qrCredentialsExtractor);
    }

    private void StartAndRegisterExtractor()
    {
      // Logging and tracking are set up before the extractor is built, so they are already in
      // place during its construction.
      loggingHandler.Init();
      qrCredentialsExtractor = new QRCredentialsExtractor(Workspace.Sdk);
      qrCredentialsExtractor.Initialize(Workspace);
      Workspace.Components.Register(qrCredentialsExtractor);
    }

    private void RegisterOptionsExtension()
    {
      ExceptionHandler.TryCatchLog(SetupOptionExtension, "Failed to initialize Options extension");
    }

    private void SetupOptionExtension()
    {
      telvonexOptionsExtension = new TelvonexOptionsExtension();
      // The extension is initialised with the workspace before it is registered with the workspace
      // options.
      telvonexOptionsExtension.Initialize(Workspace);
      Workspace.Options.Register(telvonexOptionsExtension);
    }
  }
}
