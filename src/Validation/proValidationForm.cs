/*
 * Gathers validation state from the form's bindings and reports the first error. That is
 * CustomError if set, otherwise the first Error-typed result among its proValidationBinding
 * instances. Validation runs over all bindings or one binding group. Bindings added through
 * BindToElementError have their FirstErrorChanged relayed, like CustomError changes, as the form's
 * FirstErrorChanged event. IsValid and HasErrors recompute the first error on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prometheus.Binding.Core;
using Prometheus.Binding.ReadOnly;
using Prometheus.Binding.Validation.Rules;

namespace Prometheus.Binding.Validation
{
    public class proValidationForm : proReadOnlyForm
    {
        #region fields

        /// <summary>
        /// Tracks bindings whose FirstErrorChanged is subscribed, so each is subscribed once and
        /// can be unsubscribed later.
        /// </summary>
        private readonly List<proValidationBinding> _boundElements=new List<proValidationBinding>(10);

        #endregion

        #region Properties

        public static readonly DependencyProperty CustomErrorProperty =
    DependencyProperty.Register("CustomError", typeof(String), typeof(proValidationForm),
        new PropertyMetadata(CustomError_Changed));

        public String CustomError
        {
            get { return (String)GetValue(CustomErrorProperty); }
            set { SetValue(CustomErrorProperty, value); }
        }

        /// <summary>
        /// Any CustomError change, including clearing it, raises FirstErrorChanged.
        /// </summary>
        private static void CustomError_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var form = d as proValidationForm;
            if (form != null)
            {
                form.InvokeErrorsChanged(form, EventArgs.Empty);
            }
        }

        #endregion

        public bool IsValid
        {
            // An error whose message is empty or null counts as no error.
            get { return String.IsNullOrEmpty(GetFirstError()); }
        }

        public bool HasErrors
        {
            get { return !IsValid; }
        }

        public String GetFirstError()
        {
            return GetFirstError(null);
        }

        public String GetFirstError(String bindingGroupName)
        {
            // CustomError takes precedence over every binding error.
            if (!String.IsNullOrEmpty(CustomError))
                return CustomError;

            // Null selects all bindings of this form; an empty string still goes to the group
            // filter.
            var bindings = bindingGroupName == null ? GetjBindingByParentIsThis()
                               : GetjBindingByParentIsThisAndBindingGroup(bindingGroupName);

            // Bindings are checked in the order returned. Only a binding whose FirstError has type
            // Error counts; other result types are skipped.
            var bindingWithError = bindings
                .Where(b => b is proValidationBinding)
                .FirstOrDefault(b => ((proValidationBinding)b).FirstError != null
                    && ((proValidationBinding) b).FirstError.Type == proValidationResultType.Error);

            if (bindingWithError == null)
                return null;
            return ((proValidationBinding)bindingWithError).FirstError.Message;
        }

        public event EventHandler FirstErrorChanged;
        public void InvokeFirstErrorChanged(EventArgs e)
        {
            var handler = FirstErrorChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Handles both binding FirstErrorChanged and CustomError changes. The incoming sender and
        /// args are dropped and EventArgs.Empty is raised.
        /// </summary>
        protected virtual void InvokeErrorsChanged(object sender, EventArgs eventArgs)
        {
            InvokeFirstErrorChanged(EventArgs.Empty);
        }

        internal void BindToElementError(proValidationBinding binding)
        {
            // Null or already tracked bindings are ignored, so a binding never holds two
            // subscriptions from this form.
            if (binding == null || _boundElements.Contains(binding))
                return;
            _boundElements.Add(binding);
            binding.FirstErrorChanged += InvokeErrorsChanged;
        }

        internal void UnBindToElementError(proValidationBinding binding)
        {
            // Untracked bindings are ignored, so calling this twice or before binding is harmless.
            if (binding == null || !_boundElements.Contains(binding))
                return;
            _boundElements.Remove(binding);
            binding.FirstErrorChanged -= InvokeErrorsChanged;
        }

        #region Public Methods

        #region Validate

        public void Validate()
        {
            foreach (var binding in GetjBindingByParentIsThis())
            {
                ValidateElement(binding);
            }
        }

        public void Validate(String bindingGroupName)
        {
            foreach (var binding in GetjBindingByParentIsThisAndBindingGroup(bindingGroupName))
            {
                ValidateElement(binding);
            }
        }

        /// <summary>
        /// Bindings that are not proValidationBinding have nothing to validate and are skipped.
        /// </summary>
        private void ValidateElement(proBindingBase binding)
        {
            var validationBinding = binding as proValidationBinding;
            if (validationBinding != null)
                validationBinding.Validate();
        }

        #endregion

        #endregion
    }

}
