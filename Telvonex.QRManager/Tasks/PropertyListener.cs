/*
 * Funnels change events from several WPF input controls into one PropertyChanged event, passing
 * through the original sender and event args. AddProperty subscribes to each control according to
 * its type: TextChanged for TextBox, TextInput for Label, Checked for CheckBox and RadioButton,
 * and SelectionChanged for ComboBox. Controls of any other type are ignored.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telvonex.QRManager.Tasks
{
    public class PropertyListener
    {
        /// <summary>
        /// Checked fires only when a box or button becomes checked, not when it is unchecked;
        /// adding the same control twice subscribes it twice and doubles the events.
        /// </summary>
        public event EventHandler PropertyChanged;

        /// <summary>
        /// Add inputcontrols to form
        /// </summary>
        /// <param name="controls"></param>
        public void AddProperty(params Control[] controls)
        {
            // Add events
            foreach (Control control in controls)
            {
                // TextBox event
                if (control is TextBox)
                {
                    ((TextBox)(control)).TextChanged += new TextChangedEventHandler(InputControls_OnChange);
                }
                // Label event
                else if (control is Label)
                {
                    ((Label)(control)).TextInput += new TextCompositionEventHandler(InputControls_OnChange);
                }
                // Checkbox event
                else if (control is CheckBox)
                {
                    ((CheckBox)(control)).Checked += new System.Windows.RoutedEventHandler(InputControls_OnChange);
                }
                // RadioButton event
                else if (control is RadioButton)
                {
                    ((RadioButton)(control)).Checked += new System.Windows.RoutedEventHandler(InputControls_OnChange);
                }
                // ComboBox event
                else if (control is ComboBox)
                {
                    ((ComboBox)(control)).SelectionChanged += new SelectionChangedEventHandler(InputControls_OnChange);
                }
            }
        }

        /// <summary>
        /// EventHandler to capture propertychange
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputControls_OnChange(object sender, EventArgs e)
        {
            // With no subscribers, the null-conditional call skips raising the event; e keeps its
            // concrete type, so handlers cast it to read details.
            PropertyChanged?.Invoke(sender, e);
        }
    }
}
