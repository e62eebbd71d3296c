/*
 * Code-behind for the options page view, which binds to the owning TelvonexOptionsPage and lets
 * administrators edit the mail template. It records the caret position when the template box is
 * clicked. An add menu, created on first use and then reused, inserts a bracketed placeholder
 * built from the clicked button's Name at that position. SetAdministratorSettings enables or
 * disables the editable mail controls for non-administrators.
 */
using Telvonex.QRManager.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telvonex.QRManager.Options
{
    /// <summary>
    /// Class TelvonexOptionsPageView (Partial)
    /// </summary>
    public partial class TelvonexOptionsPageView
    {
        #region Members and properties

        /// <summary>
        /// Created lazily on the first Add click and kept afterwards, so its event handlers are
        /// subscribed only once.
        /// </summary>
        private AddMenu? addMenu;

        /// <summary>
        /// Insertion point for placeholders. Only mouse clicks in the template box update it, so
        /// moving the caret with the keyboard leaves it unchanged.
        /// </summary>
        private int textBoxMailTemplateMarkerIndex;
        #endregion

        #region Constructor Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page">Owner Page</param>
        public TelvonexOptionsPageView(TelvonexOptionsPage page)
        {
            // The DataContext is set before InitializeComponent so that the markup bindings
            // resolve against the page from the start.
            DataContext = page;
            InitializeComponent();
            SetToolTips();
            TextBoxMailTemplate.PreviewMouseLeftButtonUp += TextBoxMailTemplate_MouseUp;
        }
        #endregion

        public void SetAdministratorSettings(bool loggedUserIsAdministrator)
        {
            // CheckedSendMailBox is not included, so non-administrators can still change the
            // send-on-close default.
            CCMail.IsEnabled = loggedUserIsAdministrator;
            BCCCheckBox.IsEnabled = loggedUserIsAdministrator;
            TextBoxMailSubject.IsEnabled = loggedUserIsAdministrator;
            TextBoxMailTemplate.IsEnabled = loggedUserIsAdministrator;
            AddButton.IsEnabled = loggedUserIsAdministrator;
        }

        #region Events

        private void TextBoxMailTemplate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            textBoxMailTemplateMarkerIndex = TextBoxMailTemplate.SelectionStart;
        }

        #region Private Methods
        private void SetToolTips()
        {
            TextBoxMailTemplate.ToolTip = Properties.Resources.TooltipMailTemplate;
            CCMail.ToolTip = "Carbon Copy - Sends a copy of each mail to this address";
            BCCCheckBox.ToolTip = "Blind Carbon Copy - Hides the CCMail for the recipient";
            CheckedSendMailBox.ToolTip = "Sets \"Send e-mail when closed\" default value";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ExceptionHandler.TryCatch(() =>
                {
                    ShowAddMenu(sender);
                });
        }
        #endregion

        #region Event Handling

        private void ShowAddMenu(object sender)
        {
            if (addMenu == null)
            {
                addMenu = new AddMenu();
                addMenu.ButtonClicked += AddMenu_ButtonClicked;
                addMenu.FormDeactivated += AddMenu_FormDeactivated;
            }

            // The menu may have been hidden by deactivation, so it is made visible again before it
            // is shown.
            addMenu.Visibility = Visibility.Visible;
            SetMenuLocation((Button)sender);
            addMenu.Show();
        }

        // On lost focus
        private void AddMenu_FormDeactivated(object? sender, EventArgs e)
        {
            // Hiding instead of closing keeps the instance usable for the next ShowAddMenu.
            addMenu!.Visibility = Visibility.Hidden;
        }

        private void SetMenuLocation(Button button)
        {
            // PointToScreen of the origin gives the button's top-left corner in screen
            // coordinates, and the menu is placed 30 units below it.
            var location = button.PointToScreen(new Point());
            addMenu!.Left = location.X;
            addMenu!.Top = location.Y + 30;
        }

        private void AddMenu_ButtonClicked(object? sender, EventArgs e)
        {
            ExceptionHandler.TryCatch(() =>
                {
                    AddTextToTemplate(sender!);
                });
        }

        private void AddTextToTemplate(object sender)
        {
            // The clicked button's Name is the placeholder text. For example, a button named
            // FirstName produces "[FirstName]", which is 11 characters.
            var templateTextLength = string.Concat("[", ((Button)sender).Name, "]").Length;
            // The clamp guards against a stale index after text was deleted. For example, an index
            // of 10 on "Hello " (length 6) becomes 6 before Insert, which would otherwise throw.
            textBoxMailTemplateMarkerIndex = Math.Min(textBoxMailTemplateMarkerIndex, TextBoxMailTemplate.Text.Length);
            TextBoxMailTemplate.Text = TextBoxMailTemplate.Text.Insert(textBoxMailTemplateMarkerIndex, string.Concat("[", ((Button)sender).Name, "]"));
            // The index is advanced past the inserted placeholder, so consecutive clicks append in
            // order: 6 + 11 = 17 in the example above.
            textBoxMailTemplateMarkerIndex += templateTextLength;
        }
        #endregion
        #endregion
    }
}
