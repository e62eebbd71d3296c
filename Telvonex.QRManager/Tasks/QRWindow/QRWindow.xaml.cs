/*
 * A draggable window that shows a visitor's QR code and a preview of the mail to send. Its
 * QRWindowManager, built in the constructor, fills the controls. Saving sends the mail when the
 * box is ticked, adds any new credential and closes the window. Edits to the preview replace
 * MailHandler's shared template.
 */
using Telvonex.QRManager.Options;
using Telvonex.QRManager.Tasks.Handler;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using System;
using System.Windows;
using Window = System.Windows.Window;

namespace Telvonex.QRManager.Tasks.QRWindow
{
  public partial class QRWindow : Window
  {
    private readonly QRWindowManager qrWindowManager;

    public QRWindow(Entity entityData, IEngine engine, Point position = default)
    {
      InitializeComponent();
      // The manager is created after InitializeComponent and before the image is set, because it
      // uses the named controls and supplies the image.
      qrWindowManager = new QRWindowManager(this, entityData, engine);
      SetupWindowProperties(position);
      SetupPropertyListeners();
    }

    private void SetupPropertyListeners()
    {
      // Each change to PreviewTemplate ends up in PropertyListener_PropertyChanged.
      var propertyListener = new PropertyListener();
      propertyListener.AddProperty(PreviewTemplate);
      propertyListener.PropertyChanged += new EventHandler(PropertyListener_PropertyChanged);
    }

    private void SetupWindowProperties(Point position)
    {
      QRImage.Source = qrWindowManager.GetQrImage();
      Left = position.X;
      // Places the window's bottom edge at the given point: with Y at 800 and Height at 300, Top
      // becomes 500.
      Top = position.Y - Height;
    }

    internal void MainDockPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
      {
        this.DragMove();
      }
    }

    internal void PropertyListener_PropertyChanged(object sender, EventArgs e)
    {
      MailHandler.SetNewTemplate(PreviewTemplate.Text);
    }

    private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
    {
      ExceptionHandler.TryCatch(Close, "");
    }

    private void ButtonSave_OnClick(object sender, RoutedEventArgs e)
    {
      ExceptionHandler.TryCatch(SendEmailAndAddCredential, "Native Genetec SendEmail failed when saved");
    }

    private void SendEmailAndAddCredential()
    {
      // A null IsChecked is treated as unchecked. The credential step below runs either way, and
      // it comes after the mail so its closing text can extend the mail text.
      if (CheckBoxSendEmail.IsChecked.HasValue)
      {
        if (CheckBoxSendEmail.IsChecked.Value)
        {
          qrWindowManager.SetupAndSendEmail(TelvonexOptionsExtension.GetCCMail());
        }
      }
      qrWindowManager.AddIfNewCredentialAndShowClosingInfo();
      ButtonOK.IsEnabled = false;
      this.Close();
    }

    private void ButtonCopyClipboard_Click(object sender, RoutedEventArgs e)
    {
      ExceptionHandler.TryCatch(qrWindowManager.SetClipboardImage, "ButtonCopyClipboard clicked");
    }
  }
}
