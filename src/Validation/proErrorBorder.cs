/*
 * A content control that uses its own default style key and adds a ToolTip dependency property.
 * Each instance starts with a tooltip placed to the right.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prometheus.Binding.Validation
{
    public class proErrorBorder : ContentControl
    {
        /// <summary>
        /// Registered on this type under the name ToolTip, so it is a separate property from
        /// FrameworkElement.ToolTip, which the CLR property below hides.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(ToolTip), typeof(proErrorBorder));

        public proErrorBorder()
        {
            DefaultStyleKey = typeof(proErrorBorder);
            // Each instance gets its own ToolTip here, not a shared default from metadata.
            ToolTip = new ToolTip { Placement = System.Windows.Controls.Primitives.PlacementMode.Right };
        }

        public ToolTip ToolTip
        {
            get { return (ToolTip)GetValue(ToolTipProperty); }
            set { SetValue(ToolTipProperty, value); }
        }
    }
}
