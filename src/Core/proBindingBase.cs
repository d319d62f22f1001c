/*
 * Connects a property of a WPF element with a property path on that element's DataContext. As a
 * markup extension, ProvideValue takes the element property name and hands the element to
 * proForm.SetproBinding; after Follow, Loaded attaches the element and binds, and Unloaded
 * detaches it through Kill. Data reaches the element through FromData on Bind and whenever a
 * watched object along Path reports the watched segment changed. It goes back through ToData when
 * element events chosen by Mode and the static per-type tables fire. FromData and ToData are empty
 * here and are filled in by derived classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Prometheus.Binding.ReadOnly;
using Prometheus.TypeUtility;
using Prometheus.UIUtility;

namespace Prometheus.Binding.Core
{
    /// <summary>
    ///   Base class for all bindings
    /// </summary>
    public abstract class proBindingBase : MarkupExtension
    {
        /// <summary>
        /// Shared by all bindings: each binding that has received its element's Loaded event is
        /// mapped to that element, and Kill removes the entry again.
        /// </summary>
        internal static readonly Dictionary<proBindingBase, FrameworkElement> BoundControls = new Dictionary<proBindingBase, FrameworkElement>();
        /// <summary>
        /// Per element type, an action that subscribes (true) or unsubscribes (false) the binding's
        /// change handlers; lookups walk from the element's own type up its base types, so the most
        /// derived registration wins.
        /// </summary>
        private static readonly Dictionary<Type, Action<UIElement, Boolean, proBindingBase>> RegisteredControlsForBindingInitialization = new Dictionary<Type, Action<UIElement, bool, proBindingBase>>(10);
        /// <summary>
        /// Default element property name per element type, used when ElementPropertyPath is left
        /// empty; looked up by the same base-type walk.
        /// </summary>
        private static readonly Dictionary<Type, String> RegisteredDefaultPropertyPathes = new Dictionary<Type, string>(10);
        /// <summary>
        /// Holds the value passed to the most recent ProcessValueToData call, so ToData can read
        /// it.
        /// </summary>
        protected Object JustChangedValue = EventArgs.Empty;
        /// <summary>
        /// Every watched INotifyPropertyChanged object, mapped to the part of Path still to be
        /// resolved from it; for Path "Name.Text" the data context maps to "Name.Text" and its Name
        /// object to "Text".
        /// </summary>
        protected Dictionary<INotifyPropertyChanged, String> HandlingContext = new Dictionary<INotifyPropertyChanged, string>();


        private object _currentDataContext;
        private proBindingTriggerMode _mode;
        private proFormBase _proFormBase;
        /// <summary>
        /// Set on the first ProFormBase read so the ancestor search runs at most once even when no
        /// form is found; Kill clears it for the next element.
        /// </summary>
        private Boolean _isFormSearched;
        protected FrameworkElement uiElement;

        #region .ctors
        protected proBindingBase(String elementPropertyPath, String dataContextPropertyPath)
        {
            ElementPropertyPath = elementPropertyPath;
            Path = dataContextPropertyPath;
        }

        /// <summary>
        /// Fills both registration tables before any binding exists, default property names first;
        /// UIElement gets an action, so every FrameworkElement finds one by the base-type walk.
        /// </summary>
        static proBindingBase()
        {
            RegisterDefaultPropertyPathesForBuiltInElements();
            RegisterControlInitializing();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Binding group name. Bindings only bind in one group.
        /// </summary>
        public String BindingGroup { get; set; }

        /// <summary>
        /// Path to field in UIElement (like Text)
        /// </summary>
        public String ElementPropertyPath { get; set; }

        /// <summary>
        /// Path to field in DataContext object (like Name.Text)
        /// </summary>
        public String Path { get; set; }

        protected internal proFormBase ProFormBase
        {
            get
            {
                // A read while no element is attached still marks the search done, so the result
                // stays null until Kill resets the flag.
                if (_proFormBase == null && !_isFormSearched)
                {
                    _isFormSearched = true;
                    if (uiElement != null)
                    {
                        _proFormBase = uiElement.FindAncestor<proFormBase>();
                    }
                }
                return _proFormBase;
            }
        }

        public virtual FrameworkElement UIElement
        {
            get { return uiElement; }
            internal set
            {
                // The default path is resolved while uiElement still holds the previous element;
                // on a first assignment that is null, so GetDefaultElementPropertyPath returns
                // null instead of throwing for an unregistered type.
                if (value != null && String.IsNullOrEmpty(ElementPropertyPath))
                {
                    ElementPropertyPath = GetDefaultElementPropertyPath(value);
                }

                // Handlers must come off the old element, using the current Mode, before the field
                // changes; otherwise they would stay attached to it.
                if (uiElement != null)
                {
                    RemoveEventHandlers();
                }

                uiElement = value;
                SetEventHandlers();

                // Visibility and IsEnabled targets start collapsed or disabled (IsEnabled only for
                // a Control) until FromData writes the data value.
                if (value != null)
                {
                    if (ElementPropertyPath == "Visibility")
                    {
                        value.Visibility = Visibility.Collapsed;
                    }

                    if (ElementPropertyPath == "IsEnabled")
                    {
                        if (value is Control)
                        {
                            value.IsEnabled = false;
                        }
                    }
                }
            }
        }

        public proBindingTriggerMode Mode
        {
            get { return _mode; }
            set
            {
                // Handlers are removed under the old mode and added under the new one; swapping
                // the order would leave the old mode's handlers attached.
                RemoveEventHandlers();
                _mode = value;
                SetEventHandlers();
            }
        }

        internal Object CurrentDataContext
        {
            get { return _currentDataContext; }
            set
            {
                // Unsubscribing reads the old object with the current Path, so the old chain is
                // released before the new context is watched; derived classes then get the old
                // value through CurrentDataContextChanged.
                var oldValue = _currentDataContext;

                RemoveHandlerForPropertyChangedEvent();

                _currentDataContext = value;

                SetHandlerForPropertyChangedEvent();

                CurrentDataContextChanged(oldValue);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Mirror of SetEventHandlers: each Mode detaches what SetEventHandlers attached for it,
        /// and DataContextChanged is removed in every mode.
        /// </summary>
        private void RemoveEventHandlers()
        {
            if (uiElement != null)
            {
                switch (Mode)
                {
                    case proBindingTriggerMode.Default:
                        ProcessInitializationForRegisteredControl(uiElement, false);
                        break;
                    case proBindingTriggerMode.OnKeyUpAndLostFocus:
                        SetupToKeyUpAndLostFocus(false);
                        break;
                    case proBindingTriggerMode.OnFocusChanged:
                        SetupToKeyUpAndLostFocus(false, false);
                        break;
                    case proBindingTriggerMode.OnUpdateCall:
                        break;
                }

                uiElement.DataContextChanged -= UiElementOnDataContextChanged;
            }
        }

        /// <summary>
        /// A null DataContext keeps the previous CurrentDataContext in place; FromData runs either
        /// way to push the current value to the element.
        /// </summary>
        public virtual void Bind()
        {
            if (uiElement != null)
            {
                if (uiElement.DataContext != null)
                {
                    CurrentDataContext = uiElement.DataContext;
                }

                FromData();
            }
        }

        /// <summary>
        /// Order matters: Unbind clears CurrentDataContext while uiElement is still set, then
        /// UIElement = null detaches the element handlers, and the final FromData runs with no
        /// element attached.
        /// </summary>
        public virtual void Kill()
        {
            Unbind();
            BoundControls.Remove(this);
            _proFormBase = null;
            _isFormSearched = false;
            UIElement = null;
            FromData();
        }

        /// <summary>
        /// Called when current datacontext was changed
        /// </summary>
        protected virtual void CurrentDataContextChanged(Object oldDataContext)
        {
        }

        /// <summary>
        /// Clears only when an element is attached, which releases every PropertyChanged
        /// subscription through the CurrentDataContext setter.
        /// </summary>
        internal virtual void Unbind()
        {
            if (uiElement != null)
            {
                CurrentDataContext = null;
            }
        }

        /// <summary>
        /// A new DataContext on the element rebinds, moving the PropertyChanged subscriptions to
        /// the new object and refreshing the element.
        /// </summary>
        private void UiElementOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Bind();
        }

        #endregion

        #region Private event handlers

        private void onUiElement_Loaded(object sender, RoutedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender;

            BoundControls.Add(this, frameworkElement);
            // Assigning UIElement resolves a default path if needed and attaches the Mode's
            // handlers; in design mode no data is bound.
            UIElement = frameworkElement;

            if (!DesignerProperties.GetIsInDesignMode(UIElement))
            {
                Bind();
            }
        }

        private void onUIElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloads inside the designer leave the binding attached.
            if (UIElement != null && !DesignerProperties.GetIsInDesignMode(UIElement))
            {
                Kill();
            }
        }

        private void SetEventHandlers()
        {
            if (uiElement != null)
            {
                // Default uses the registered action for the element's type, OnKeyUpAndLostFocus
                // writes back on KeyUp and LostFocus, OnFocusChanged on LostFocus only, and
                // OnUpdateCall attaches nothing.
                switch (Mode)
                {
                    case proBindingTriggerMode.Default:
                        ProcessInitializationForRegisteredControl(uiElement, true);
                        break;
                    case proBindingTriggerMode.OnKeyUpAndLostFocus:
                        SetupToKeyUpAndLostFocus(true);
                        break;
                    case proBindingTriggerMode.OnFocusChanged:
                        SetupToKeyUpAndLostFocus(true, false);
                        break;
                    case proBindingTriggerMode.OnUpdateCall:
                        break;
                }

                uiElement.DataContextChanged += UiElementOnDataContextChanged;
            }
        }

        /// <summary>
        /// Starts the Loaded/Unloaded lifecycle; until Loaded fires the binding has no element.
        /// </summary>
        internal void Follow(FrameworkElement element)
        {
            element.Loaded += onUiElement_Loaded;
            element.Unloaded += onUIElement_Unloaded;
        }


        /// <summary>
        /// isInitializing chooses subscribe or unsubscribe; setupForKeyUp false limits the change
        /// to LostFocus.
        /// </summary>
        private void SetupToKeyUpAndLostFocus(bool isInitializing, bool setupForKeyUp = true)
        {
            if (setupForKeyUp)
            {
                if (isInitializing)
                {
                    uiElement.KeyUp += Element_KeyUp;
                }
                else
                {
                    uiElement.KeyUp -= Element_KeyUp;
                }
            }

            if (isInitializing)
            {
                uiElement.LostFocus += Element_FocusChanged;
            }
            else
            {
                uiElement.LostFocus -= Element_FocusChanged;
            }
        }

        protected virtual void FromData()
        {
            // This method realization is in derived class
        }

        protected virtual void ToData()
        {
            // This method realization is in derived class
        }

        /// <summary>
        /// Used by handlers that already know the new value, such as the selector handler; the
        /// value is stored before ToData so ToData can read it.
        /// </summary>
        public void ProcessValueToData(Object value)
        {
            JustChangedValue = value;
            ToData();
        }

        #region Element event handlers

        private void Element_FocusChanged(object sender, RoutedEventArgs e)
        {
            ToData();
        }

        private void Element_KeyUp(object sender, KeyEventArgs e)
        {
            ToData();
        }

        #endregion
        #endregion

        #region Internal utility methods

        /// <summary>
        /// Example: a CheckBox has no entry of its own, so the walk goes on to ToggleButton, then
        /// ButtonBase, whose action subscribes Click; a TextBlock reaches UIElement and gets KeyUp
        /// and LostFocus. The first registered type found stops the walk.
        /// </summary>
        private void ProcessInitializationForRegisteredControl(FrameworkElement frameworkElement, bool isInitializing)
        {
            Type type = frameworkElement.GetType();
            do
            {
                if (RegisteredControlsForBindingInitialization.ContainsKey(type))
                {
                    var action = RegisteredControlsForBindingInitialization[type];
                    action(frameworkElement, isInitializing, this);
                    return;
                }

                type = type.BaseType;
            } while (type != null);

            throw new InvalidOperationException("There is no default initialization action for control " + frameworkElement.GetType());
        }
        #endregion

        #region Public utility methods
        /// <summary>
        /// With reReregisterIfExists true an existing action is replaced; with false a second
        /// registration for the same type throws.
        /// </summary>
        public static void RegisterControlForBindingInitialization<TElType>(Action<UIElement, Boolean, proBindingBase> initializationAction, Boolean reReregisterIfExists = true) where TElType : UIElement
        {
            Type theType = typeof(TElType);
            if (RegisteredControlsForBindingInitialization.ContainsKey(theType))
            {
                if (!reReregisterIfExists)
                {
                    throw new InvalidOperationException("Element is already registered for initialization");
                }

                RegisteredControlsForBindingInitialization.Remove(theType);
            }

            RegisteredControlsForBindingInitialization.Add(theType, initializationAction);
        }

        /// <summary>
        /// Same replace-or-throw rule as RegisterControlForBindingInitialization, applied to
        /// default element property names.
        /// </summary>
        public static void RegisterDefaultElementPropertyPath<TElType>(String propertyPath, bool reReregisterIfExists = true) where TElType : UIElement
        {
            Type theType = typeof(TElType);
            if (RegisteredDefaultPropertyPathes.ContainsKey(theType))
            {
                if (!reReregisterIfExists)
                {
                    throw new InvalidOperationException("Element is already registered for default property path");
                }

                RegisteredDefaultPropertyPathes.Remove(theType);
            }

            RegisteredDefaultPropertyPathes.Add(theType, propertyPath);
        }

        /// <summary>
        /// Runs once from the static constructor. Each action adds its handler when isInitializing
        /// is true and removes the same handler when false; the Selector entry passes
        /// reReregisterIfExists false, which cannot throw here since no Selector entry exists yet.
        /// </summary>
        private static void RegisterControlInitializing()
        {
            // UIElement
            RegisterControlForBindingInitialization<UIElement>((control, isInitializing, binding) =>
                                                                   {
                                                                       // Fallback for elements with no closer registration:
                                                                       // write back on key release and on focus loss.
                                                                       binding.SetupToKeyUpAndLostFocus(isInitializing);
                                                                   });


            // Selector
            RegisterControlForBindingInitialization<Selector>(
                (control, isInitializing, binding) =>
                {
                    var selector = (Selector)control;
                    if (isInitializing)
                    {
                        selector.SelectionChanged += binding.ElementAsSelector_SelectionChanged;
                    }
                    else
                    {
                        selector.SelectionChanged -= binding.ElementAsSelector_SelectionChanged;
                    }

                }, false);

            // ButtonBase
            RegisterControlForBindingInitialization<ButtonBase>(
                (control, isInitializing, binding) =>
                    {
                        var button = (ButtonBase)control;
                        if (isInitializing)
                        {
                            button.Click += binding.Element_MouseClick;
                        }
                        else
                        {
                            button.Click -= binding.Element_MouseClick;
                        }
                    });

            // TextBox
            RegisterControlForBindingInitialization<TextBox>((element, isInitializing, binding) =>
                                                                 {
                                                                     var textBox = (TextBox)element;
                                                                     if (isInitializing)
                                                                     {
                                                                         textBox.TextChanged += binding.TextBoxOnTextChanged;
                                                                     }
                                                                     else
                                                                     {
                                                                         textBox.TextChanged -= binding.TextBoxOnTextChanged;
                                                                     }
                                                                 });

        }

        private void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            ToData();
        }

        private void Element_MouseClick(object sender, RoutedEventArgs e)
        {
            ToData();
        }

        private void ElementAsSelector_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Selector selector = (Selector)sender;
                // Reads the first newly selected item's property named by SelectedValuePath, e.g.
                // "Id" gives that item's Id, and writes it back through ProcessValueToData.
                Object val = e.AddedItems[0].GetProperty(selector.SelectedValuePath);
                ProcessValueToData(val);
            }
            catch (IndexOutOfRangeException)
            {
            }
        }

        #endregion

        /// <summary>
        /// CheckBox and RadioButton get their own entries because the base-type walk would
        /// otherwise reach ButtonBase and pick Content.
        /// </summary>
        private static void RegisterDefaultPropertyPathesForBuiltInElements()
        {
            RegisterDefaultElementPropertyPath<TextBlock>("Text");
            RegisterDefaultElementPropertyPath<TextBox>("Text");
            RegisterDefaultElementPropertyPath<Selector>("SelectedValue");
            RegisterDefaultElementPropertyPath<CheckBox>("IsChecked");
            RegisterDefaultElementPropertyPath<RadioButton>("IsChecked");
            RegisterDefaultElementPropertyPath<ButtonBase>("Content");
            RegisterDefaultElementPropertyPath<Image>("Source");
        }

        /// <summary>
        /// For a ComboBox the walk passes ComboBox and reaches Selector, returning "SelectedValue";
        /// null means no type in the chain is registered.
        /// </summary>
        private static String SearchForUIElementDefaultPropertyPath(Type type)
        {
            do
            {
                if (RegisteredDefaultPropertyPathes.ContainsKey(type))
                {
                    return RegisteredDefaultPropertyPathes[type];
                }

                type = type.BaseType;
            } while (type != null);

            return null;
        }

        /// <summary>
        /// Gets default UI element path
        /// </summary>
        /// <param name="element">Element for finding the path</param>
        /// <returns>Default element path</returns>
        protected virtual String GetDefaultElementPropertyPath(FrameworkElement element)
        {
            // Sources are tried in order: registered names, element.GetDefaultElementPath, an
            // inherited [ContentProperty] name, then a property among the type's default members
            // (an indexer named by [DefaultMember]).
            Type elementType = element.GetType();

            //Or manual in registered pathes
            String manualPath = SearchForUIElementDefaultPropertyPath(elementType);
            if (manualPath != null)
            {
                return manualPath;
            }

            //First trying standart royal WPF "DefaultElementPath"
            String elementPath = element.GetDefaultElementPath();
            if (elementPath != null)
            {
                return elementPath;
            }

            {   //Second - [ContentProperty] attributes
                Object attribute = elementType.GetCustomAttributes(typeof(ContentPropertyAttribute), inherit: true).SingleOrDefault();
                if (attribute != null)
                {
                    String propertyName = ((ContentPropertyAttribute)attribute).Name;
                    if (!String.IsNullOrEmpty(propertyName))
                    {
                        return propertyName;
                    }
                }
            }

            {//Or custom indexed property
                MemberInfo[] members = elementType.GetDefaultMembers();
                foreach (MemberInfo member in members)
                {
                    if (member.MemberType == MemberTypes.Property)
                    {
                        String name = member.Name;
                        if (!String.IsNullOrEmpty(name))
                        {
                            return name;
                        }
                    }
                }
            }

            // An unresolved path throws only for an attached element outside the designer;
            // otherwise null is returned.
            if (UIElement != null && !DesignerProperties.GetIsInDesignMode(UIElement))
            {
                throw new KeyNotFoundException("You must register default property for " + elementType.FullName);
            }

            return null;
        }


        private void SetHandlerForPropertyChangedEvent()
        {
            if (_currentDataContext != null)
            {
                BindPropertyChanged(_currentDataContext, Path);
            }
        }

        #region Event handler catching
        /// <summary>
        /// Subscribes each object along Path, recursing one segment at a time: for "Name.Text" it
        /// watches the context under "Name.Text", then reads Name and watches that object under
        /// "Text". The last segment's value is not watched; a null path counts as empty, meaning
        /// the object itself is watched.
        /// </summary>
        private void BindPropertyChanged(object currentDataContext, string path)
        {
            if (path == null)
            {
                path = String.Empty;
            }

            SimpleBindPropertyChanged(currentDataContext, path);

            var dotIndex = path.IndexOf(".", StringComparison.Ordinal);
            if (dotIndex == -1)
            {
                return;
            }

            var nextPath = path.Substring(0, dotIndex);
            // The intermediate object is read at subscribe time; when the object before it reports
            // the segment changed, dataContext_PropertyChanging subscribes the path anew.
            object nextObject = currentDataContext.GetProperty(nextPath);
            string thePath = path.Substring(dotIndex + 1);
            BindPropertyChanged(nextObject, thePath);
        }

        /// <summary>
        /// Handles PropertyChanged from every watched object, using HandlingContext to find which
        /// segment that object guards; changes to its other properties are ignored.
        /// </summary>
        private void dataContext_PropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            String path;

            var dataContext = sender as INotifyPropertyChanged;
            if (dataContext != null && HandlingContext.TryGetValue(dataContext, out path))
            {
                // A change counts when it names the first segment of the remaining path or when the
                // whole object is watched; for "Name.Text", the top object matches "Name".
                if (path.Split('.')[0] == e.PropertyName || String.IsNullOrEmpty(path))
                {
                    // An object along the path was replaced, so the old chain is released and the
                    // new one is watched.
                    if (path.Contains("."))
                    {
                        RemoveHandlerForPropertyChangedEvent();
                        SetHandlerForPropertyChangedEvent();
                    }
                    // Listeners of DataContextPropertyChanged are told before the element is
                    // refreshed through dataContext_PropertyChanged.
                    InvokeDataContextPropertyChanged(sender, e);
                    dataContext_PropertyChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Override point for reacting to a watched change; the base refreshes the element from
        /// data.
        /// </summary>
        protected virtual void dataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTarget();
        }


        /// <summary>
        /// Public entry points for a manual refresh in either direction; under OnUpdateCall this
        /// class runs ToData only from UpdateSource and ProcessValueToData.
        /// </summary>
        public void UpdateTarget()
        {
            FromData();
        }

        public void UpdateSource()
        {
            ToData();
        }
        public event EventHandler<PropertyChangedEventArgs> DataContextPropertyChanged;

        protected void InvokeDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null invocation.
            var handler = DataContextPropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Objects that do not implement INotifyPropertyChanged are skipped, while
        /// BindPropertyChanged still goes on to deeper segments.
        /// </summary>
        private void SimpleBindPropertyChanged(object currentDataContext, string path)
        {
            var propertyChangedSource = currentDataContext as INotifyPropertyChanged;

            if (propertyChangedSource != null)
            {
                propertyChangedSource.PropertyChanged += dataContext_PropertyChanging;
                HandlingContext.Add(propertyChangedSource, path);
            }
        }

        private void UnbindPropertyChanged(object currentDataContext, string path)
        {
            if (path == null)
            {
                path = String.Empty;
            }
            SimpleUnbindPropertyChanged(currentDataContext);

            var dotIndex = path.IndexOf(".", StringComparison.Ordinal);
            if (dotIndex == -1)
            {
                return;
            }

            var nextPath = path.Substring(0, dotIndex);
            // Reads the intermediate object again; one replaced since subscribing is released by
            // RemoveHandlerForPropertyChangedEvent from HandlingContext.
            object nextObject = currentDataContext.GetProperty(nextPath);
            string thePath = path.Substring(dotIndex + 1);
            UnbindPropertyChanged(nextObject, thePath);
        }

        private void SimpleUnbindPropertyChanged(object currentDataContext)
        {
            var propertyChangedSource = currentDataContext as INotifyPropertyChanged;
            if (propertyChangedSource != null)
            {
                propertyChangedSource.PropertyChanged -= dataContext_PropertyChanging;
                HandlingContext.Remove(propertyChangedSource);
            }
        }

        private void RemoveHandlerForPropertyChangedEvent()
        {
            if (_currentDataContext != null)
            {
                UnbindPropertyChanged(_currentDataContext, Path);
            }
            // Objects no longer reached along the path are still watched; they are released too.
            foreach (INotifyPropertyChanged source in HandlingContext.Keys.ToArray())
            {
                // The keys are copied with ToArray first because this call removes from
                // HandlingContext, and a Dictionary cannot change while its keys are enumerated.
                SimpleUnbindPropertyChanged(source);
            }
        }

        #endregion

        /// <summary>
        /// Inside a proBindingWrapper the binding object itself becomes the value; on an element
        /// property it takes that property's name as ElementPropertyPath and registers itself with
        /// the element through proForm.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));

            object targetObject = target.TargetObject;
            object targetProperty = target.TargetProperty;

            if (targetObject is proBindingWrapper)
            {
                return this;
            }

            // Outside a wrapper the target property is a dependency property (Text, Visibility) or
            // a CLR property; either names the element path.
            var dependencyProperty = targetProperty as DependencyProperty;
            // The target object must be a FrameworkElement and a non-dependency target property a
            // PropertyInfo; other targets make the casts throw.
            ElementPropertyPath = dependencyProperty != null ? dependencyProperty.Name : ((PropertyInfo)targetProperty).Name;

            proForm.SetproBinding((FrameworkElement)targetObject, this);

            // The binding attaches through proForm instead of acting as the property's value:
            // UnsetValue leaves a dependency property as it was, and null leaves a CLR property unset.
            return dependencyProperty != null ? DependencyProperty.UnsetValue : null;
        }
    }
}
