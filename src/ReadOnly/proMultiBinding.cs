/*
 * Aggregates several child bindings: their values are collected in order and combined by an
 * IMultiConverter into one target value. Children sit as proBindingWrapper objects in
 * BindingWrappers, which XAML content fills, and Bindings projects each wrapper to its inner
 * binding. Bind gives each child an element path that matches nothing, subscribes to its
 * FromDataProcessed and binds it, so a data change in any child triggers UpdateTarget on the
 * parent. Unbind removes those subscriptions, and setting UIElement pushes the element to every
 * child before the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Prometheus.TypeUtility;

namespace Prometheus.Binding.ReadOnly
{
    [ContentProperty("BindingWrappers")]
    public class proMultiBinding : proReadOnlyBinding
    {
        public proMultiBinding()
            : this(null)
        {
        }

        public proMultiBinding(String elementPropertyPath)
            : base(elementPropertyPath)
        {
            BindingWrappers = new List<proBindingWrapper>(2);
            // A wrapper whose Binding is not a proReadOnlyBinding makes this cast fail when
            // Bindings is read.
            Bindings = new ListWrapper<proReadOnlyBinding, proBindingWrapper>(
                BindingWrappers, (proBindingWrapper input) => (proReadOnlyBinding)input.Binding);
        }

        public IMultiConverter MultiConverter { set; get; }

        public IEnumerable<proReadOnlyBinding> Bindings { private set; get; }



        public List<proBindingWrapper> BindingWrappers { set; get; }

        public override FrameworkElement UIElement
        {
            internal set
            {
                // Children get the element first, so they are attached by the time the parent's
                // own setter runs.
                foreach (var binding in Bindings)
                    binding.UIElement = value;
                base.UIElement = value;
            }
            get { return base.UIElement; }
        }

        public override object GetValueForTarget()
        {
            // Checked on each call, so MultiConverter may be assigned any time before a value is
            // first requested.
            if (MultiConverter == null)
                throw new InvalidOperationException("You must provide value for MultiConverter");
            // Values keep the children's order: two children yielding 3 and 7 pass [3, 7] to
            // Convert.
            var values = Bindings.Select(b => b.GetValueForTarget()).ToArray();
            return MultiConverter.Convert(values);
        }

        internal override void Unbind()
        {
            foreach (var binding in Bindings)
            {
                binding.FromDataProcessed -= UpdateOnChildrenDataContextChanged;
                binding.Unbind();
            }
            // Runs after every child is unbound, so the parent's FromData sees the children
            // already detached.
            FromData();
        }

        public override void Bind()
        {
            foreach (var binding in Bindings)
            {
                //make invalid path. It will be ignored.
                binding.ElementPropertyPath = "The path does not exist. So binding cannot bring the value by FromData call";
                //listen for children DataContextChanging
                binding.FromDataProcessed += UpdateOnChildrenDataContextChanged;
                binding.Bind();
            }
            // Runs once all children are bound and subscribed, so the parent's FromData sees them
            // ready.
            FromData();
        }

        /// <summary>
        /// Any single child finishing FromData recomputes the whole aggregate.
        /// </summary>
        private void UpdateOnChildrenDataContextChanged(object o, GenericEventArgs<object> genericEventArgs)
        {
            UpdateTarget();
        }
    }
}
