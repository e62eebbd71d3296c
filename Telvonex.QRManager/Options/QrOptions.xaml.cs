/*
 * Holds the visitor-entry mail settings in two places and keeps them in step. The options
 * extension registers six typed properties with defaults. Load and Save move those values between
 * the properties, a binary file in per-user, per-assembly isolated storage, and a static
 * OptionsValues copy. The static getters read only that copy, so code elsewhere sees stored values
 * once Load or Save has run on an instance. Save writes the six values in the same order Load
 * reads them, so that order is the whole file layout. AddMenu passes its button clicks and its
 * deactivation on to subscribers through two events.
 */
using Telvonex.ApplicationTracking;
using Telvonex.QRManager.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TextBox = System.Windows.Controls.TextBox;

namespace Telvonex.QRManager.Options
{
  public partial class AddMenu
  {
    public AddMenu()
    {
      InitializeComponent();
      // One tracking event is recorded each time a menu is constructed, not each time it is
      // clicked.
      TrackerFactory.Instance.TrackEvent("Add button in settings used");
    }

    public event EventHandler ButtonClicked;
    public event EventHandler FormDeactivated;

    /// <summary>
    /// Forwards the original sender and arguments, so a subscriber can tell which button was
    /// pressed; with no subscriber nothing happens.
    /// </summary>
    internal void Button_OnClick(object sender, RoutedEventArgs e)
    {
      ButtonClicked?.Invoke(sender, e);
    }

    /// <summary>
    /// The base handling runs first, then FormDeactivated is raised with the menu itself as sender.
    /// </summary>
    protected override void OnDeactivated(EventArgs e)
    {
      base.OnDeactivated(e);
      FormDeactivated?.Invoke(this, e);
    }
  }

  public sealed class TelvonexOptionsExtension : Genetec.Sdk.Workspace.Options.OptionsExtension
  {
    /// <summary>
    /// Each key is used both in a RegisterProperty call and in the indexer of the matching
    /// accessor, so renaming one means renaming the other.
    /// </summary>
    private const string MailSubjectProperty = "TextBoxMailSubjectBind";
    private const string MailCCProperty = "TextBoxMailCCBind";
    private const string MailFormProperty = "TextBoxMailFormBind";
    private const string ExtensionName = "TelvonexVisitorEntry";
    private const string Filename = "TelvonexQRManagerOptions.xml";
    private const string SendMailAfterCloseProperty = "CheckSendMailBind";
    private const string ExpirationAfterDaysProperty = "SliderExpirationBind";
    private const string BCCMailProperty = "BCCMailBind";
    /// <summary>
    /// Read once, when the class is first used, and registered as the default mail body.
    /// </summary>
    private static readonly string Template = Resources.DefaultTemplate;

    /// <summary>
    /// Static copy the static getters return; it holds defaults only after Load has run, and Save
    /// refreshes it each time it writes the file.
    /// </summary>
    private static OptionsValues options = new OptionsValues();

    /// <summary>
    /// Defaults are subject "QR Code", body from Template, empty CC, BCC on, send after close on
    /// and expiry after 1 day; Load copies these when no file exists yet.
    /// </summary>
    public TelvonexOptionsExtension()
    {
      RegisterProperty(MailSubjectProperty, typeof(string), "QR Code");
      RegisterProperty(MailFormProperty, typeof(string), Template);
      RegisterProperty(MailCCProperty, typeof(string), string.Empty);
      RegisterProperty(BCCMailProperty, typeof(bool), true);
      RegisterProperty(SendMailAfterCloseProperty, typeof(bool), true);
      RegisterProperty(ExpirationAfterDaysProperty, typeof(int), 1);
    }

    public string MailSubject
    {
      get
      {
        return (string)this[MailSubjectProperty];
      }
      set
      {
        this[MailSubjectProperty] = value;
      }
    }

    public string MailForm
    {
      get
      {
        return (string)this[MailFormProperty];
      }
      set
      {
        this[MailFormProperty] = value;
      }
    }

    public string CCMail
    {
      get
      {
        return (string)this[MailCCProperty];
      }
      set
      {
        this[MailCCProperty] = value;
      }
    }

    public bool BCCMail
    {
      get
      {
        return (bool)this[BCCMailProperty];
      }
      set
      {
        this[BCCMailProperty] = value;
      }
    }

    public bool SendMailAfterClose
    {
      get
      {
        return (bool)this[SendMailAfterCloseProperty];
      }
      set
      {
        this[SendMailAfterCloseProperty] = value;
      }
    }

    public int ExpirationAfterDays
    {
      get
      {
        return (int)this[ExpirationAfterDaysProperty];
      }
      set
      {
        this[ExpirationAfterDaysProperty] = value;
      }
    }

