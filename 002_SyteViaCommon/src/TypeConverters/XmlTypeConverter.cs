using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace SyteVia.Common.TypeConverters
{
	/// <summary>
	/// Generically converts any object to/from XML.  More complex transformations may be necessary for unique hierarchies.
	/// </summary>
	public class XmlTypeConverter <RequiredBaseType>: TypeConverter
	{
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to
		/// the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
		/// <returns>true if this object can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Allow conversion from a string.
			if (sourceType == typeof(string))
			{
				// Strings are the only format this converter reads itself; every other source type
				// is left to the base class.
				return true;
			}

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			//Simple check:  XML text is the one destination that ConvertTo writes itself.
			if (destinationType == typeof(string))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture.</param>
		/// <returns>An <see cref="System.Object" /> that represents the converted object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// A null value converts to null and is never parsed.
			if (object.ReferenceEquals(value, null))
			{
				return null;
			}

			if (value is string)
			{
				// The cast throws InvalidCastException if the override returns an object that is
				// not a RequiredBaseType, and it passes null through only when RequiredBaseType is
				// a reference type.
				return (RequiredBaseType)GetObjectFromXml((string)value);
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">An <see cref="CultureInfo" />. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The <see cref="Object" /> to convert.</param>
		/// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Values that are not RequiredBaseType, including null, fall through to the base
				// converter.
				if (value is RequiredBaseType)
				{
					return GetXmlFromObject((RequiredBaseType)value);
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Derived classes override this to parse the XML; the base version returns null for any
		/// input.
		/// </summary>
		protected virtual object GetObjectFromXml(string xml)
		{
			return null;
		}

		/// <summary>
		/// Derived classes override this to write the XML; the base version returns an empty
		/// string.
		/// </summary>
		protected virtual string GetXmlFromObject(RequiredBaseType item)
		{
			return string.Empty;
		}
	}
}
