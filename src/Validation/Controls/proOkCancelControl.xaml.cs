/*
 * A user control with OK and Cancel buttons and an embedded error box. Its button click handlers
 * raise OkClicked and CancelClicked with empty arguments. The public properties forward straight
 * to the buttons' content, enabled state and visibility. BaseControl, BaseControlName and
 * BindingGroupName pass through to errorBox, linking the control to a validation form and binding
 * group.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Prometheus.Binding.Validation.Controls
{
    public partial class proOkCancelControl : UserControl
    {
        public event EventHandler OkClicked;
        public event EventHandler CancelClicked;

        public object OkContent
        {
            set { okButton.Content = value; }
            get { return okButton.Content; }
        }

        public object CancelContent
        {
            set { cancelButton.Content = value; }
            get { return cancelButton.Content; }
        }

        public bool OkIsEnabled
        {
            set { okButton.IsEnabled = value; }
            get { return okButton.IsEnabled; }
        }

        public bool OkIsVisible
        {
            // A hidden button is Collapsed, so it takes no layout space. The getter treats any
            // state other than Visible, including Hidden, as not visible.
            set { okButton.Visibility = (value ? Visibility.Visible : Visibility.Collapsed); }
            get { return okButton.Visibility == Visibility.Visible; }
        }

        public bool CancelIsVisible
        {
            set { cancelButton.Visibility = (value ? Visibility.Visible : Visibility.Collapsed); }
            get { return cancelButton.Visibility == Visibility.Visible; }
        }

        public proOkCancelControl()
        {
            // Creates okButton, cancelButton and errorBox, which every property here reads or
            // writes, so none works before this call.
            InitializeComponent();

        }

        /// <summary>
        /// Reads and writes go straight to errorBox; nothing is stored on this control.
        /// </summary>
        public proForm BaseControl
        {
            get { return errorBox.BaseControl; }
            set { errorBox.BaseControl = value; }
        }

        public string BaseControlName
        {
            get { return errorBox.BaseControlName; }
            set { errorBox.BaseControlName = value; }
        }

        public string BindingGroupName
        {
            get { return errorBox.BindingGroupName; }
            set { errorBox.BindingGroupName = value; }
        }

        private void dialogOk_Clicked(object sender, RoutedEventArgs e)
        {
            InvokeOkClicked(EventArgs.Empty);
        }

        private void dialogCancel_Clicked(object sender, RoutedEventArgs e)
        {
            InvokeCancelClicked(EventArgs.Empty);
        }

        private void InvokeOkClicked(EventArgs e)
        {
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = OkClicked;
            if (handler != null) handler(this, e);
        }

        private void InvokeCancelClicked(EventArgs e)
        {
            var handler = CancelClicked;
            if (handler != null) handler(this, e);
        }
    }
}
