/*
 * Two-way binding that writes the element's converted value to a property of the data context and
 * tracks one current error for it. ToData converts the value, sets it, raises ToDataProcessed and
 * refreshes group bindings. It then calls ProcessErrors, with conversion or setter failures turned
 * into LastError according to the Notify flags. ProcessErrors merges LastError, the IDataError
 * check and the ValidationRules into one exception, and an Error wins over a Warning.
 * SetFirstError stores that exception, raises change events and, when ShowError is set, draws it
 * through a proErrorBorder ancestor, IShowError or a per-type action from a static table. Bind
 * registers with the enclosing proValidationForm, and Unbind reverses that and clears the error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Prometheus.Binding.Core;
using Prometheus.Binding.ReadOnly;
using Prometheus.Binding.Validation.Rules;
using Prometheus.TypeUtility;
using Prometheus.UIUtility;

namespace Prometheus.Binding.Validation
{
    /// <summary>
    /// Child elements written inside the binding in XAML are added to ValidationRules.
    /// </summary>
    [ContentProperty("ValidationRules")]
    public class proValidationBinding : proReadOnlyBinding, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every instance: red marks an Error, orange a Warning, and the transparent
        /// brush clears a proErrorBorder.
        /// </summary>
        private static readonly Brush ErrorBorderBrush;
        private static readonly Brush WarningBorderBrush;
        private static readonly Brush DefaultBorderBrush;

        /// <summary>
        /// Carries the converted value after it reached the data context. An exception thrown by a
        /// handler is wrapped in ToData and then rethrown, instead of becoming LastError.
        /// </summary>
        public event EventHandler<GenericEventArgs<object>> ToDataProcessed;
        /// <summary>
        /// Holds an element's border brush from before an error painted it, so clearing the error
        /// can restore it. An element stays here until its error is cleared.
        /// </summary>
        internal static Dictionary<UIElement, Brush> BorderBrushCache = new Dictionary<UIElement, Brush>();
        /// <summary>
        /// Maps a control type to its drawing action. Lookup walks base types, so the UIElement
        /// entry covers every UIElement subtype without its own entry.
        /// </summary>
        private static readonly Dictionary<Type, Action<UIElement, proValidationException>> RegisteredControlsToShowError = new Dictionary<Type, Action<UIElement, proValidationException>>(10);
        private static readonly ControlTemplate ValidationTooltipTemplate;

        /// <summary>
        /// Builds the brushes, registers the default UIElement action and loads the tooltip
        /// template from a resource dictionary in the Prometheus.Binding.WPF assembly. Any failure
        /// here makes every later use of the type throw TypeInitializationException.
        /// </summary>
        static proValidationBinding()
        {
            ErrorBorderBrush = new SolidColorBrush(Colors.Red);
            WarningBorderBrush = new SolidColorBrush(Colors.Orange);
            DefaultBorderBrush = new SolidColorBrush(Colors.Transparent);
            RegisterShowErrorActions();
            ResourceDictionary rs = new ResourceDictionary
            {
                Source = new Uri("/Prometheus.Binding.WPF;component/ErrorToolTipTemplate.xaml", UriKind.Relative)
            };
            ValidationTooltipTemplate = (ControlTemplate)rs["ValidationToolTipTemplate"];
        }
        
        /// <summary>
        /// LastError holds the failure from the latest ToData, FromData or FirstError setter and is
        /// only one input to ProcessErrors. _firstError is what ProcessErrors finally chose and
        /// what is displayed.
        /// </summary>
        protected proValidationException LastError;
        protected proValidationException _firstError;

        public proValidationBinding() : this(string.Empty, string.Empty)
        {
            
        }

        public proValidationBinding(string elementPropertyPath) : this(elementPropertyPath, string.Empty)
        {
            
        }
        
        /// <summary>
        /// Defaults: validation exceptions from the setter become LastError, other setter
        /// exceptions propagate unless they are FormatException, IDataError is checked, and errors
        /// are drawn.
        /// </summary>
        public proValidationBinding(string elementPropertyPath, string dataContextPropertyPath) : base(elementPropertyPath, dataContextPropertyPath)
        {
            ValidationRules = new List<IValidationRule>(2);
            NotifyOnSetterValidationException = true;
            NotifyOnSetterException = false;
            NotifyOnIDataErrorException = true;
            ShowError = true;
        }
        
        /// <summary>
        /// Catches exception proValidationException when calling setter and calls LastError property changed.
        /// In this case value with which setter called to be discarded
        /// If false, exception is thrown further
        /// Default is true
        /// </summary>
        public bool NotifyOnSetterValidationException { get; set; }
        /// <summary>
        /// When true, any other conversion or setter exception becomes a LastError carrying its
        /// message, or its inner exception's message when it has one.
        /// </summary>
        public bool NotifyOnSetterException { get; set; }
        public bool NotifyOnIDataErrorException { get; set; }
        /// <summary>
        /// When false, ProcessErrors clears the error while the element or any visual ancestor is
        /// Collapsed.
        /// </summary>
        public bool NotifyWhenInvisible { get; set; }
        public bool ShowError { get; set; }
        /// <summary>
        /// When true, every binding returned for the group gets UpdateTarget. This first loop has
        /// no check that skips this binding.
        /// </summary>
        public bool UpdateGroupOnToData { get; set; }
        public List<IValidationRule> ValidationRules { get; set; }

        /// <summary>
        /// The event is raised before the group refresh, so handlers see the group in its old
        /// state.
        /// </summary>
        protected void SetSourceValueUpdate(object val)
        {
            InvokeTargetValueChanged(val);
            ProcessGroupUpdate();
        }

        /// <summary>
        /// Does nothing without ProFormBase. A read-only binding whose mode qualifies while
        /// UpdateGroupOnToData is true gets UpdateTarget twice, once per loop.
        /// </summary>
        protected void ProcessGroupUpdate()
        {
            if (ProFormBase != null)
            {
                // Snapshot, so bindings that change during UpdateTarget do not alter the
                // enumeration.
                proBindingBase[] proBindingResults = ProFormBase.GetjBindingByParentIsThisAndBindingGroup(BindingGroup).ToArray();
                if (UpdateGroupOnToData)
                {
                    foreach (proBindingBase proBindingResult in proBindingResults)
                    {
                        proBindingResult.UpdateTarget();
                    }
                }


                foreach (proBindingBase binding in proBindingResults.Where(b => b is proReadOnlyBinding &&
                                                                                (((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.UpdateTargetWhenGroupToData ||
                                                                                 ((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.Both)).ToArray())
                {
                    // Skipped so the binding that just wrote to the source is not refreshed from
                    // it.
                    if (binding != this)
                    {
                        binding.UpdateTarget();
                    }
                }
            }
        }

        protected void InvokeTargetValueChanged(object val)
        {
            var handler = ToDataProcessed;
            if (handler != null) handler(this, new GenericEventArgs<object>(val));
        }

        protected override void ToData()
        {
            // With no data context nothing is written and ProcessErrors is not run, so the shown
            // error stays as it was.
            if (CurrentDataContext == null) return;
            try
            {
                object convertedValue;
                try
                {
                    convertedValue = GetConvertedValueForSource();
                }
                catch (SomethingInvalidException ex)
                {
                    // 231 is the code GetConvertedValueForSource passes when CastOrConvert fails;
                    // that case becomes an Error with a fixed message. Any other
                    // SomethingInvalidException, such as a missing element or property, clears
                    // LastError and returns without ProcessErrors.
                    if (ex.CustomData == 231)
                    {
                        throw new proValidationException(proValidationResultType.Error, "Неверное значение"); 
                    }
                    LastError = null;
                    return;
                }
                // LastError is cleared only after the setter succeeds; a throwing setter goes to
                // the outer catch.
                SetValueToData(convertedValue);
                LastError = null;
                try
                {
                    SetSourceValueUpdate(convertedValue);
                }
                catch (Exception ex)
                {
                    throw new Exception("Exception occured during ToDataProcessed event. See inner exception", new SomethingInvalidException(ex));
                }
            }
            catch (Exception ex)
            {
                // Unwraps one level, so a proValidationException counts whether it was thrown
                // directly or as the immediate inner exception of a wrapper.
                proValidationException validationException = ex.InnerException == null
                                                                ? ex as proValidationException
                                                                : ex.InnerException as proValidationException;
                if (validationException != null)
                {
                    // With the flag off the exception leaves ToData and ProcessErrors does not
                    // run.
                    if (NotifyOnSetterValidationException) LastError = validationException;
                    else throw;
                }
                else
                {
                    // Matches the wrapper built around a ToDataProcessed handler failure, and
                    // rethrows that wrapper's inner exception.
                    if (ex.InnerException is SomethingInvalidException)
                    {
                        throw ex.InnerException.InnerException;
                    } 
                    // Fallback order: NotifyOnSetterException captures everything; otherwise only
                    // FormatException becomes an Error; anything else is rethrown.
                    if (NotifyOnSetterException)
                    {
                        LastError = new proValidationException(ex.InnerException != null
                                                                   ? ex.InnerException.Message
                                                                   : ex.Message);
                    }
                    else if (ex is FormatException)
                    {
                        LastError = new proValidationException(proValidationResultType.Error, "Входная строка имела неверный формат");
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            // Reached after a successful write or a captured error, and refreshes the shown error
            // from the new LastError.
            ProcessErrors();
        }

        /// <summary>
        /// Virtual so proNullContextBinding can skip the write.
        /// </summary>
        protected virtual void SetValueToData(object convertedValue)
        {
            CurrentDataContext.SetProperty(Path, convertedValue);
        }

        /// <summary>
        /// A pending JustChangedValue, meaning anything other than the EventArgs.Empty marker,
        /// takes priority over the element value. It is reset, so it is used once.
        /// ProcessValidationRules also calls this method, so a validation pass consumes the pending
        /// value too.
        /// </summary>
        private object GetConvertedValueForSource()
        {
            object val = GetElementProperty();
            if (JustChangedValue != EventArgs.Empty)
            {
                val = JustChangedValue;
                JustChangedValue = EventArgs.Empty;
            }

            object result = ConvertBack(val);
            try
            {
                result = result.CastOrConvert(SourceType);
            }
            catch (Exception)
            {
                // Any cast failure is reported with the 231 code that ToData looks for.
                throw new SomethingInvalidException(231);
            }
            return result;
        }

        /// <summary>
        /// Only LastError is cleared; _firstError and the display stay until ProcessErrors runs
        /// again.
        /// </summary>
        public override void Kill()
        {
            base.Kill();
            SetLastErrorNull();
        }

        private void SetLastErrorNull()
        {
            LastError = null;
        }

        /// <summary>
        /// The setter does not store the value directly: it becomes LastError and goes through
        /// ProcessErrors. A Warning set here can therefore be replaced by an Error from IDataError
        /// or the rules, and setting null does not clear those.
        /// </summary>
        public proValidationException FirstError
        {
            get { return _firstError; }
            set
            {
                LastError = value;
                ProcessErrors();
            }
        }

        /// <summary>
        /// Re-evaluated because IDataError checks depend on the context.
        /// </summary>
        protected override void CurrentDataContextChanged(object oldDataContext)
        {
            ProcessErrors();
        }

        protected override void dataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {   
            base.dataContext_PropertyChanged(sender, e);
            ProcessErrors();
        }

        protected bool IsAnyInTreeCollapsed()
        {
            return IsCollapsed(UIElement);
        }

        // Support checking visibility by using SelfAndVisualAncestors instead of VisualAncestors
        protected bool IsCollapsed(FrameworkElement el)
        {
            IEnumerable<DependencyObject> elements = el.GetVisualAncestorsAndSelf();
            return elements.OfType<UIElement>().Any(element => element.Visibility == Visibility.Collapsed);
        }

        /// <summary>
        /// Errors are chosen first from LastError, then from IDataError, then from the rules.
        /// Warnings rank differently: an IDataError warning replaces a LastError warning, and a
        /// rule warning is kept only if no other warning exists. Example: LastError Warning W1,
        /// CheckError Warning W2, rule Warning W3 gives W2.
        /// </summary>
        protected void ProcessErrors()
        {
            // With no element, or when collapsed and NotifyWhenInvisible is false, execution falls
            // through to SetFirstError(null).
            if (UIElement != null)
            {
                if (!IsAnyInTreeCollapsed() || NotifyWhenInvisible)
                {
                    proValidationException warning = null;
                    try
                    {
                        if (LastError != null)
                        {
                            if (LastError.Type == proValidationResultType.Warning)
                            {
                                warning = LastError;
                            }
                            else
                            {
                                throw LastError;
                            }
                        }

                        if (NotifyOnIDataErrorException
                            && CurrentDataContext is IDataError)
                        {
                            try
                            {
                                ((IDataError)CurrentDataContext).CheckError(Path);
                            }
                            catch (proValidationException ex)
                            {
                                if (ex.Type == proValidationResultType.Error) throw;

                                warning = ex;
                            }
                        }

                        try
                        {
                            ProcessValidationRules();
                        }
                        catch (proValidationException ex)
                        {
                            if (ex.Type == proValidationResultType.Error) throw;
                            if (warning == null) warning = ex;
                        }
                        
                        

                        if (warning != null)
                        {
                            throw warning;
                        }

                    }
                    catch (proValidationException ex)
                    {
                        SetFirstError(ex);
                        // Returns so the null below does not overwrite the chosen error.
                        return;
                    }
                    
                }
            }
            SetFirstError(null);
        }

        /// <summary>
        /// ValueFromTarget rules get the raw element value and are skipped when none is available;
        /// AfterConvert rules get the converted value. An Error throws at once, and the first
        /// Warning is kept and thrown at the end. Rules with any other ValidationOrder are not run.
        /// </summary>
        protected void ProcessValidationRules()
        {
            proValidationException warning = null;
            object val = null;
            bool hasTargetValue = true;
            try
            {
                val = GetElementProperty();
            }
            catch (SomethingInvalidException)
            {
                hasTargetValue = false;
            }
            if (hasTargetValue)
            {
                foreach (IValidationRule rule in ValidationRules.Where(r => r.ValidationOrder == ValidationRuleOrder.ValueFromTarget).ToArray())
                {
                    try
                    {
                        rule.Validate(val, CurrentDataContext);
                    }
                    catch (proValidationException ex)
                    {
                        if (ex.Type == proValidationResultType.Error)
                        {
                            throw;
                        }
                        if (warning == null) warning = ex;
                    }
                }
            }

            object converted;
            try
            {
                converted = GetConvertedValueForSource();
            }
            catch (Exception)
            {
                // A failed conversion skips the AfterConvert rules and returns without throwing,
                // so any Warning found in the first phase is not reported.
                return;
            }
            foreach (IValidationRule rule in ValidationRules.Where(r => r.ValidationOrder == ValidationRuleOrder.AfterConvert).ToArray())
            {
                try
                {
                    rule.Validate(converted, CurrentDataContext);
                }
                catch (proValidationException ex)
                {
                    if (ex.Type == proValidationResultType.Error) throw;
                    if (warning == null) warning = ex;
                }
            }

            if (warning != null)
            {
                throw warning;
            }
        }

        /// <summary>
        /// After a value comes in from data, any existing LastError, even an Error, is replaced by
        /// a Warning with a fixed message.
        /// </summary>
        protected override void FromData()
        {
            base.FromData();
            if (LastError != null)
            {
                LastError = new proValidationException(proValidationResultType.Warning,
                                                       "Внимание! Значение было обновлено");
            }
            ProcessErrors();
        }

        /// <summary>
        /// Compares references: the same instance raises no event and no redraw, while a new
        /// instance with the same message does both.
        /// </summary>
        public void SetFirstError(proValidationException exception)
        {
            if (exception != _firstError)
            {
                _firstError = exception;
                InvokeFirstErrorChanged();
                if (ShowError)
                {
                    ShowUIError();
                }
            }
        }

        /// <summary>
        /// With reRegisterIfExist true an existing entry is replaced; with false a second
        /// registration throws. The static dictionary is used without a lock.
        /// </summary>
        public static void RegisterControlToShowError<TElType>(Action<UIElement, proValidationException> showErrorAction, bool reRegisterIfExist = true)
        {
            Type type = typeof(TElType);
            if (RegisteredControlsToShowError.ContainsKey(type))
            {
                if (reRegisterIfExist) RegisteredControlsToShowError.Remove(type);
                else throw new InvalidOperationException("Control is already registered for show error action");
            }
            RegisteredControlsToShowError.Add(type, showErrorAction);
        }

        /// <summary>
        /// Exact type first, then the nearest registered base. Because UIElement is registered,
        /// only types outside UIElement reach the throw.
        /// </summary>
        private static Action<UIElement, proValidationException> GetActionForControlTypeOrBaseType(Type controlType)
        {
            do
            {
                if (RegisteredControlsToShowError.ContainsKey(controlType))
                {
                    return RegisteredControlsToShowError[controlType];
                }
                controlType = controlType.BaseType;
            } while (controlType != null);
            throw new InvalidOperationException("Requested control is not UIElement");
        }

        private static void RegisterShowErrorActions()
        {
            RegisterControlToShowError<UIElement>(
                delegate(UIElement element, proValidationException exception)
                             {
                                 // A message is passed only for an Error; a Warning or a cleared
                                 // error passes null.
                                 string errorMessage = exception == null || exception.Type == proValidationResultType.Error
                                                           ? (exception != null ? exception.Message : null)
                                                           : null;
                                 // If the FrameworkElement extension handles the message, nothing
                                 // below runs. A Warning in that case throws, because that path
                                 // cannot display it.
                                 if ((!(element is FrameworkElement) || !((FrameworkElement) element).ShowUIError(errorMessage)))
                                 {
                                     // Control type show error
                                     var control = element as Control;
                                     if (control != null)
                                     {
                                         if (exception == null)
                                         {
                                             VisualStateManager.GoToState(control, "Valid", true);
                                             try
                                             {
                                                 // Any exception from clearing Validation.Errors is
                                                 // ignored; the visual state has already been reset.
                                                 element.SetValue(System.Windows.Controls.Validation.ErrorsProperty, null);
                                             }
                                             catch (Exception)
                                             {
                                             }
                                         }
                                         else
                                         {
                                             VisualStateManager.GoToState(control, "InvalidUnfocused", true);
                                         }
                                     }
                                     

                                     // Default error visualization support
                                     Border border = null;
                                     // The border is taken from the template position held in the
                                     // constant, under the first visual child. If that is out of
                                     // range, the first visual child itself is used, and if
                                     // neither exists no border is painted.
                                     const int validationAdornerSiteIndex = 3;
                                     try
                                     {
                                         border = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(element, 0), validationAdornerSiteIndex) as Border;
                                     }
                                     catch (ArgumentOutOfRangeException)
                                     {
                                         try
                                         {
                                             border = VisualTreeHelper.GetChild(element, 0) as Border;
                                         }
                                         catch (ArgumentOutOfRangeException)
                                         {
                                             
                                         }
                                     }
                                     if (border != null)
                                     {
                                         lock (element)
                                         {
                                             if (exception == null)
                                             {
                                                 Brush brush;
                                                 if (BorderBrushCache.TryGetValue(element, out brush))
                                                 {
                                                     border.BorderBrush = brush;
                                                     BorderBrushCache.Remove(element);
                                                 }
                                             }
                                             else
                                             {
                                                 // Only the first error saves the brush, so later
                                                 // errors do not save red as the original. Example:
                                                 // gray, then Error caches gray and paints red, then
                                                 // Warning paints orange, then null restores gray and
                                                 // removes the entry.
                                                 if (!BorderBrushCache.ContainsKey(element))
                                                 {
                                                     BorderBrushCache.Add(element, border.BorderBrush);
                                                 } 
                                                 border.BorderBrush = exception.Type == proValidationResultType.Error
                                                                          ? ErrorBorderBrush
                                                                          : WarningBorderBrush;
                                             }
                                         }
                                     }

                                     // Only a ToolTip object already set on the border, or on the
                                     // element, is retemplated. Its DataContext becomes the
                                     // exception, which is null when the error is cleared.
                                     var toolTipOwner = border ?? element;
                                     var tooltip = toolTipOwner.GetValue(ToolTipService.ToolTipProperty) as ToolTip;
                                     if (tooltip != null)
                                     {
                                         tooltip.Template = ValidationTooltipTemplate;
                                         tooltip.DataContext = exception;
                                     }

                                 }
                                 else if (exception != null && exception.Type == proValidationResultType.Warning)
                                 {
                                     throw new InvalidOperationException("You tried to show warning, but it cannot be shown. Please use proErrorBorder control under this control");
                                 }
                             }, false);

            
        }

        /// <summary>
        /// Handles only Control elements. The nearest proErrorBorder ancestor wins, then the
        /// control's own IShowError, then the registered action for its type.
        /// </summary>
        protected void ShowUIError()
        {
            var uiElementControl = uiElement as Control;
            if (uiElementControl == null) return;


            var proErrorBorder = uiElement.FindAncestor<proErrorBorder>(false);
            if (proErrorBorder != null)
            {
                proErrorBorder.ToolTip.DataContext = FirstError;
                if (FirstError == null)
                {
                    proErrorBorder.BorderBrush = DefaultBorderBrush;
                }
                else
                {
                    proErrorBorder.BorderBrush = FirstError.Type == proValidationResultType.Error
                                                     ? ErrorBorderBrush
                                                     : WarningBorderBrush;
                }
            }
            else
            {
                var showError = uiElementControl as IShowError;
                if (showError != null)
                {
                    showError.ShowError(FirstError);
                }
                else
                {
                    Action<UIElement, proValidationException> showUIErrorAction =
                        GetActionForControlTypeOrBaseType(uiElementControl.GetType());
                    showUIErrorAction(uiElementControl, FirstError);
                }
            }
        }

        /// <summary>
        /// Raised only for FirstError.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Throws SomethingInvalidException when there is no element or the path is not found;
        /// ToData and ProcessValidationRules treat that as no value.
        /// </summary>
        protected object GetElementProperty()
        {
            if (uiElement == null) throw new SomethingInvalidException();

            if (!uiElement.HasProperty(ElementPropertyPath)) 
                throw new SomethingInvalidException();

            return uiElement.GetProperty(ElementPropertyPath);
        }

        public event EventHandler FirstErrorChanged;

        /// <summary>
        /// Raises FirstErrorChanged first, with the given args; the overload below raises
        /// PropertyChanged first.
        /// </summary>
        protected void InvokeFirstErrorChanged(EventArgs e)
        {
            EventHandler eh = FirstErrorChanged;
            if (eh != null) eh(this, e);
            PropertyChangedEventHandler peh = PropertyChanged;
            if (peh != null) peh(this, new PropertyChangedEventArgs("FirstError"));
        }

        protected void InvokeFirstErrorChanged()
        {
            PropertyChangedEventHandler eh = PropertyChanged;
            if (eh != null) eh(this, new PropertyChangedEventArgs("FirstError"));
            EventHandler eh2 = FirstErrorChanged;
            if (eh2 != null) eh2(this, EventArgs.Empty);
        }
        /// <summary>
        /// Registers with the nearest proValidationForm before binding, then evaluates errors so
        /// the initial state is shown at once.
        /// </summary>
        public override void Bind()
        {
            proValidationForm vf = uiElement.FindAncestor<proValidationForm>();
            if (vf != null)
            {
                vf.BindToElementError(this);
            }
            base.Bind();
            ProcessErrors();
        }

        /// <summary>
        /// Clears LastError and re-evaluates, so IDataError or rule errors can still remain. The
        /// form's event then lets its listeners, such as proErrorBlock, refresh.
        /// </summary>
        internal override void Unbind()
        {
            base.Unbind();
            proValidationForm vf = uiElement.FindAncestor<proValidationForm>();
            if (vf != null)
            {
                vf.UnBindToElementError(this);
            }
            SetLastErrorNull();
            ProcessErrors();
            if (ProFormBase != null && vf != null)
            {
                vf.InvokeFirstErrorChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Validation runs through the base UpdateSource path, not through ProcessErrors directly.
        /// </summary>
        public void Validate()
        {
            UpdateSource();
        }
    }
}
