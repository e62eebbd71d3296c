/*
 * Opens a QR-credential window for the cardholder being edited, as a cardholder-fields extractor
 * action. GetFields resolves the cardholder entity from the engine, captures the cursor position
 * and, if the entity exists, shows a modal QR window centred either on the screen under the cursor
 * or on the active workspace window. If the entity is not found, it shows a three-second
 * notification asking for the visitor to be saved first. GetFields always returns an empty
 * CardholderFields, so no cardholder field is filled by this extractor.
 */
using Telvonex.QRManager.Tasks;
using Telvonex.QRManager.Tasks.QRWindow;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace.Components.CardholderFieldsExtractor;
using System;
using System.Windows;
using System.Windows.Forms;

namespace Telvonex.QRManager.Modules
{
    public class QRCredentialsExtractor : CardholderFieldsExtractor
    {
        private readonly IEngine engine;

        public QRCredentialsExtractor(IEngine engine)
        {
            this.engine = engine;
        }

        public override string Name => "Add QR Credential";
        public override Guid UniqueId => new("9D136CDC-83D4-4AB9-BDC2-0DC0F13A3EAC");

        public override CardholderFields GetFields(CardholderFieldsExtractorData data)
        {
            // The whole lookup and window flow runs inside ExceptionHandler.TryCatch with a
            // context label, and the empty result is returned after it in every case.
            ExceptionHandler.TryCatch(() =>
                {
                    GetEntityAndSetup(data);
                }, "CardholderFieldsExtractorData Extracting Data");
            return new CardholderFields();
        }

        private void GetEntityAndSetup(CardholderFieldsExtractorData data)
        {
            // A null entity is taken to mean the cardholder is not yet saved, which selects the
            // notification path below.
            var entity = engine.GetEntity(data.Cardholder);
            var cursorPosition = new Point(Cursor.Position.X, Cursor.Position.Y);

            if (entity != null)
            {
                SetupAndShowWindow(entity, cursorPosition);
            }
            else
            {
                SetupAndShowNotificationWindow(cursorPosition);
            }
        }

        private void SetupAndShowNotificationWindow(Point cursorPosition)
        {
            var notificationWindow = new NotificationWindow(cursorPosition, new TimeSpan(0,0,3));
            notificationWindow.SetText("Please save visitor before adding QR credential!", false);
            notificationWindow.Show();
        }
        private void SetupAndShowWindow(Entity entity, Point cursorPosition)
        {
            var window = new Tasks.QRWindow.QRWindow(entity, engine, cursorPosition);
            // The screen is chosen from the live cursor position, so on multiple monitors the
            // window opens on the monitor the user clicked on.
            var screen = Screen.FromPoint(Cursor.Position);
            
            // Specific position setting if 'Self' is maximized
            if(Workspace.ActiveMonitor.Window.WindowState == WindowState.Maximized)
            {
                // Centres on the screen's working area. For example, with X 1920, width 1920 and a
                // window width of 400, Left = 1920 + 960 - 200 = 2680.
                window.Left = screen.WorkingArea.X + 0.5 * screen.WorkingArea.Width - window.Width / 2;
                window.Top = screen.WorkingArea.Y + 0.5 * screen.WorkingArea.Height - window.Height / 2;
            }
            else 
            {
                window.Left = Workspace.ActiveMonitor.Window.Left + Workspace.ActiveMonitor.Window.ActualWidth * 0.5 - window.Width / 2;
                // Horizontally this centres on the workspace window; vertically it subtracts a
                // third of the dialog height rather than half.
                window.Top = Workspace.ActiveMonitor.Window.Top + Workspace.ActiveMonitor.Window.ActualHeight * 0.5 - window.Height / 3;
            }
            // ShowDialog is modal, so GetFields does not return until the QR window is closed.
            window.ShowDialog();
        }
    }
}
