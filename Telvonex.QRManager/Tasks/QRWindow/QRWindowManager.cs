/*
 * Drives the QR window for one entity. It builds the visitor data, the credential handler and the
 * cardholder service, then sets up and sizes the window. On saving it sends mail, adds a new
 * credential and shows a short notice. textToShowOnOk collects what happened across those calls
 * and ends up in the notice.
 */
using Telvonex.ApplicationTracking;
using Telvonex.QRManager.Options;
using Telvonex.QRManager.Services.CardHolder;
using Telvonex.QRManager.Services.Cardholder;
using Telvonex.QRManager.Tasks.Handler;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telvonex.QRManager.Tasks.QRWindow
{
  internal partial class QRWindowManager
  {
    private readonly Handler.CredentialHandler credentialHandler;
    private readonly ICardholderService cardholderService;
    private VisitorCardholderData visitorCardholderData;
    /// <summary>
    /// Stays null until a mail is sent or a credential is added; AddCredentialsAddedText shows how
    /// the two parts join.
    /// </summary>
    private string textToShowOnOk;

    public QRWindowManager(QRWindow qrWindow, Entity entityData, IEngine engine)
    {
      // This must run first, because it sets visitorCardholderData, which the credential handler
      // and the window setup read.
      SetCardholderOrVisitorData(entityData);
      credentialHandler = new Handler.CredentialHandler(entityData, engine, visitorCardholderData);
      cardholderService = new CardholderService(engine);
      SetupWindowProperties(qrWindow, entityData);
      ShowSlimWindow(qrWindow);
    }

    public BitmapImage GetQrImage()
    {
      return credentialHandler.GetQRImage();
    }

    /// <summary>
    /// Shows a balloon tip that notifies if a credential was created or an email was successfully sent.
    /// </summary>
    public void ShowClosingInformation()
    {
      if (!string.IsNullOrEmpty(textToShowOnOk))
      {
        // The notice appears at the mouse position and closes after four seconds; with no text
        // nothing is shown.
        var notifyWindow = new NotificationWindow(new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y), TimeSpan.FromSeconds(4));
        notifyWindow.SetText(textToShowOnOk, false);
        notifyWindow.Show();
      }
    }

    public bool EmailFormatAccepted(string email)
    {
      var regex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");
      return !string.IsNullOrEmpty(email) && regex.IsMatch(email);
    }

    public void SetClipboardImage()
    {
      System.Windows.Clipboard.SetImage(credentialHandler.GetQRImage());
      TrackerFactory.Instance.TrackEvent("QR image copied to clipboard");
    }

    public void SetupAndSendEmail(string ccMail)
    {
      var bitmapImage = credentialHandler.GetQRImage();
      textToShowOnOk = $"Mail sent to {visitorCardholderData.Email}";
      cardholderService.ActivateUser(visitorCardholderData);
      // Only whether the CC address is well formed is passed on, not the address itself. The
      // notice text is already set before activation and sending.
      cardholderService.SendEmails(visitorCardholderData, bitmapImage, EmailFormatAccepted(ccMail));
    }

    public void AddIfNewCredentialAndShowClosingInfo()
    {
      if (credentialHandler.NewCredentialCreated)
      {
        credentialHandler.AddCredential(visitorCardholderData.Guid);
        AddCredentialsAddedText();
      }
      ShowClosingInformation();
    }

    /// <summary>
    /// After a mail, "Mail sent to x" becomes "Mail sent to x and QR credentials added". With no
    /// mail the text is " QR credentials added", with a leading space.
    /// </summary>
    private void AddCredentialsAddedText()
    {
      if (!string.IsNullOrEmpty(textToShowOnOk))
      {
        textToShowOnOk += " and";
      }
      textToShowOnOk += " QR credentials added";
    }

    private void SetupWindowProperties(QRWindow qrWindow, Entity entityData)
    {
      qrWindow.Topmost = true;
      qrWindow.MainDockPanel.MouseDown += qrWindow.MainDockPanel_MouseDown;
      // Ticked only when the options ask for mail after closing and the entity's email address
      // passes the format check.
      qrWindow.CheckBoxSendEmail.IsChecked = TelvonexOptionsExtension.GetSendMailAfterClose() && EmailFormatAccepted(GetEmailAddressFromEntity(entityData));
      qrWindow.PreviewTemplate.Text = MailHandler.GetMailMessage(visitorCardholderData);
      qrWindow.PreviewTemplate.IsEnabled = true;
    }

    private void ShowSlimWindow(QRWindow qrWindow)
    {
      // A valid visitor email shows the mail preview and checkbox at width 495; otherwise both
      // collapse and the window is 205 wide.
      if (EmailFormatAccepted(visitorCardholderData.Email))
      {
        SetWindow(qrWindow, Visibility.Visible, 495);
      }
      else
      {
        SetWindow(qrWindow, Visibility.Collapsed, 205);
      }
    }

    private void SetWindow(QRWindow qrWindow, Visibility visibility, int width)
    {

      qrWindow.EmailTemplate.Visibility = visibility;
      qrWindow.CheckBoxSendEmail.Visibility = visibility;
      qrWindow.MainWindow.Width = width;
    }
  }
}
