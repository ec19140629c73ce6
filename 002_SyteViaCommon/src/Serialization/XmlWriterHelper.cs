/*
 * Wraps another XmlWriter and adds helpers that write one element per value, marking absent values
 * with an xsi:nil="true" attribute instead of leaving the element out. The typed helpers cover
 * CDATA strings, Guids, nullable structs, enums and base64 byte ranges. The WriteObject overloads
 * hand whole objects to an XmlSerializer from XmlSerializerCache, optionally renaming the root
 * element and adding extra types. Helpers write straight to the inner writer, while the overridden
 * XmlWriter members forward to it, with WriteString first removing characters XML 1.0 forbids. All
 * state lives in the inner writer, so output follows call order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;




namespace SyteVia.Common.Serialization
{
	/// <summary>
	/// This is a wrapper class around the native .NET XmlWriter class. It exposes general methods to write out
	/// certain common .NET types (such as bools, nullables, datetimes, etc (and most importantly base 64) and
	/// simplifies the code needed to create an XML document.
	/// </summary>
	/// <example>
	/// For example the raw XmlWriter:
	/// <code>
	/// XmlWriter.WriteStartElement(this.Name);
    /// if (MyMemberClass != null)
    /// {
    ///		 this.MyMemberClass.Serialize(this.XmlWriter);
    ///	}
    /// else
    ///	{
    ///		XmlWriter.WriteStartElement("MyMemberClass");
    ///		XmlWriter.WriteAttributeString("nil", "http://www.w3.org/2001/XMLSchema-instance", "true");
    ///		XmlWriter.WriteEndElement();
    ///	}
    /// XmlWriter.WriteEndElement();
	/// </code>
	/// 
	/// is now replaced with <see cref="XmlWriterHelper"/>:
	/// <code>
	/// XmlWriter.WriteObject(this.Name, MyMemberClass);
	/// </code>
	/// </example>
	public class XmlWriterHelper : XmlWriter
	{
		#region Constructors

		/// <summary>
		/// Stores the writer that every member forwards to; there is no null check, so a null
		/// writer surfaces as a NullReferenceException on the first write.
		/// </summary>
		public XmlWriterHelper(XmlWriter xmlWriter)
		{
			this.XmlWriter = xmlWriter;
		}

		#endregion

		#region Properties

		private XmlWriter xmlWriter = null;
		/// <summary>
		/// Can be reassigned mid-document; later calls then go to the new writer, while elements
		/// opened on the old one stay open there.
		/// </summary>
		public XmlWriter XmlWriter
		{
			get { return xmlWriter; }
			set { xmlWriter = value; }
		}

		#endregion

		#region Methods

		#region Write primitive helper functions

		public void WriteElement(string name)
		{
			 WriteElement(name, null);
		}

		/// <summary>
		/// Writes the value through the inner writer's WriteValue, which formats it by its runtime
		/// type; when SafeValue.IsNull returns true the element is written empty with
		/// xsi:nil="true". The one-argument overload always takes this nil path.
		/// </summary>
		public void WriteElement(string name, object value)
		{
			XmlWriter.WriteStartElement(name);

			if (!SafeValue.IsNull(value))
			{
				XmlWriter.WriteValue(value);
			}
			else
			{
				// The nil attribute has to go here, while the start tag is still open and before
				// any content.
				WriteNullTagLiteral();
			}

			XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Same null handling as WriteElement, but a non-null string goes inside a CDATA section,
		/// so markup characters in it are not escaped.
		/// </summary>
		public void WriteElementCData(string name, string value)
		{
			XmlWriter.WriteStartElement(name);
			if (SafeValue.IsNull(value))
			{
				WriteNullTagLiteral();
			}
			else
			{
				XmlWriter.WriteCData(value);
			}

			XmlWriter.WriteEndElement();
		}

		public void WriteElementGuid(string name, Guid value)
		{
			// Guid.ToString() gives the hyphenated 36-character form.
			XmlWriter.WriteElementString(name, value.ToString());
		}

		public void WriteElementNullableGuid(string name, Guid? value)
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(name);
			}
			else
			{
				WriteElementGuid(name, value.Value);
			}
		}

		/// <summary>
		/// An empty nullable becomes a nil element through WriteElement(name); otherwise the value
		/// is formatted with its own ToString, which for types such as double or DateTime follows
		/// the current culture, unlike the WriteValue path in WriteElement.
		/// </summary>
		public void WriteElementNullable<T>(string name, T? value)
			where T : struct
		{
			if (SafeValue.IsNull(value) || !value.HasValue)
			{
				WriteElement(name);
				return;
			}

			XmlWriter.WriteElementString(name, value.ToString());
		}

		/// <summary>
		/// A null buffer gives a nil element; otherwise count bytes starting at index are
		/// base64-encoded, so 3 bytes become 4 characters and 4 bytes become 8 with padding. A
		/// count of 0 gives an empty element without nil.
		/// </summary>
		public void WriteElementBase64(string name, byte[] buffer, int index, int count)
		{
			if (buffer == null)
			{
				WriteElement(name);
				return;
			}

			XmlWriter.WriteStartElement(name);
			XmlWriter.WriteBase64(buffer, index, count);
			XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// T may be any struct; for an enum, ToString gives the member name, a comma-separated list
		/// for combined flags, or the number when no name matches.
		/// </summary>
		public void WriteElementEnum<T>(string name, T value)
			where T : struct
		{
			XmlWriter.WriteStartElement(name);
			XmlWriter.WriteValue(value.ToString());
			XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The null test uses HasValue alone, and the start and end tags are written here, so an
		/// empty value becomes a nil element with the given name.
		/// </summary>
		public void WriteElementNullableEnum<T>(string name, T? value)
			where T : struct
		{
			XmlWriter.WriteStartElement(name);

			if (!value.HasValue)
			{
				WriteNullTagLiteral();
			}
			else
			{
				XmlWriter.WriteValue(value.Value.ToString());
			}

			XmlWriter.WriteEndElement();
		}

		#endregion

		#region Write objects

		/// <summary>
		/// A null value becomes a nil element called name. With a null or empty name, the
		/// serializer for the value's runtime type writes its own default root; otherwise the name
		/// becomes an XmlRootAttribute and the call moves to the root-attribute overload. Using
		/// value.GetType() instead of T means a derived instance is serialized as its own type.
		/// </summary>
		public void WriteObject<T>(string name, T value)
			where T : class
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(name);
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				XmlSerializer serializer = XmlSerializerCache.Create(value.GetType());
				serializer.Serialize(XmlWriter, value);
				return;
			}

			XmlRootAttribute rootAttribute = new XmlRootAttribute(name);
			WriteObject<T>(rootAttribute, value);
		}

		/// <summary>
		/// Follows the same path as the two-argument overload, with extraTypes passed on to
		/// XmlSerializerCache.Create.
		/// </summary>
		public void WriteObject<T>(string name, T value, Type[] extraTypes)
			where T : class
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(name);
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				XmlSerializer serializer = XmlSerializerCache.Create(value.GetType(), extraTypes);
				serializer.Serialize(XmlWriter, value);
				return;	
			}

			XmlRootAttribute rootAttribute = new XmlRootAttribute(name);
			WriteObject<T>(rootAttribute, value, extraTypes);
		}

		/// <summary>
		/// A null value writes a nil element named after rootAttribute.ElementName, so
		/// rootAttribute itself must not be null.
		/// </summary>
		public void WriteObject<T>(XmlRootAttribute rootAttribute, T value)
			where T : class
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(rootAttribute.ElementName);
				return;
			}

			XmlSerializer serializer = XmlSerializerCache.Create(value.GetType(), rootAttribute);
			serializer.Serialize(XmlWriter, value);
		}

		public void WriteObject<T>(XmlRootAttribute rootAttribute, T value, Type[] extraTypes)
			where T : class
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(rootAttribute.ElementName);
				return;
			}

			XmlSerializer serializer = XmlSerializerCache.Create(value.GetType(), rootAttribute, extraTypes);
			serializer.Serialize(XmlWriter, value);
		}

		/// <summary>
		/// Non-generic twin of the generic overloads with identical steps; a caller whose argument
		/// is typed as object lands here.
		/// </summary>
		public void WriteObject(string name, object value)
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(name);
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				XmlSerializer serializer = XmlSerializerCache.Create(value.GetType());
				serializer.Serialize(XmlWriter, value);
				return;
			}

			XmlRootAttribute rootAttribute = new XmlRootAttribute(name);
			WriteObject(rootAttribute, value);
		}

		public void WriteObject(string name, object value, Type[] extraTypes)
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(name);
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				XmlSerializer serializer = XmlSerializerCache.Create(value.GetType(), extraTypes);
				serializer.Serialize(XmlWriter, value);
				return;
			}

			XmlRootAttribute rootAttribute = new XmlRootAttribute(name);
			WriteObject(rootAttribute, value, extraTypes);
		}

		public void WriteObject(XmlRootAttribute rootAttribute, object value)
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(rootAttribute.ElementName);
				return;
			}

			XmlSerializer serializer = XmlSerializerCache.Create(value.GetType(), rootAttribute);
			serializer.Serialize(XmlWriter, value);
		}

		public void WriteObject(XmlRootAttribute rootAttribute, object value, Type[] extraTypes)
		{
			if (SafeValue.IsNull(value))
			{
				WriteElement(rootAttribute.ElementName);
				return;
			}

			XmlSerializer serializer = XmlSerializerCache.Create(value.GetType(), rootAttribute, extraTypes);
			serializer.Serialize(XmlWriter, value);
		}
		#endregion

		
		#region Helper Methods

		/// <summary>
		/// Adds xsi:nil="true" to the element open on the inner writer, which picks and declares a
		/// prefix for the namespace if none is in scope; valid only before any content of that
		/// element.
		/// </summary>
		public void WriteNullTagLiteral()
		{
			XmlWriter.WriteAttributeString("nil", "http://www.w3.org/2001/XMLSchema-instance", "true");
		}

		#endregion

		#endregion

		#region XmlWriter wrapper methods

		/// <summary>
		/// Only calls made on this wrapper are stripped; the helper methods and the serializers
		/// above write to the inner writer and bypass this.
		/// </summary>
		public override void WriteString(string value)
		{
			value = StripIllegalXmlCharacters(value);
			XmlWriter.WriteString(value);
		}

        /// <summary>
        /// Removes invalid xml characters from a given string.
        /// </summary>
        /// <param name="InputString">The input string.</param>
        /// <returns>A string that can be used in Xml.</returns>
        private string StripIllegalXmlCharacters(string InputString)
        {
            // Null passes through unchanged, and an empty string stays empty.
            if (InputString == null)
                return null;

            var OutStr = String.Empty;
            for (int LoopCount = 0; LoopCount < InputString.Length; LoopCount++)
            {
                if (
                  (InputString[LoopCount] == 0x9) ||
                  (InputString[LoopCount] == 0xA) ||
                  (InputString[LoopCount] == 0xD) ||
                  ((InputString[LoopCount] >= 0x20) && (InputString[LoopCount] <= 0xFFFD))
                )
                    OutStr += InputString[LoopCount];
            }

            return OutStr;
        }

		/// <summary>
		/// Closing the wrapper closes the inner writer too.
		/// </summary>
		public override void Close()
		{
			XmlWriter.Close();
		}

		public override void Flush()
		{
			XmlWriter.Flush();
		}

		public override string LookupPrefix(string ns)
		{
			return XmlWriter.LookupPrefix(ns);
		}

		public override void WriteBase64(byte[] buffer, int index, int count)
		{
			XmlWriter.WriteBase64(buffer, index, count);
		}

		public override void WriteCData(string text)
		{
			XmlWriter.WriteCData(text);
		}

		public override void WriteCharEntity(char ch)
		{
			XmlWriter.WriteCharEntity(ch);
		}

		public override void WriteChars(char[] buffer, int index, int count)
		{
			XmlWriter.WriteChars(buffer, index, count);
		}

		public override void WriteComment(string text)
		{
			XmlWriter.WriteComment(text);
		}

		public override void WriteDocType(string name, string pubid, string sysid, string subset)
		{
			XmlWriter.WriteDocType(name, pubid, sysid, subset);
		}

		public override void WriteEndAttribute()
		{
			XmlWriter.WriteEndAttribute();
		}

		public override void WriteEndDocument()
		{
			XmlWriter.WriteEndDocument();
		}

		/// <summary>
		/// Passing true adds xsi:nil before closing, which works only while the start tag is still
		/// open, before any content.
		/// </summary>
		public void WriteEndElement(bool writeNullAttributes)
		{
			if (writeNullAttributes)
				WriteNullTagLiteral();

			XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Routes through the flag version with false, so it just closes the current element on the
		/// inner writer.
		/// </summary>
		public override void WriteEndElement()
		{
			WriteEndElement(false);
		}

		public override void WriteEntityRef(string name)
		{
			XmlWriter.WriteEntityRef(name);
		}

		public override void WriteFullEndElement()
		{
			XmlWriter.WriteFullEndElement();
		}

		public override void WriteProcessingInstruction(string name, string text)
		{
			XmlWriter.WriteProcessingInstruction(name, text);
		}

		public override void WriteRaw(string data)
		{
			XmlWriter.WriteRaw(data);
		}

		public override void WriteRaw(char[] buffer, int index, int count)
		{
			XmlWriter.WriteRaw(buffer, index, count);
		}

		public override void WriteStartAttribute(string prefix, string localName, string ns)
		{
			XmlWriter.WriteStartAttribute(prefix, localName, ns);
		}

		public override void WriteStartDocument(bool standalone)
		{
			XmlWriter.WriteStartDocument(standalone);
		}

		public override void WriteStartDocument()
		{
			XmlWriter.WriteStartDocument();
		}

		/// <summary>
		/// The base class's shorter WriteStartElement overloads call this three-argument form, so
		/// they reach the inner writer as well.
		/// </summary>
		public override void WriteStartElement(string prefix, string localName, string ns)
		{
			XmlWriter.WriteStartElement(prefix, localName, ns);
		}

		/// <summary>
		/// Reports the inner writer's state, since the wrapper keeps none of its own.
		/// </summary>
		public override WriteState WriteState
		{
			get { return XmlWriter.WriteState; }
		}

		public override void WriteSurrogateCharEntity(char lowChar, char highChar)
		{
			XmlWriter.WriteSurrogateCharEntity(lowChar, highChar);
		}

		public override void WriteWhitespace(string ws)
		{
			XmlWriter.WriteWhitespace(ws);
		}

		#endregion

	}
}
