/*
 * Almost every overload here only fills in defaults (Unicode, no root override, no validation) and
 * passes on, so all writing ends in ToXML<T>(value, XmlWriter, root) and all reading in
 * FromXML<T>(XmlReader, root). The encrypted forms wrap the plain XML text: encode, encrypt,
 * Base64, and the reverse on reading. The schema helpers feed validation on read. ReadXml gives
 * IXmlSerializable implementations a loop over child elements.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyteVia.Common.Cryptography;

namespace SyteVia.Common.Serialization
{
	/// <summary>
	/// The static XML forms behind SerializationBase and SerializableDictionaryBase: plain and
	/// encrypted XML to and from strings, streams, readers, writers and files, and schemas. A value
	/// given as object is serialized with its runtime type; T names the type otherwise.
	/// </summary>
	public static class SerializationUtility
	{
		/// <summary>
		/// The encoding used where none is given.
		/// </summary>
		public static readonly Encoding DEFAULT_ENCODING = Encoding.Unicode;

		#region XML Generation

		/// <summary>
		/// Each object overload calls the generic worker with T set to object, so GetSerializedType
		/// picks the value's runtime type; a null value falls back to typeof(object).
		/// </summary>
		public static string ToXML(object value)
		{
			return ToXML<object>( value, DEFAULT_ENCODING, null );
		}
		public static string ToXML(object value, Encoding encoding)
		{
			return ToXML<object>( value, encoding, null );
		}
		public static string ToXML(object value, XmlRootAttribute rootAttribute)
		{
			return ToXML<object>( value, DEFAULT_ENCODING, rootAttribute );
		}
		public static string ToXML(object value, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return ToXML<object>( value, encoding, rootAttribute );
		}
		public static void ToXML(object value, Stream stream)
		{
			ToXML<object>( value, stream, DEFAULT_ENCODING, null );
		}
		public static void ToXML(object value, Stream stream, Encoding encoding)
		{
			ToXML<object>( value, stream, encoding, null );
		}
		public static void ToXML(object value, Stream stream, XmlRootAttribute rootAttribute)
		{
			ToXML<object>( value, stream, DEFAULT_ENCODING, rootAttribute );
		}
		public static void ToXML(object value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			ToXML<object>( value, stream, encoding, rootAttribute );
		}
		public static void ToXML(object value, XmlWriter writer)
		{
			ToXML<object>( value, writer, null );
		}
		public static void ToXML(object value, XmlWriter writer, XmlRootAttribute rootAttribute)
		{
			ToXML<object>( value, writer, rootAttribute );
		}
		public static void ToXML(object value, TextWriter writer)
		{
			ToXML<object>( value, writer, null );
		}
		public static void ToXML(object value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			ToXML<object>( value, writer, rootAttribute );
		}
		/// <summary>
		/// Here T is the static type that is written, so an instance of a subclass passed with a
		/// base T is serialized through the base type's serializer, which throws unless the
		/// subclass is declared to it, for example by XmlInclude.
		/// </summary>
		public static string ToXML<T>(T value)
		{
			return ToXML<T>( value, DEFAULT_ENCODING, null );
		}
		public static string ToXML<T>(T value, Encoding encoding)
		{
			return ToXML<T>( value, encoding, null );
		}
		public static string ToXML<T>(T value, XmlRootAttribute rootAttribute)
		{
			return ToXML<T>( value, DEFAULT_ENCODING, rootAttribute );
		}
		public static string ToXML<T>(T value, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				ToXML<T>( value, stream, encoding, rootAttribute );
				// The first GetPreamble().Length bytes are treated as the byte order mark written
				// ahead of the XML and are left out of the string. GetBuffer can be longer than
				// the data, so stream.Length bounds the count: 100 bytes written in Unicode give
				// GetString(buffer, 2, 98).
				int preambleLength = encoding.GetPreamble().Length;
				return encoding.GetString(stream.GetBuffer(), preambleLength, (int)stream.Length - preambleLength);
			}
		}
		public static void ToXML<T>(T value, Stream stream)
		{
			ToXML<T>( value, stream, DEFAULT_ENCODING, null );
		}
		public static void ToXML<T>(T value, Stream stream, Encoding encoding)
		{
			ToXML<T>( value, stream, encoding, null );
		}
		public static void ToXML<T>(T value, Stream stream, XmlRootAttribute rootAttribute)
		{
			ToXML<T>( value, stream, DEFAULT_ENCODING, rootAttribute );
		}
		/// <summary>
		/// Writes through SafeXmlTextWriter, which drops characters the encoding can't hold; the
		/// stream is flushed and left open.
		/// </summary>
		public static void ToXML<T>(T value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// The writer is flushed but not disposed; without the Flush, text still buffered in it
			// would not reach the stream, and the string form above would decode a short buffer.
			XmlWriter writer = new SafeXmlTextWriter(stream, encoding);
			ToXML<T>( value, writer, rootAttribute );
			writer.Flush();
		}
		public static void ToXML<T>(T value, XmlWriter writer)
		{
			ToXML<T>( value, writer, null );
		}
		public static void ToXML<T>(T value, XmlWriter writer, XmlRootAttribute rootAttribute)
		{
			// Every write path ends here: the serializer is chosen for GetSerializedType's result
			// and the optional root override and comes from GetSerializer, and writing starts
			// wherever the writer currently stands.
			GetSerializer(GetSerializedType<T>( value ), rootAttribute).Serialize(writer, value);
		}
		public static void ToXML<T>(T value, TextWriter writer)
		{
			ToXML<T>( value, writer, null );
		}
		public static void ToXML<T>(T value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			// As with the stream form, the TextWriter is flushed but left undisposed, so the
			// caller keeps it and can go on writing.
			XmlWriter xmlWriter = new SafeXmlTextWriter(writer);
			ToXML<T>( value, xmlWriter, rootAttribute );
			xmlWriter.Flush();
		}
		#endregion

		#region XML Conversion

		/// <summary>
		/// Reading has no object overloads: the type to create always comes from T, so XML written
		/// through an object overload has to be read back with T set to the runtime type that was
		/// written.
		/// </summary>
		public static T FromXML<T>(string xml)
		{
			return FromXML<T>( xml, null, false, null );
		}
		public static T FromXML<T>(string xml, bool validateSchema)
		{
			return FromXML<T>( xml, null, validateSchema, null );
		}
		public static T FromXML<T>(string xml, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return FromXML<T>( xml, null, validateSchema, validationCallback );
		}
		public static T FromXML<T>(string xml, XmlRootAttribute rootAttribute)
		{
			return FromXML<T>( xml, rootAttribute, false, null );
		}
		public static T FromXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return FromXML<T>( xml, rootAttribute, validateSchema, null );
		}
		/// <summary>
		/// Null or empty text gives default(T).
		/// </summary>
		public static T FromXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			// Whitespace-only text is not caught here; it reaches Deserialize, which throws
			// because there is no root element.
			if (string.IsNullOrEmpty(xml))
			{
				return default(T);
			}

			using (StringReader reader = new StringReader(xml))
			{
				return FromXML<T>( reader, rootAttribute, validateSchema, validationCallback );
			}
		}
		public static T FromXML<T>(XmlReader reader)
		{
			return FromXML<T>( reader, (XmlRootAttribute)null );
		}
		public static T FromXML<T>(XmlReader reader, XmlRootAttribute rootAttribute)
		{
			// Every read path ends here; Deserialize on the serializer for T throws
			// InvalidOperationException when the root element's name or namespace does not match
			// the one expected for T or the root override.
			return (T)GetSerializer(typeof(T), rootAttribute).Deserialize(reader);
		}
		public static T FromXML<T>(TextReader reader)
		{
			return FromXML<T>( reader, null, false, null );
		}
		public static T FromXML<T>(TextReader reader, bool validateSchema)
		{
			return FromXML<T>( reader, null, validateSchema, null );
		}
		public static T FromXML<T>(TextReader reader, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return FromXML<T>( reader, null, validateSchema, validationCallback );
		}
		public static T FromXML<T>(TextReader reader, XmlRootAttribute rootAttribute)
		{
			return FromXML<T>( reader, rootAttribute, false, null );
		}
		public static T FromXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return FromXML<T>( reader, rootAttribute, validateSchema, null );
		}
		/// <summary>
		/// With validateSchema the document is checked against the schema of T; the errors go to
		/// validationCallback, or are thrown when there is none.
		/// </summary>
		public static T FromXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			XmlReaderSettings settings = new XmlReaderSettings();

			if (validateSchema)
			{
				settings.ValidationType = ValidationType.Schema;
				// The schema is built for T in the root override's namespace, or in no namespace,
				// and must match the XML's root, or every element is reported as undeclared.
				GetSchema(typeof(T), (rootAttribute == null) ? string.Empty : rootAttribute.Namespace, settings.Schemas);

				// Without a handler, XmlReader throws XmlSchemaValidationException at the first
				// error; with one, reading goes on after each reported error.
				if (validationCallback != null)
				{
					settings.ValidationEventHandler += validationCallback;
				}
			}

			// Default XmlReaderSettings leave CloseInput false, so disposing the XmlReader here
			// leaves the caller's TextReader open.
			using (XmlReader xmlReader = XmlReader.Create(reader, settings))
			{
				return FromXML<T>( xmlReader, rootAttribute );
			}
		}
		#endregion

		#region Load & Save

		public static T Load<T>(string path)
		{
			return Load<T>( path, DEFAULT_ENCODING, null );
		}
		public static T Load<T>(string path, Encoding encoding)
		{
			return Load<T>( path, encoding, null );
		}
		public static T Load<T>(string path, XmlRootAttribute rootAttribute)
		{
			return Load<T>( path, DEFAULT_ENCODING, rootAttribute );
		}
		public static T Load<T>(string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// This StreamReader constructor also detects a byte order mark, so a file that starts
			// with one is read in the marked encoding; encoding only counts for files without a
			// mark. Load never validates.
			using (StreamReader reader = new StreamReader(path, encoding))
			{
				return FromXML<T>( reader, rootAttribute );
			}
		}
		/// <summary>
		/// As with ToXML, the object overloads pass T as object so the runtime type is serialized.
		/// </summary>
		public static void Save(object value, string path)
		{
			Save<object>( value, path, DEFAULT_ENCODING, null );
		}
		public static void Save(object value, string path, Encoding encoding)
		{
			Save<object>( value, path, encoding, null );
		}
		public static void Save(object value, string path, XmlRootAttribute rootAttribute)
		{
			Save<object>( value, path, DEFAULT_ENCODING, rootAttribute );
		}
		public static void Save(object value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			Save<object>( value, path, encoding, rootAttribute );
		}
		public static void Save<T>(T value, string path)
		{
			Save<T>( value, path, DEFAULT_ENCODING, null );
		}
		public static void Save<T>(T value, string path, Encoding encoding)
		{
			Save<T>( value, path, encoding, null );
		}
		public static void Save<T>(T value, string path, XmlRootAttribute rootAttribute)
		{
			Save<T>( value, path, DEFAULT_ENCODING, rootAttribute );
		}
		public static void Save<T>(T value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// FileMode.Create replaces any existing file; the stream is disposed only after ToXML
			// has flushed its writer into it, so Load can read the result back with the same
			// encoding.
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				ToXML<T>( value, stream, encoding, rootAttribute );
			}
		}
		#endregion

		#region Encrypted XML Generation

		public static string ToEncryptedXML(object value)
		{
			return ToEncryptedXML<object>( value, DEFAULT_ENCODING, null );
		}
		public static string ToEncryptedXML(object value, Encoding encoding)
		{
			return ToEncryptedXML<object>( value, encoding, null );
		}
		public static string ToEncryptedXML(object value, XmlRootAttribute rootAttribute)
		{
			return ToEncryptedXML<object>( value, DEFAULT_ENCODING, rootAttribute );
		}
		public static void ToEncryptedXML(object value, Stream stream)
		{
			ToEncryptedXML<object>( value, stream, DEFAULT_ENCODING, null );
		}
		public static void ToEncryptedXML(object value, Stream stream, Encoding encoding)
		{
			ToEncryptedXML<object>( value, stream, encoding, null );
		}
		public static void ToEncryptedXML(object value, Stream stream, XmlRootAttribute rootAttribute)
		{
			ToEncryptedXML<object>( value, stream, DEFAULT_ENCODING, rootAttribute );
		}
		public static void ToEncryptedXML(object value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			ToEncryptedXML<object>( value, stream, encoding, rootAttribute );
		}
		public static void ToEncryptedXML(object value, TextWriter writer)
		{
			ToEncryptedXML<object>( value, writer, null );
		}
		public static void ToEncryptedXML(object value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			ToEncryptedXML<object>( value, writer, rootAttribute );
		}
		public static string ToEncryptedXML<T>(T value)
		{
			return ToEncryptedXML<T>( value, DEFAULT_ENCODING, null );
		}
		public static string ToEncryptedXML<T>(T value, Encoding encoding)
		{
			return ToEncryptedXML<T>( value, encoding, null );
		}
		public static string ToEncryptedXML<T>(T value, XmlRootAttribute rootAttribute)
		{
			return ToEncryptedXML<T>( value, DEFAULT_ENCODING, rootAttribute );
		}
		/// <summary>
		/// The XML text in the given encoding, encrypted by Cryptographer, as Base64.
		/// </summary>
		public static string ToEncryptedXML<T>(T value, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// The ToXML string carries no preamble, so the encrypted bytes hold only the XML text
			// in the given encoding; with the Unicode default that is two bytes per character.
			// Reading must decode with the same encoding.
			return Convert.ToBase64String(Cryptographer.Encrypt(encoding.GetBytes(ToXML<T>( value, encoding, rootAttribute ))));
		}
		public static void ToEncryptedXML<T>(T value, Stream stream)
		{
			ToEncryptedXML<T>( value, stream, DEFAULT_ENCODING, null );
		}
		public static void ToEncryptedXML<T>(T value, Stream stream, Encoding encoding)
		{
			ToEncryptedXML<T>( value, stream, encoding, null );
		}
		public static void ToEncryptedXML<T>(T value, Stream stream, XmlRootAttribute rootAttribute)
		{
			ToEncryptedXML<T>( value, stream, DEFAULT_ENCODING, rootAttribute );
		}
		public static void ToEncryptedXML<T>(T value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// Base64 text uses ASCII characters only, so Encoding.ASCII writes exactly one byte
			// per character; the encoding argument only decides the bytes inside the ciphertext.
			byte[] buffer = Encoding.ASCII.GetBytes(ToEncryptedXML<T>( value, encoding, rootAttribute ));
			stream.Write(buffer, 0, buffer.Length);
		}
		public static void ToEncryptedXML<T>(T value, TextWriter writer)
		{
			ToEncryptedXML<T>( value, writer, null );
		}
		public static void ToEncryptedXML<T>(T value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			// The TextWriter form always uses DEFAULT_ENCODING inside the ciphertext, which
			// matches FromEncryptedXML on a TextReader, as that also decodes with
			// DEFAULT_ENCODING.
			writer.Write(ToEncryptedXML<T>( value, DEFAULT_ENCODING, rootAttribute ));
		}
		#endregion

		#region Encrypted XML Conversion

		public static T FromEncryptedXML<T>(string xml)
		{
			return FromEncryptedXML<T>( xml, DEFAULT_ENCODING, null, false, null );
		}
		public static T FromEncryptedXML<T>(string xml, bool validateSchema)
		{
			return FromEncryptedXML<T>( xml, DEFAULT_ENCODING, null, validateSchema, null );
		}
		public static T FromEncryptedXML<T>(string xml, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return FromEncryptedXML<T>( xml, DEFAULT_ENCODING, null, validateSchema, validationCallback );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding)
		{
			return FromEncryptedXML<T>( xml, encoding, null, false, null );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, bool validateSchema)
		{
			return FromEncryptedXML<T>( xml, encoding, null, validateSchema, null );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return FromEncryptedXML<T>( xml, encoding, null, validateSchema, validationCallback );
		}
		public static T FromEncryptedXML<T>(string xml, XmlRootAttribute rootAttribute)
		{
			return FromEncryptedXML<T>( xml, DEFAULT_ENCODING, rootAttribute, false, null );
		}
		public static T FromEncryptedXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return FromEncryptedXML<T>( xml, DEFAULT_ENCODING, rootAttribute, validateSchema, null );
		}
		public static T FromEncryptedXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return FromEncryptedXML<T>( xml, DEFAULT_ENCODING, rootAttribute, validateSchema, validationCallback );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return FromEncryptedXML<T>( xml, encoding, rootAttribute, false, null );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return FromEncryptedXML<T>( xml, encoding, rootAttribute, validateSchema, null );
		}
		/// <summary>
		/// Throws when the text is not the output of ToEncryptedXML.
		/// </summary>
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			// Undoes ToEncryptedXML one step at a time: Convert.FromBase64String throws
			// FormatException on text that is not Base64, the decrypted bytes are decoded with
			// encoding, and the text then takes the plain string path, including the empty-text
			// default and optional validation.
			return FromXML<T>( encoding.GetString(Cryptographer.Decrypt(Convert.FromBase64String(xml))), rootAttribute, validateSchema, validationCallback );
		}
		public static T FromEncryptedXML<T>(TextReader reader)
		{
			return FromEncryptedXML<T>( reader, null, false, null );
		}
		public static T FromEncryptedXML<T>(TextReader reader, bool validateSchema)
		{
			return FromEncryptedXML<T>( reader, null, validateSchema, null );
		}
		public static T FromEncryptedXML<T>(TextReader reader, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return FromEncryptedXML<T>( reader, null, validateSchema, validationCallback );
		}
		public static T FromEncryptedXML<T>(TextReader reader, XmlRootAttribute rootAttribute)
		{
			return FromEncryptedXML<T>( reader, rootAttribute, false, null );
		}
		public static T FromEncryptedXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return FromEncryptedXML<T>( reader, rootAttribute, validateSchema, null );
		}
		public static T FromEncryptedXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			// The whole reader is consumed with ReadToEnd, and DEFAULT_ENCODING is always used,
			// pairing with the TextWriter form of ToEncryptedXML.
			return FromEncryptedXML<T>( reader.ReadToEnd(), DEFAULT_ENCODING, rootAttribute, validateSchema, validationCallback );
		}
		#endregion

		#region Encrypted Load & Save

		public static T LoadEncrypted<T>(string path)
		{
			return LoadEncrypted<T>( path, DEFAULT_ENCODING, null );
		}
		public static T LoadEncrypted<T>(string path, Encoding encoding)
		{
			return LoadEncrypted<T>( path, encoding, null );
		}
		public static T LoadEncrypted<T>(string path, XmlRootAttribute rootAttribute)
		{
			return LoadEncrypted<T>( path, DEFAULT_ENCODING, rootAttribute );
		}
		public static T LoadEncrypted<T>(string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// The file is read as ASCII because SaveEncrypted writes the Base64 text in ASCII;
			// encoding applies only to the decrypted bytes.
			return FromEncryptedXML<T>( File.ReadAllText(path, Encoding.ASCII), encoding, rootAttribute );
		}
		public static void SaveEncrypted(object value, string path)
		{
			SaveEncrypted<object>( value, path, DEFAULT_ENCODING, null );
		}
		public static void SaveEncrypted(object value, string path, Encoding encoding)
		{
			SaveEncrypted<object>( value, path, encoding, null );
		}
		public static void SaveEncrypted(object value, string path, XmlRootAttribute rootAttribute)
		{
			SaveEncrypted<object>( value, path, DEFAULT_ENCODING, rootAttribute );
		}
		public static void SaveEncrypted(object value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SaveEncrypted<object>( value, path, encoding, rootAttribute );
		}
		public static void SaveEncrypted<T>(T value, string path)
		{
			SaveEncrypted<T>( value, path, DEFAULT_ENCODING, null );
		}
		public static void SaveEncrypted<T>(T value, string path, Encoding encoding)
		{
			SaveEncrypted<T>( value, path, encoding, null );
		}
		public static void SaveEncrypted<T>(T value, string path, XmlRootAttribute rootAttribute)
		{
			SaveEncrypted<T>( value, path, DEFAULT_ENCODING, rootAttribute );
		}
		public static void SaveEncrypted<T>(T value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// Encoding.ASCII has no preamble, so the file holds nothing but the Base64 text, which
			// LoadEncrypted reads back in ASCII.
			File.WriteAllText(path, ToEncryptedXML<T>( value, encoding, rootAttribute ), Encoding.ASCII);
		}
		#endregion

		#region Schemas

		/// <summary>
		/// Adds the schema of the type's XML form to xs and returns the name of its element. A type
		/// that writes its own XML gets an element with its root name, open to any content; its
		/// instance GetSchema is not called.
		/// </summary>
		public static XmlQualifiedName GetSchema(Type type, string ns, XmlSchemaSet xs)
		{
			if (typeof(IXmlSerializable).IsAssignableFrom(type))
			{
				XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute));
				XmlSchemaElement element = new XmlSchemaElement();
				// The element takes its name from the type's XmlRoot ElementName, else the type's
				// own name: class Foo marked [XmlRoot("foo")] gives "foo", and without the
				// attribute "Foo". Only ns comes from the caller's root override.
				element.Name = (root == null || string.IsNullOrEmpty(root.ElementName)) ? type.Name : root.ElementName;
				XmlSchema ownSchema = new XmlSchema();
				// An empty ns leaves the schema without a target namespace, so the element is
				// matched in no namespace.
				ownSchema.TargetNamespace = string.IsNullOrEmpty(ns) ? null : ns;
				ownSchema.Items.Add(element);
				xs.Add(ownSchema);
				return new XmlQualifiedName(element.Name, ns);
			}

			XmlSchemas schemas = new XmlSchemas();
			// The reflection importer maps the type as XmlSerializer would, with ns as its default
			// namespace; the exporter may write several schemas, one per namespace the type uses,
			// and all of them go into xs.
			XmlTypeMapping mapping = new XmlReflectionImporter(ns).ImportTypeMapping(type);
			new XmlSchemaExporter(schemas).ExportTypeMapping(mapping);

			foreach (XmlSchema schema in schemas)
			{
				xs.Add(schema);
			}

			// The name is the one the mapping chose, which can differ from type.Name through
			// XmlRoot or XmlType.
			return new XmlQualifiedName(mapping.ElementName, mapping.Namespace);
		}

		public static XmlQualifiedName GetSchema(string typeName, string ns, XmlSchemaSet xs)
		{
			// Type.GetType with true throws when the name cannot be resolved; a name without an
			// assembly resolves only in the calling assembly or mscorlib.
			return GetSchema(Type.GetType(typeName, true), ns, xs);
		}

		/// <summary>
		/// The file name under which the type's schema is published: its full name with ".xsd".
		/// </summary>
		public static string GetSchemaUrl(Type type)
		{
			// For example CloneParameters gives "SyteVia.Common.Types.CloneParameters.xsd"; a
			// nested type keeps the plus sign of FullName, as in "Outer+Inner.xsd".
			return type.FullName + ".xsd";
		}

		public static string GetSchemaUrl(string typeName)
		{
			return GetSchemaUrl(Type.GetType(typeName, true));
		}

		/// <summary>
		/// A schema with the simple type "guid": a string in the hyphenated GUID form.
		/// </summary>
		public static XmlSchema GetGuidSchema()
		{
			XmlSchemaPatternFacet pattern = new XmlSchemaPatternFacet();
			// XSD patterns always match the whole value, so no anchors are needed; the groups of
			// 8, 4, 4, 4 and 12 hex digits are the form that Guid.ToString() gives, with letters
			// in either case and no braces.
			pattern.Value = "[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}";

			XmlSchemaSimpleTypeRestriction restriction = new XmlSchemaSimpleTypeRestriction();
			restriction.BaseTypeName = new XmlQualifiedName("string", XmlSchema.Namespace);
			restriction.Facets.Add(pattern);

			XmlSchemaSimpleType guid = new XmlSchemaSimpleType();
			guid.Name = "guid";
			guid.Content = restriction;

			// No target namespace is set, so the type's qualified name is guid in no namespace.
			XmlSchema schema = new XmlSchema();
			schema.Items.Add(guid);
			return schema;
		}

		#endregion

		#region IXmlSerializable Support

		/// <summary>
		/// A new helper wraps the reader for this one call.
		/// </summary>
		public static void ReadXml(XmlReader reader, XmlReaderHelperDelegate readXmlItem)
		{
			ReadXml(new XmlReaderHelper(reader), readXmlItem);
		}

		/// <summary>
		/// Reads the element that the serializer stands on: each child element goes to
		/// readXmlItem, which must consume it; then the end tag is read.
		/// </summary>
		public static void ReadXml(XmlReaderHelper helper, XmlReaderHelperDelegate readXmlItem)
		{
			XmlReader reader = helper.XmlReader;
			// IsEmptyElement has to be read before ReadStartElement moves the reader on. For an
			// element such as <items/> ReadStartElement consumes it whole and there is no end tag,
			// so returning early keeps ReadEndElement from throwing.
			bool isEmptyElement = reader.IsEmptyElement;

			reader.ReadStartElement();

			if (isEmptyElement)
			{
				return;
			}

			// MoveToContent skips whitespace, comments and processing instructions; the loop ends
			// at the parent's end tag. For <items><a/><b/></items> readXmlItem runs twice. If
			// readXmlItem does not move the reader past its element, the loop never ends.
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				readXmlItem(helper);
			}

			// Text between the child elements also ends the loop, and ReadEndElement then throws,
			// since the reader is not on an end tag.
			reader.ReadEndElement();
		}

		#endregion

		#region Helper Methods

		private static XmlSerializer GetSerializer(Type type, XmlRootAttribute rootAttribute)
		{
			return XmlSerializerCache.Create(type, rootAttribute);
		}

		/// <summary>
		/// T, or the value's runtime type where T is object.
		/// </summary>
		private static Type GetSerializedType<T>(T value)
		{
			// For example ToXML((object)new Foo()) writes Foo, ToXML<object>(null) uses object,
			// and ToXML<Base>(derived) keeps Base.
			return (typeof(T) == typeof(object) && value != null) ? value.GetType() : typeof(T);
		}

		#endregion
	}
}