    public override System.Windows.Media.ImageSource Icon => Telvonex.QRManager.Tasks.Handler.BitmapConvertor.GetConvertedBitmap(Resources.QRIcon24x24);

    public override string Name => ExtensionName;

    /// <summary>
    /// Always false; it is a plain property, not an override, and nothing in this class reads it.
    /// </summary>
    public bool StoreLocally
    {
      get
      {
        return false;
      }
    }

    public override string Title => "TELVONEX Visitor Entry";

    /// <summary>
    /// Returns the shared object itself. Load and Save change its fields in place, so a reference
    /// kept by a caller sees later updates.
    /// </summary>
    public static OptionsValues GetOptionsValues()
    {
      return options;
    }

    /// <summary>
    /// User plus Assembly scope gives each Windows user a separate store for this assembly; the two
    /// nulls pass no evidence types.
    /// </summary>
    public static System.IO.IsolatedStorage.IsolatedStorageFile GetStore()
    {
      return System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(
        System.IO.IsolatedStorage.IsolatedStorageScope.User
        | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly, null, null);
    }

    /// <summary>
    /// Before any Load or Save has run, these getters return whatever a newly constructed
    /// OptionsValues holds.
    /// </summary>
    public static string GetMailTemplate()
    {
      return GetOptionsValues().EmailText;
    }

    public static string GetCCMail()
    {
      return GetOptionsValues().CCMail;
    }

    public static bool GetBCCSetting()
    {
      return GetOptionsValues().BCCMail;
    }

    public static int GetExpirationTimeAfterActivation()
    {
      return GetOptionsValues().ExpirationTimeAfterDays;
    }

    public static bool GetSendMailAfterClose()
    {
      return GetOptionsValues().SendMailAfterClose;
    }

    public static string GetMailSubject()
    {
      return GetOptionsValues().EmailSubject;
    }

    protected override void Initialize()
    {
      base.Initialize();
      // The page receives this instance, the same one whose properties Load and Save move.
      AddOptionPage(new TelvonexOptionsPage(this));
    }

    protected override void Load()
    {
      using var store = GetStore();
      // The file holds, in order, subject, body and CC as length-prefixed strings, then two
      // booleans, then a 32-bit expiry in days; reading in any other order would mix up the
      // fields.
      if (store != null && store.FileExists(Filename))
      {
        using (var reader = new System.IO.BinaryReader(store.OpenFile(Filename, System.IO.FileMode.Open)))
        {
          // Each chained assignment sets the instance property and the static copy to the same
          // value read from the file.
          options.EmailSubject = MailSubject = reader.ReadString();
          options.EmailText = MailForm = reader.ReadString();
          options.CCMail = CCMail = reader.ReadString();
          options.BCCMail = BCCMail = reader.ReadBoolean();
          options.SendMailAfterClose = SendMailAfterClose = reader.ReadBoolean();
          options.ExpirationTimeAfterDays = ExpirationAfterDays = reader.ReadInt32();
        }
      }
      else
      {
        // With no file, the static copy takes what the properties hold, which are the registered
        // defaults at first, so the getters match the page.
        options.EmailSubject = MailSubject;
        options.EmailText = MailForm;
        options.CCMail = CCMail;
        options.BCCMail = BCCMail;
        options.SendMailAfterClose = SendMailAfterClose;
        options.ExpirationTimeAfterDays = ExpirationAfterDays;
      }
    }

    protected override void Save()
    {
      using var store = GetStore();
      if (store != null)
      {
        // Refresh the static copy before either branch writes, so each save takes effect at once.
        options.EmailSubject = MailSubject;
        options.EmailText = MailForm;
        options.CCMail = CCMail;
        options.BCCMail = BCCMail;
        options.SendMailAfterClose = SendMailAfterClose;
        options.ExpirationTimeAfterDays = ExpirationAfterDays;
        // Both branches write the same six values in the order Load reads them. An existing file
        // is opened and written from its start, and a missing one is created.
        if (store.FileExists(Filename))
        {
          using (var writer = new System.IO.BinaryWriter(new System.IO.IsolatedStorage.IsolatedStorageFileStream(Filename, System.IO.FileMode.Open, store)))
          {
            writer.Write(MailSubject);
            writer.Write(MailForm);
            writer.Write(CCMail);
            writer.Write(BCCMail);
            writer.Write(SendMailAfterClose);
            writer.Write(ExpirationAfterDays);
          }
        }
        else
        {
          using (var writer = new System.IO.BinaryWriter(store.CreateFile(Filename)))
          {
            writer.Write(MailSubject);
            writer.Write(MailForm);
            writer.Write(CCMail);
            writer.Write(BCCMail);
            writer.Write(SendMailAfterClose);
            writer.Write(ExpirationAfterDays);
          }
        }
      }
    }
  }
}
