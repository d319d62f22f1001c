using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace Prometheus.TypeUtility
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Value at a dotted path like "Name.Text". An empty path gives the object itself; a null on
        /// the way or a segment that is not a readable public property gives null.
        /// </summary>
        public static object GetProperty(this object obj, string path)
        {
            object value;
            return TryGetProperty(obj, path, out value) ? value : null;
        }

        /// <summary>
        /// Whether every segment of the path is a readable public property; an empty path is the
        /// object itself.
        /// </summary>
        public static bool HasProperty(this object obj, string path)
        {
            object value;
            return TryGetProperty(obj, path, out value);
        }

        /// <summary>
        /// Sets the property at the end of the dotted path. Throws InvalidOperationException when
        /// there is no writable property there; an exception of the setter arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        public static void SetProperty(this object obj, string path, object value)
        {
            int dotIndex = path.LastIndexOf('.');
            object owner = dotIndex == -1 ? obj : obj.GetProperty(path.Substring(0, dotIndex));
            PropertyInfo property = owner == null ? null : FindProperty(owner.GetType(), path.Substring(dotIndex + 1));
            if (property == null || property.GetSetMethod() == null)
            {
                throw new InvalidOperationException("There is no writable property " + path);
            }
            property.SetValue(owner, value, null);
        }

        /// <summary>
        /// The value as the given type, converted with the current culture. Throws
        /// SomethingInvalidException when it cannot be converted.
        /// </summary>
        public static object CastOrConvert(this object value, Type type)
        {
            if (value == null)
            {
                if (!type.IsValueType || Nullable.GetUnderlyingType(type) != null)
                {
                    return null;
                }
                throw new SomethingInvalidException();
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            if (value is bool && type == typeof(Visibility))
            {
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }

            try
            {
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(value.GetType()))
                {
                    return converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
                }

                converter = TypeDescriptor.GetConverter(value);
                if (converter.CanConvertTo(type))
                {
                    return converter.ConvertTo(null, CultureInfo.CurrentCulture, value, type);
                }

                return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                throw new SomethingInvalidException(ex);
            }
        }

        /// <summary>
        /// "hh:mm:ss" with the total hours, so a day and one hour gives "25:00:00".
        /// </summary>
        public static string ToHHMMSS(this TimeSpan span)
        {
            return String.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        private static bool TryGetProperty(object obj, string path, out object value)
        {
            value = obj;
            if (String.IsNullOrEmpty(path))
            {
                return true;
            }

            foreach (String name in path.Split('.'))
            {
                PropertyInfo property = value == null ? null : FindProperty(value.GetType(), name);
                if (property == null || property.GetGetMethod() == null)
                {
                    return false;
                }
                value = property.GetValue(value, null);
            }
            return true;
        }

        /// <summary>
        /// The most derived public instance property of that name, so a property hidden with new
        /// does not make the lookup ambiguous.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }
    }
}
