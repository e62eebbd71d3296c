/*
 * Exposes the mail template and sending options as dependency properties that the page view binds
 * to. Load copies values from the owning extension into these properties and enables admin-only
 * controls according to the logged user. Save writes them back to the extension. Every property
 * change calls OnModified through a shared callback, and Validate accepts any input.
 */
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;
using Genetec.Sdk.Workspace.Options;
using System.Windows;
namespace Telvonex.QRManager.Options
{
    public class TelvonexOptionsPage : OptionPage
    {
        /// <summary>
        /// Owning extension, used as the source in Load and the target in Save for every option
        /// value.
        /// </summary>
        private readonly TelvonexOptionsExtension extension;
        private readonly TelvonexOptionsPageView telvonexOptionsPageView;
        #region Editable bindings

        public string MailSubject
        {
            get => (string) GetValue(EditMailSubject);
            set => SetValue(EditMailSubject, value);
        }

        /// <summary>
        /// The registered name differs from the MailSubject wrapper name; each property below
        /// follows the same pattern with its own registered name.
        /// </summary>
        public static readonly DependencyProperty EditMailSubject = DependencyProperty.Register(
            "TextBoxMailSubjectBind", typeof(string), typeof(TelvonexOptionsPage), new PropertyMetadata(string.Empty, OnPropertiesChanged));

        public string MailForm
        {
            get => (string) GetValue(EditMailForm);
            set => SetValue(EditMailForm, value);
        }

        public static readonly DependencyProperty EditMailForm = DependencyProperty.Register(
            "TextBoxMailFormBind", typeof(string), typeof(TelvonexOptionsPage), new PropertyMetadata(string.Empty, OnPropertiesChanged));

        public string CCMail
        {
            get => (string) GetValue(EditCCMail);
            set => SetValue(EditCCMail, value);
        }

        public static readonly DependencyProperty EditCCMail = DependencyProperty.Register(
            "TextBoxMailCCBind", typeof(string), typeof(TelvonexOptionsPage), new PropertyMetadata(string.Empty, OnPropertiesChanged));

        public bool BCCMail
        {
            get => (bool) GetValue(EditBCCMail);
            set => SetValue(EditBCCMail, value);
        }

        public static readonly DependencyProperty EditBCCMail = DependencyProperty.Register(
            "BCCMailBind", typeof(bool), typeof(TelvonexOptionsPage), new PropertyMetadata(false, OnPropertiesChanged));

        public bool SendMailAfterClose
        {
            get => (bool) GetValue(CheckSendMailClose);
            set => SetValue(CheckSendMailClose, value);
        }

        /// <summary>
        /// Defaults to true, so the send-on-close option starts checked until Load supplies the
        /// stored value.
        /// </summary>
        public static readonly DependencyProperty CheckSendMailClose = DependencyProperty.Register(
            "CheckSendMailBind", typeof(bool), typeof(TelvonexOptionsPage), new PropertyMetadata(true, OnPropertiesChanged));

        public int ExpirationTime
        {
            get => (int) GetValue(ExpirationDays);
            set => SetValue(ExpirationDays, value);
        }

        /// <summary>
        /// Defaults to one day until Load copies the stored expiration from the extension.
        /// </summary>
        public static readonly DependencyProperty ExpirationDays = DependencyProperty.Register(
            "SliderExpirationBind", typeof(int), typeof(TelvonexOptionsPage), new PropertyMetadata(1, OnPropertiesChanged));
        #endregion

        #region Constructor
        /// <summary>
        /// This is the constructor.
        /// </summary>
        /// <param name="extension">extension this page belongs to</param>
        public TelvonexOptionsPage(TelvonexOptionsExtension extension)
        {
            this.extension = extension;
            // The view gets this page as its DataContext, so it must be built after the dependency
            // properties are registered.
            telvonexOptionsPageView = new TelvonexOptionsPageView(this);
        }
        #endregion

        #region Properties

        /// <inheritdoc/>
        public override UIElement View => telvonexOptionsPageView;
        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void Load()
        {
            // Without a logged user the admin-only controls are left in whatever enabled state the
            // view markup gives them.
            if (extension.Workspace.Sdk.LoggedUser != null)
            {
                telvonexOptionsPageView.SetAdministratorSettings(extension.Workspace.Sdk.LoggedUser.IsAdministrator);
            }
            // These assignments go through SetValue. WPF runs the change callback only when the
            // value actually differs, so loading a value that differs from the current one also
            // reaches OnModified.
            MailSubject = extension.MailSubject;
            MailForm = extension.MailForm;
            CCMail = extension.CCMail;
            BCCMail = extension.BCCMail;
            SendMailAfterClose = extension.SendMailAfterClose;
            ExpirationTime = extension.ExpirationAfterDays;
        }

        /// <inheritdoc/>
        public override void Save()
        {
            // This only copies the values into the extension; any persistence is left to the
            // extension's property setters.
            extension.MailSubject = MailSubject;
            extension.MailForm = MailForm;
            extension.CCMail = CCMail;
            extension.BCCMail = BCCMail;
            extension.SendMailAfterClose = SendMailAfterClose;
            extension.ExpirationAfterDays = ExpirationTime;
        }

        /// <inheritdoc/>
        public override bool Validate()
        {
            return true;
        }
        /// <summary>
        /// This single callback serves all six properties. Any page instance that receives a change
        /// is flagged as modified.
        /// </summary>
        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as TelvonexOptionsPage)?.OnModified();
        #endregion
    }
}
