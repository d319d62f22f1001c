/*
 * Adds optional IValueConverter support: Convert turns a data value into the element property's
 * type and ConvertBack turns an element value into the data property's type, each passing
 * ConverterParameter and Culture. Without a Converter both return the value unchanged. Bind sets
 * Culture from the element's language before the base Bind pushes data.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Prometheus.Binding.Core;
using Prometheus.TypeUtility;

namespace Prometheus.Binding.ReadOnly
{
    /// <summary>
    /// A base for bindings with convertation supporting
    /// </summary>
    [ContentProperty("Converter")]
    public abstract class proConvertableBinding : proBindingBase
    {
        private CultureInfo _culture;

        protected proConvertableBinding(String elementPropertyPath, String dataContextPropertyPath)
            : base(elementPropertyPath, dataContextPropertyPath)
        {
        }

        /// <summary>
        /// Value converter
        /// </summary>
        public IValueConverter Converter { get; set; }

        /// <summary>
        /// Converter parameter (optional)
        /// </summary>
        public Object ConverterParameter { get; set; }

        /// <summary>
        /// Source object type
        /// </summary>
        protected Type SourceType
        {
            // Resolves Path as one property name on the data context's runtime type; a dotted Path
            // such as "Name.Text" matches no property, so Object is returned, as it is with no
            // data context.
            get
            {
                if (CurrentDataContext != null)
                {
                    PropertyInfo property = CurrentDataContext.GetType().GetProperty(Path);
                    if (property != null)
                    {
                        return property.PropertyType;
                    }
                }

                return typeof(Object);
            }
        }

        /// <summary>
        /// Target object type
        /// </summary>
        public String ElementPropertyType { get; set; }

        /// <summary>
        /// Target object type
        /// </summary>
        protected Type TargetType
        {
            // Order: no element path throws, an explicit ElementPropertyType is resolved by
            // Type.GetType (null for a name it cannot find), then the element's reflected property
            // type, else Object.
            get
            {
                if (String.IsNullOrEmpty(ElementPropertyPath))
                {
                    throw new InvalidOperationException("Can not find default property for " + UIElement.GetType().FullName);
                }

                if (!String.IsNullOrEmpty(ElementPropertyType))
                {
                    return Type.GetType(ElementPropertyType);
                }

                if ((uiElement != null))
                {
                    PropertyInfo property = uiElement.GetType().GetProperty(ElementPropertyPath);
                    if (property != null)
                    {
                        return property.PropertyType;
                    }
                }

                return typeof(Object);
            }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        /// <summary>
        /// Converts value 
        /// </summary>
        protected object Convert(object value)
        {
            if (Converter != null)
            {
                return Converter.Convert(value, TargetType, ConverterParameter, Culture);
            }

            return value;
        }

        /// <summary>
        /// Converts value back (use when set data from UIElement)
        /// </summary>
        protected object ConvertBack(object value)
        {
            if (Converter != null)
            {
                return Converter.ConvertBack(value, SourceType, ConverterParameter, Culture);
            }

            return value;
        }

        public override void Bind()
        {
            if (uiElement != null)
            {
                // Each Bind replaces Culture with one built from the element's Language tag, e.g.
                // "en-US", so a value set earlier is overwritten; the base Bind then runs FromData
                // with it.
                _culture = new CultureInfo(uiElement.Language.IetfLanguageTag);
            }
            base.Bind();
        }
    }
}
