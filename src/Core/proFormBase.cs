/*
 * Lets a form, which is a ContentPresenter, find and refresh the bindings that belong to it. Every
 * lookup filters the shared static proBindingBase.BoundControls collection. Each entry pairs a
 * binding (Key) with its element (Value), and a binding belongs to a form when its ProFormBase is
 * this instance. UpdateTarget and KillAllBindings both build on these filtered queries.
 */
using System.Collections.Generic;
using System.Linq;
using Prometheus.TypeUtility;
using System.Windows.Controls;
using System.Windows;

namespace Prometheus.Binding.Core
{
    /// <summary>
    /// Basisklasse für alle Formulare
    /// </summary>
    public class proFormBase : ContentPresenter
    {
        public proFormBase()
            : base()
        {
            this.Unloaded += new System.Windows.RoutedEventHandler( OnUnloaded );
        }

        private void OnUnloaded( object sender, System.Windows.RoutedEventArgs routedEventArgs )
        {
        }

        internal void KillAllBindings()
        {
            //weil ich nur noch ein BindingGroup pro Form habe kann ich hier auch alle killen:
            var allBindingsOfThis = proBindingBase.BoundControls.Where( b => b.Key.ProFormBase == this ).ToArray();

            foreach( var item in allBindingsOfThis )
                proBindingBase.BoundControls.Remove( item.Key );
        }

        /// <summary>
        /// Holt alle proBindings die zu diesem Formular gehören
        /// </summary>
        public IEnumerable<proBindingBase> GetjBindingByParentIsThis()
        {
            // ToArray returns a snapshot, so callers can loop over it while bindings are added to
            // or removed from BoundControls.
            return proBindingBase.BoundControls
                .Where( bc => bc.Key.ProFormBase == this )
                .Select( bc => bc.Key ).ToArray();
        }

        public IEnumerable<proBindingBase> GetjBindingByParentIsThisAndBindingGroup( string bindingGroupName )
        {
            return proBindingBase.BoundControls
                .Where( bc => bc.Key.ProFormBase == this
                    && bc.Key.BindingGroup == bindingGroupName ).Select( bc => bc.Key ).ToArray();
        }

        internal static void SetproBinding( FrameworkElement element, proBindingBase bindingBase )
        {
            // Hands the element to the binding's Follow method and does nothing else.
            bindingBase.Follow( element );
        }

        internal static proBindingBase GetproBinding( FrameworkElement element )
        {
            // Returns only the first binding found for the element; GetBindingsByElement returns
            // all of them.
            return proBindingBase.BoundControls.FirstOrDefault( b => b.Value == element ).Key;
        }

        public void UpdateTarget()
        {
            // Each binding refreshes its own target; a form with no bindings makes no calls.
            foreach( var item in this.GetjBindingByParentIsThis() )
                item.UpdateTarget();
        }

        public void UpdateTarget( string bindingGroupName )
        {
            foreach( var item in this.GetjBindingByParentIsThisAndBindingGroup( bindingGroupName ) )
                item.UpdateTarget();
        }

        /// <summary>
        /// Hilfsmethode: holt die Bindings, die mit dem Element verknüpft sind
        /// </summary>      
        public static proBindingBase[] GetBindingsByElement( UIElement element )
        {
            return proBindingBase.BoundControls
                .Where( bc => bc.Value == element ).Select( bc => bc.Key ).ToArray();
        }
    }
}
