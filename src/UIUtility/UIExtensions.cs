using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Prometheus.UIUtility
{
    public static class UIExtensions
    {
        /// <summary>
        /// Nearest ancestor of type T, or null. The visual tree reaches the content of a
        /// ContentPresenter; the logical tree goes from content to its ContentControl.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element, bool useVisualTree = true) where T : DependencyObject
        {
            DependencyObject parent = element;
            do
            {
                parent = useVisualTree ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent);
            } while (parent != null && !(parent is T));
            return (T)parent;
        }

        /// <summary>
        /// The element, then each visual parent up to the root.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualAncestorsAndSelf(this DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = VisualTreeHelper.GetParent(current))
            {
                yield return current;
            }
        }

        /// <summary>
        /// Lets an element show the message itself through a public bool ShowUIError(string) of its
        /// class. False means it has none, and the default visuals apply.
        /// </summary>
        public static bool ShowUIError(this FrameworkElement element, string errorMessage)
        {
            MethodInfo method = element.GetType().GetMethod("ShowUIError", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string) }, null);
            if (method == null || method.ReturnType != typeof(bool))
            {
                return false;
            }
            return (bool)method.Invoke(element, new object[] { errorMessage });
        }

        /// <summary>
        /// The property that the element type's DefaultPropertyAttribute names, or null.
        /// </summary>
        public static string GetDefaultElementPath(this FrameworkElement element)
        {
            var attribute = (DefaultPropertyAttribute)Attribute.GetCustomAttribute(element.GetType(), typeof(DefaultPropertyAttribute), true);
            return attribute == null ? null : attribute.Name;
        }
    }
}
