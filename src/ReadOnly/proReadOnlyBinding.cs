using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Prometheus.Binding.Core;
using Prometheus.TypeUtility;

namespace Prometheus.Binding.ReadOnly
{
    /// <summary>
    /// Binding, which can only get value from DataContext object. Can not define back changes.
    /// </summary>
    [ContentProperty("Converter")]
    public class proReadOnlyBinding : proConvertableBinding
    {
        public proReadOnlyBinding()
            : this(String.Empty, String.Empty)
        {
        }

        public proReadOnlyBinding(String elementPropertyPath)
            : this(elementPropertyPath, String.Empty)
        {
        }

        public proReadOnlyBinding(String elementPropertyPath, String dataContextPropertyPath)
            : base(elementPropertyPath, dataContextPropertyPath)
        {
        }

        protected override void FromData()
        {
            Object dataValue;

            try
            {
                // A missing DataContext ends the refresh quietly and leaves the display as it was.
                dataValue = GetValueForTarget();
            }
            catch (SomethingInvalidException)
            {
                return;
            }

            SetValueToTarget(dataValue);
        }

        protected override void ToData()
        {
        }

        /// <summary>
        /// How is it group will be updayted.
        /// 
        /// If: 
        ///   UpdateTargetWhenGroupToData -> It will be updated when groupmate calls UpdateTarget in ToData
        ///   UpdateTargetWhenGroupFromData -> It will be updated when groupmate calls UpdateTarget in FromData
        ///   Both -> group
        ///   
        /// If:
        ///   UpdateSourceWhenGroupToData
        ///   UpdateSourceWhenGroupFromData
        ///   Both - no matter
        /// </summary>
        public GroupUpdateMode UpdateGroupMode { get; set; }


        /// <summary>
        /// Policy on setting value to Target. You may override this method
        /// </summary>
        /// <param name="dataValue">Value from data</param>
        public virtual void SetValueToTarget(Object dataValue)
        {
            if (uiElement != null)
            {
                try
                {
                    if (UIElement is TextBox)
                    {
                        if (ElementPropertyPath == "Text")
                        {
                            // Null text becomes an empty string before conversion, so a null value
                            // does not reach CastOrConvert on a TextBox.
                            if (dataValue == null)
                            {
                                dataValue = String.Empty;
                            }
                        }
                    }
                    dataValue = dataValue.CastOrConvert(TargetType);
                }
                catch (SomethingInvalidException)
                {
                    throw new InvalidOperationException();
                }

                // A second check after conversion, because converting can itself yield null, and
                // TextBlock was not covered by the first one.
                if (UIElement is TextBlock || UIElement is TextBox)
                {
                    // So Data is null and we want to set TextBlock.Text property or TextBox.Text property
                    // to convert null to Empty string in order to avoid exception
                    if (ElementPropertyPath == "Text")
                    {
                        if (dataValue == null)
                        {
                            dataValue = String.Empty;
                        }
                    }
                }

                //If set incorrect value, we will see it, but not exception -  no matter
                try
                {
                    uiElement.SetProperty(ElementPropertyPath, dataValue);
                }
                catch (InvalidOperationException)
                {

                }

                try
                {
                    // Errors from group refreshes and FromDataProcessed handlers are wrapped, so
                    // the caller sees them as inner exceptions.
                    SetTargetValueChanged(dataValue);
                }
                catch (Exception exception)
                {
                    throw new Exception("Exception occured during FromDataProcessed call. See innerException", exception);
                }
            }
        }

        /// <summary>
        /// Event means that target value should be changed.
        /// </summary>
        protected void SetTargetValueChanged(object dataValue)
        {
            InvokeTargetValueChanged(dataValue);

            // A groupmate refreshed by a group refresh starts none of its own, so the refresh ends.
            if (ProFormBase != null && !_isGroupRefreshRunning)
            {
                _isGroupRefreshRunning = true;
                try
                {
                    // Only read-only bindings in this binding's group that opt into refresh on
                    // FromData are updated; ToArray snapshots the list before any of them run.
                    foreach (proBindingBase binding in this.ProFormBase.GetjBindingByParentIsThisAndBindingGroup(BindingGroup).Where(b => b is proReadOnlyBinding && (((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.UpdateTargetWhenGroupFromData || ((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.Both)).ToArray())
                    {
                        // Skipping itself prevents refreshing it twice.
                        if (binding != this)
                        {
                            binding.UpdateTarget();
                        }
                    }
                }
                finally
                {
                    _isGroupRefreshRunning = false;
                }
            }
        }

        /// <summary>
        /// Set while a group refresh runs; the UI runs on one thread.
        /// </summary>
        private static bool _isGroupRefreshRunning;

        /// <summary>
        /// Invokes when in FromData new data from data was processed
        /// You can set value to targer by SetValueToTarget(e.Data)
        /// If you set something for sender.TargetValue directly, it will be ignored.
        /// </summary>
        public event EventHandler<GenericEventArgs<object>> FromDataProcessed;
        public void InvokeTargetValueChanged(object val)
        {
            var handler = FromDataProcessed;
            if (handler != null)
            {
                handler(this, new GenericEventArgs<object>(val));
            }
        }

        /// <summary>
        /// 1) Get Property value.
        /// 2) Convert value to target type
        /// </summary>
        public virtual object GetValueForTarget()
        {
            if (uiElement != null)
            {
                if (uiElement.DataContext == null)
                {
                    throw new SomethingInvalidException();
                }

                // A missing property yields null rather than an error, so the target is still set,
                // to null or an empty string.
                if (uiElement.DataContext.HasProperty(Path))
                {
                    return Convert(uiElement.DataContext.GetProperty(Path));
                }
            }

            return null;
        }
    }
}
