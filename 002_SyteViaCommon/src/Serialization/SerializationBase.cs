/*
 * Gives objects a single surface for XML and encrypted XML output, input, file storage and schema
 * lookup. The static overloads pass their arguments unchanged to SerializationUtility. The
 * instance overloads on the abstract SerializationBase feed the current object back into those
 * static generic overloads. Derived classes plug into the IXmlSerializable path through protected
 * virtual steps. ReadXml lets SerializationUtility call ReadXmlItem through a delegate and then
 * calls ReadXmlComplete, while WriteXml calls the attribute, element and completion steps in that
 * fixed order. The only state the class holds is the DEFAULT_ENCODING field.
 */
namespace SyteVia.Common.Serialization
{
	using System;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;
	using System.Xml.Schema;
	using System.ComponentModel;
	using SyteVia.Common.Types;
	using SyteVia.Common.TypeConverters;

	/// <summary>
	/// Abstract root for serializable types, built on CloneableBase. XmlInclude makes XmlSerializer
	/// accept CloneableBase as a known type when it builds a serializer for this hierarchy. The
	/// TypeConverter attribute registers SerializationBaseXmlTypeConverter for this type and, by
	/// inheritance of the attribute, for its subclasses unless they declare their own.
	/// </summary>
	[Serializable()]
	[System.Xml.Serialization.XmlInclude(typeof(SyteVia.Common.Types.CloneableBase))]
	[TypeConverter(typeof(SerializationBaseXmlTypeConverter))]
	public abstract class SerializationBase : CloneableBase, IXmlSerializable
	{
		/// <summary>
		/// Holds the same Encoding reference as SerializationUtility.DEFAULT_ENCODING, read once
		/// when this class is initialized. Being static readonly, the field cannot be pointed at
		/// another Encoding after that, so callers comparing against it see the utility's default.
		/// </summary>
		public static readonly Encoding DEFAULT_ENCODING = SerializationUtility.DEFAULT_ENCODING;

		#region XML Generation

		/// <summary>
		/// Object-typed string overloads. Each of the twelve object overloads down to the
		/// TextWriter pair passes its arguments through unchanged. Defaults for encoding and root
		/// element, and the handling of a null value, are therefore whatever SerializationUtility
		/// applies.
		/// </summary>
		public static string ToXML(object value)
		{
			return SerializationUtility.ToXML( value );
		}
		public static string ToXML(object value, Encoding encoding )
		{
			return SerializationUtility.ToXML( value, encoding );
		}
		public static string ToXML(object value, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.ToXML( value, rootAttribute );
		}
		public static string ToXML(object value, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.ToXML( value, encoding, rootAttribute );
		}
		/// <summary>
		/// Stream forms return nothing and write the XML into the supplied stream. Where the stream
		/// is positioned afterwards, and whether it is left open, follow from SerializationUtility.
		/// </summary>
		public static void ToXML(object value, Stream stream)
		{
			SerializationUtility.ToXML( value, stream );
		}
		public static void ToXML(object value, Stream stream, Encoding encoding)
		{
			SerializationUtility.ToXML( value, stream, encoding );
		}
		public static void ToXML(object value, Stream stream, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML( value, stream, rootAttribute );
		}
		public static void ToXML(object value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML( value, stream, encoding, rootAttribute );
		}
		/// <summary>
		/// XmlWriter forms take no Encoding argument, because an XmlWriter is already bound to its
		/// output and settings when it is created; only the root attribute can still be varied.
		/// </summary>
		public static void ToXML(object value, XmlWriter writer)
		{
			SerializationUtility.ToXML( value, writer );
		}
		public static void ToXML(object value, XmlWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML( value, writer, rootAttribute );
		}
		public static void ToXML(object value, TextWriter writer)
		{
			SerializationUtility.ToXML( value, writer );
		}
		public static void ToXML(object value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML( value, writer, rootAttribute );
		}
		
		/// <summary>
		/// Generic overloads hand T to SerializationUtility explicitly. With type inference, T is
		/// the declared type of the argument expression, not its runtime type. For example,
		/// ToXML(x) where x is declared as SerializationBase but holds a subclass passes T =
		/// SerializationBase.
		/// </summary>
		public static string ToXML<T>(T value)
		{
			return SerializationUtility.ToXML<T>( value );
		}
		public static string ToXML<T>(T value, Encoding encoding)
		{
			return SerializationUtility.ToXML<T>( value, encoding );
		}
		public static string ToXML<T>(T value, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.ToXML<T>( value, rootAttribute );
		}
		public static string ToXML<T>(T value, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.ToXML<T>( value, encoding, rootAttribute );
		}
		/// <summary>
		/// Stream and writer variants of the generic path mirror the object-typed set one for one,
		/// differing only in that the caller fixes T.
		/// </summary>
		public static void ToXML<T>(T value, Stream stream)
		{
			SerializationUtility.ToXML<T>( value, stream );
		}
		public static void ToXML<T>(T value, Stream stream, Encoding encoding)
		{
			SerializationUtility.ToXML<T>( value, stream, encoding );
		}
		public static void ToXML<T>(T value, Stream stream, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML<T>( value, stream, rootAttribute );
		}
		public static void ToXML<T>(T value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML<T>( value, stream, encoding, rootAttribute );
		}
		public static void ToXML<T>(T value, XmlWriter writer)
		{
			SerializationUtility.ToXML<T>( value, writer );
		}
		public static void ToXML<T>(T value, XmlWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML<T>( value, writer, rootAttribute );
		}
		public static void ToXML<T>(T value, TextWriter writer)
		{
			SerializationUtility.ToXML<T>( value, writer );
		}
		public static void ToXML<T>(T value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToXML<T>( value, writer, rootAttribute );
		}

		#endregion

		#region XML Conversion

		/// <summary>
		/// String-input readers return a T built from the XML text. Overloads without
		/// validateSchema or a callback leave both choices to SerializationUtility's own defaults.
		/// The callback form lets the caller receive schema validation events through
		/// ValidationEventHandler.
		/// </summary>
		public static T FromXML<T>(string xml)
		{
			return SerializationUtility.FromXML<T>( xml );
		}
		public static T FromXML<T>(string xml, bool validateSchema)
		{
			return SerializationUtility.FromXML<T>( xml, validateSchema );
		}
		public static T FromXML<T>(string xml, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromXML<T>( xml, validateSchema, validationCallback );
		}
		/// <summary>
		/// The rootAttribute forms let the caller name the root element expected in the input, for
		/// text whose root element does not match what T would produce by default.
		/// </summary>
		public static T FromXML<T>(string xml, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.FromXML<T>( xml, rootAttribute );
		}
		public static T FromXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return SerializationUtility.FromXML<T>( xml, rootAttribute, validateSchema );
		}
		public static T FromXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromXML<T>( xml, rootAttribute, validateSchema, validationCallback );
		}
		/// <summary>
		/// The XmlReader forms accept only an optional root attribute. Unlike the string and
		/// TextReader forms, they take no validateSchema flag or validation callback.
		/// </summary>
		public static T FromXML<T>(XmlReader reader)
		{
			return SerializationUtility.FromXML<T>( reader );
		}
		public static T FromXML<T>(XmlReader reader, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.FromXML<T>( reader, rootAttribute );
		}
		/// <summary>
		/// The TextReader forms repeat the string forms' six signatures, reading the XML from the
		/// reader instead of from an in-memory string.
		/// </summary>
		public static T FromXML<T>(TextReader reader)
		{
			return SerializationUtility.FromXML<T>( reader );
		}
		public static T FromXML<T>(TextReader reader, bool validateSchema)
		{
			return SerializationUtility.FromXML<T>( reader, validateSchema );
		}
		public static T FromXML<T>(TextReader reader, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromXML<T>( reader, validateSchema, validationCallback );
		}
		public static T FromXML<T>(TextReader reader, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.FromXML<T>( reader, rootAttribute );
		}
		public static T FromXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return SerializationUtility.FromXML<T>( reader, rootAttribute, validateSchema );
		}
		public static T FromXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromXML<T>( reader, rootAttribute, validateSchema, validationCallback );
		}
		#endregion

		#region Load & Save

		/// <summary>
		/// File loading by path, with optional Encoding and root attribute. There is no instance
		/// Load, because loading yields a new T rather than filling an existing object.
		/// </summary>
		public static T Load<T>(string path)
		{
			return SerializationUtility.Load<T>( path );
		}
		public static T Load<T>(string path, Encoding encoding)
		{
			return SerializationUtility.Load<T>( path, encoding );
		}
		public static T Load<T>(string path, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.Load<T>( path, rootAttribute );
		}
		public static T Load<T>(string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.Load<T>( path, encoding, rootAttribute );
		}

		/// <summary>
		/// Non-generic Save writes an object-typed value to the path, leaving the serializer type
		/// to SerializationUtility.
		/// </summary>
		public static void Save(object value, string path)
		{
			SerializationUtility.Save( value, path );
		}
		public static void Save(object value, string path, Encoding encoding)
		{
			SerializationUtility.Save( value, path, encoding );
		}
		public static void Save(object value, string path, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.Save( value, path, rootAttribute );
		}
		public static void Save(object value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.Save( value, path, encoding, rootAttribute );
		}

		/// <summary>
		/// Generic Save fixes T at the call site, following the same inference rule as the generic
		/// ToXML overloads.
		/// </summary>
		public static void Save<T>(T value, string path)
		{
			SerializationUtility.Save<T>( value, path );
		}
		public static void Save<T>(T value, string path, Encoding encoding)
		{
			SerializationUtility.Save<T>( value, path, encoding );
		}
		public static void Save<T>(T value, string path, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.Save<T>( value, path, rootAttribute );
		}
		public static void Save<T>(T value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.Save<T>( value, path, encoding, rootAttribute );
		}
		#endregion

		#region Encrypted XML Generation

		/// <summary>
		/// Encrypted output overloads cover string, Stream and TextWriter targets. Unlike plain
		/// ToXML, this group has no XmlWriter forms.
		/// </summary>
		public static string ToEncryptedXML(object value)
		{
			return SerializationUtility.ToEncryptedXML( value );
		}
		public static string ToEncryptedXML(object value, Encoding encoding)
		{
			return SerializationUtility.ToEncryptedXML( value, encoding );
		}
		public static string ToEncryptedXML(object value, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.ToEncryptedXML( value, rootAttribute );
		}
		public static string ToEncryptedXML(object value, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			// Unlike its object-typed neighbours, this overload calls the generic utility method
			// with T given explicitly as object.
			return SerializationUtility.ToEncryptedXML<object>( value, encoding, rootAttribute );
		}
		public static void ToEncryptedXML(object value, Stream stream)
		{
			SerializationUtility.ToEncryptedXML( value, stream );
		}
		public static void ToEncryptedXML(object value, Stream stream, Encoding encoding)
		{
			SerializationUtility.ToEncryptedXML( value, stream, encoding );
		}
		public static void ToEncryptedXML(object value, Stream stream, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToEncryptedXML( value, stream, rootAttribute );
		}
		public static void ToEncryptedXML(object value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToEncryptedXML( value, stream, encoding, rootAttribute );
		}
		public static void ToEncryptedXML(object value, TextWriter writer)
		{
			SerializationUtility.ToEncryptedXML( value, writer );
		}
		public static void ToEncryptedXML(object value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToEncryptedXML( value, writer, rootAttribute );
		}
		
		/// <summary>
		/// Generic encrypted output passes the caller's T through, so the same rule applies as for
		/// ToXML&lt;T&gt;: inference picks the argument's declared type.
		/// </summary>
		public static string ToEncryptedXML<T>(T value)
		{
			return SerializationUtility.ToEncryptedXML<T>( value );
		}
		public static string ToEncryptedXML<T>(T value, Encoding encoding)
		{
			return SerializationUtility.ToEncryptedXML<T>( value, encoding );
		}
		public static string ToEncryptedXML<T>(T value, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.ToEncryptedXML<T>( value, rootAttribute );
		}
		public static string ToEncryptedXML<T>(T value, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.ToEncryptedXML<T>( value, encoding, rootAttribute );
		}
		public static void ToEncryptedXML<T>(T value, Stream stream)
		{
			SerializationUtility.ToEncryptedXML<T>( value, stream );
		}
		public static void ToEncryptedXML<T>(T value, Stream stream, Encoding encoding)
		{
			SerializationUtility.ToEncryptedXML<T>( value, stream, encoding );
		}
		public static void ToEncryptedXML<T>(T value, Stream stream, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToEncryptedXML<T>( value, stream, rootAttribute );
		}
		public static void ToEncryptedXML<T>(T value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToEncryptedXML<T>( value, stream, encoding, rootAttribute );
		}
		public static void ToEncryptedXML<T>(T value, TextWriter writer)
		{
			SerializationUtility.ToEncryptedXML<T>( value, writer );
		}
		public static void ToEncryptedXML<T>(T value, TextWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.ToEncryptedXML<T>( value, writer, rootAttribute );
		}

		#endregion

		#region Encrypted XML Conversion

		/// <summary>
		/// The decrypting readers mirror FromXML, with the same validateSchema flag and
		/// ValidationEventHandler options.
		/// </summary>
		public static T FromEncryptedXML<T>(string xml)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml );
		}

		public static T FromEncryptedXML<T>(string xml, bool validateSchema)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, validateSchema );
		}

		public static T FromEncryptedXML<T>(string xml, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, validateSchema, validationCallback );
		}

		/// <summary>
		/// String-input forms of FromEncryptedXML add an Encoding parameter, which the plain
		/// FromXML string forms do not have. The TextReader forms further down do not take one
		/// either.
		/// </summary>
		public static T FromEncryptedXML<T>(string xml, Encoding encoding)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, encoding );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, bool validateSchema)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, encoding, validateSchema );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, encoding, validateSchema, validationCallback );
		}

		public static T FromEncryptedXML<T>(string xml, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, rootAttribute );
		}
		public static T FromEncryptedXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, rootAttribute, validateSchema );
		}
		public static T FromEncryptedXML<T>(string xml, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, rootAttribute, validateSchema, validationCallback );
		}

		/// <summary>
		/// Encoding and root attribute combined, with the same optional validation flag and
		/// callback as the shorter forms.
		/// </summary>
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, encoding, rootAttribute );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, encoding, rootAttribute, validateSchema );
		}
		public static T FromEncryptedXML<T>(string xml, Encoding encoding, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromEncryptedXML<T>( xml, encoding, rootAttribute, validateSchema, validationCallback );
		}

		/// <summary>
		/// The TextReader decrypting forms take a root attribute and validation options but no
		/// Encoding.
		/// </summary>
		public static T FromEncryptedXML<T>(TextReader reader)
		{
			return SerializationUtility.FromEncryptedXML<T>( reader );
		}
		public static T FromEncryptedXML<T>(TextReader reader, bool validateSchema)
		{
			return SerializationUtility.FromEncryptedXML<T>( reader, validateSchema );
		}
		public static T FromEncryptedXML<T>(TextReader reader, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromEncryptedXML<T>( reader, validateSchema, validationCallback );
		}

		public static T FromEncryptedXML<T>(TextReader reader, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.FromEncryptedXML<T>( reader, rootAttribute );
		}
		public static T FromEncryptedXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema)
		{
			return SerializationUtility.FromEncryptedXML<T>( reader, rootAttribute, validateSchema );
		}
		public static T FromEncryptedXML<T>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema, ValidationEventHandler validationCallback)
		{
			return SerializationUtility.FromEncryptedXML<T>( reader, rootAttribute, validateSchema, validationCallback );
		}
		#endregion

		#region Encrypted Load & Save

		/// <summary>
		/// Encrypted file loading. Like Load&lt;T&gt;, it returns a new T, with optional Encoding
		/// and root attribute.
		/// </summary>
		public static T LoadEncrypted<T>(string path)
		{
			return SerializationUtility.LoadEncrypted<T>( path );
		}
		public static T LoadEncrypted<T>(string path, Encoding encoding)
		{
			return SerializationUtility.LoadEncrypted<T>( path, encoding );
		}
		public static T LoadEncrypted<T>(string path, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.LoadEncrypted<T>( path, rootAttribute );
		}
		public static T LoadEncrypted<T>(string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationUtility.LoadEncrypted<T>( path, encoding, rootAttribute );
		}

		/// <summary>
		/// Object-typed encrypted saving to a path. The generic forms below differ only in passing
		/// T through.
		/// </summary>
		public static void SaveEncrypted(object value, string path)
		{
			SerializationUtility.SaveEncrypted( value, path );
		}
		public static void SaveEncrypted(object value, string path, Encoding encoding)
		{
			SerializationUtility.SaveEncrypted( value, path, encoding );
		}
		public static void SaveEncrypted(object value, string path, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.SaveEncrypted( value, path, rootAttribute );
		}
		public static void SaveEncrypted(object value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.SaveEncrypted( value, path, encoding, rootAttribute );
		}
		public static void SaveEncrypted<T>(T value, string path)
		{
			SerializationUtility.SaveEncrypted<T>( value, path );
		}
		public static void SaveEncrypted<T>(T value, string path, Encoding encoding)
		{
			SerializationUtility.SaveEncrypted<T>( value, path, encoding );
		}
		public static void SaveEncrypted<T>(T value, string path, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.SaveEncrypted<T>( value, path, rootAttribute );
		}
		public static void SaveEncrypted<T>(T value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationUtility.SaveEncrypted<T>( value, path, encoding, rootAttribute );
		}
		#endregion

		/// <summary>
		/// SerializationBase xml schema
		/// </summary>
		/// <param name="xs">the xml schema set where the SerializationBase xml schema will be placed</param>
		/// <returns>returns the qualified name of the SerializationBase xml schema element definition</returns>
		public static XmlQualifiedName SerializationBaseSchema(XmlSchemaSet xs)
		{
			// Asks GetSchema for the schema of this abstract base type, passing an empty string as
			// the namespace and the caller's schema set.
			return GetSchema(typeof(SerializationBase), "", xs);
		}

		/// <summary>
		/// Returns the qualified name of the schema element definition for the type
		/// </summary>
		/// <param name="type">the type for which the schema should be generated or found</param>
		/// <param name="ns">the namespace to use for the generated schema</param>
		/// <param name="xs">the schema definition to populate with the schema definition for this type</param>
		/// <returns>the qualified name of the schema element definition for the type</returns>
		public static XmlQualifiedName GetSchema(Type type, string ns, XmlSchemaSet xs)
		{
			// Both GetSchema overloads forward unchanged to SerializationUtility. They differ only
			// in whether the type is given as a Type or by name.
			return SerializationUtility.GetSchema(type, ns, xs);
		}

		/// <summary>
		/// Returns the qualified name of the schema element definition for the named type
		/// </summary>
		/// <param name="typeName">the named type for which the schema should be generated or found</param>
		/// <param name="ns">the namespace to use for the generated schema</param>
		/// <param name="xs">the schema definition to populate with the schema definition for this type</param>
		/// <returns>the qualified name of the schema element definition for the type</returns>
		public static XmlQualifiedName GetSchema(string typeName, string ns, XmlSchemaSet xs)
		{
			return SerializationUtility.GetSchema(typeName, ns, xs);
		}

		/// <summary>
		/// Returns the url of the xml schema used to define this type
		/// </summary>
		/// <param name="type">the type for which the schema should be generated or found</param>
		/// <returns>the url of the xml schema</returns>
		public static string GetSchemaUrl(Type type)
		{
			// The two GetSchemaUrl overloads likewise forward unchanged, one by Type and one by
			// type name.
			return SerializationUtility.GetSchemaUrl(type);
		}

		/// <summary>
		/// Returns the url of the xml schema used to define this type
		/// </summary>
		/// <param name="typeName">the named type for which the schema should be generated or found</param>
		/// <returns>the url of the xml schema</returns>
		public static string GetSchemaUrl(string typeName)
		{
			return SerializationUtility.GetSchemaUrl(typeName);
		}

		/// <summary>
		/// Construct an XmlSchema for a GUID
		/// </summary>
		/// <returns>the GUID xml schema</returns>
		public static XmlSchema GetGuidSchema()
		{
			return SerializationUtility.GetGuidSchema();
		}
		
		
		
		#region Construction

		/// <summary>
		/// XmlSerializer creates objects through a parameterless constructor, so derived types that
		/// are deserialized need one, and it chains to this constructor.
		/// </summary>
		public SerializationBase()
		{
		}
		/// <summary>
		/// The copying constructors pass the source object and copy options straight to
		/// CloneableBase. What deepCopy and CloneParameters change is decided there.
		/// </summary>
		public SerializationBase(ICloneable clone) : base(clone)
		{
		}
		public SerializationBase(ICloneable clone, bool deepCopy) : base(clone, deepCopy)
		{
		}
		public SerializationBase(ICloneable clone, CloneParameters parameters) : base(clone, parameters)
		{
		}

		#endregion

		#region XML Functions
		//XML Generation
		public virtual string ToXML()
		{
			// The non-generic instance overloads always pass T = SerializationBase, whatever the
			// runtime class is. For a class Order deriving from this one, order.ToXML() sends T =
			// SerializationBase, while order.ToXML<Order>() sends T = Order.
			return SerializationBase.ToXML<SerializationBase>( this );
		}
		public virtual string ToXML(Encoding encoding)
		{
			return SerializationBase.ToXML<SerializationBase>( this, encoding );
		}
		public virtual string ToXML(XmlRootAttribute rootAttribute)
		{
			return SerializationBase.ToXML<SerializationBase>( this, rootAttribute );
		}
		public virtual string ToXML(Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationBase.ToXML<SerializationBase>( this, encoding, rootAttribute );
		}
		public virtual void ToXML(Stream stream)
		{
			SerializationBase.ToXML<SerializationBase>( this, stream );
		}
		public virtual void ToXML(Stream stream, Encoding encoding)
		{
			SerializationBase.ToXML<SerializationBase>( this, stream, encoding );
		}
		public virtual void ToXML(Stream stream, XmlRootAttribute rootAttribute)
		{
			SerializationBase.ToXML<SerializationBase>( this, stream, rootAttribute );
		}
		public virtual void ToXML(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationBase.ToXML<SerializationBase>( this, stream, encoding, rootAttribute );
		}
		public virtual void ToXML(XmlWriter writer)
		{
			SerializationBase.ToXML<SerializationBase>( this, writer );
		}
		public virtual void ToXML(XmlWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationBase.ToXML<SerializationBase>( this, writer, rootAttribute );
		}
		public virtual void ToXML(TextWriter writer)
		{
			SerializationBase.ToXML<SerializationBase>( this, writer );
		}
		public virtual void ToXML(TextWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationBase.ToXML<SerializationBase>( this, writer, rootAttribute );
		}

		/// <summary>
		/// The generic instance overloads convert this with the as operator. If the object is not a
		/// T, the as operator yields null, and that null is what gets passed on. For example,
		/// calling ToXML&lt;Order&gt;() on an Invoice instance hands null to the static method.
		/// </summary>
		public virtual string ToXML<T>() where T : SerializationBase
		{
			return SerializationBase.ToXML<T>( this as T );
		}
		public virtual string ToXML<T>(Encoding encoding) where T : SerializationBase
		{
			return SerializationBase.ToXML<T>( this as T, encoding );
		}
		public virtual string ToXML<T>(XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			return SerializationBase.ToXML<T>( this as T, rootAttribute );
		}
		public virtual string ToXML<T>(Encoding encoding, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			return SerializationBase.ToXML<T>( this as T, encoding, rootAttribute );
		}
		public virtual void ToXML<T>(Stream stream) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, stream );
		}
		public virtual void ToXML<T>(Stream stream, Encoding encoding) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, stream, encoding );
		}
		public virtual void ToXML<T>(Stream stream, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, stream, rootAttribute );
		}
		public virtual void ToXML<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, stream, encoding, rootAttribute );
		}
		public virtual void ToXML<T>(XmlWriter writer) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, writer );
		}
		public virtual void ToXML<T>(XmlWriter writer, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, writer, rootAttribute );
		}
		public virtual void ToXML<T>(TextWriter writer) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, writer );
		}
		public virtual void ToXML<T>(TextWriter writer, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.ToXML<T>( this as T, writer, rootAttribute );
		}


		//Encrypted XML Generation
		public virtual string ToEncryptedXML()
		{
			// Encrypted instance output uses the same pattern as ToXML: T is fixed to
			// SerializationBase here, and the generic forms below use this as T.
			return SerializationBase.ToEncryptedXML<SerializationBase>( this );
		}
		public virtual string ToEncryptedXML(Encoding encoding)
		{
			return SerializationBase.ToEncryptedXML<SerializationBase>( this, encoding );
		}
		public virtual string ToEncryptedXML(XmlRootAttribute rootAttribute)
		{
			return SerializationBase.ToEncryptedXML<SerializationBase>( this, rootAttribute );
		}
		public virtual string ToEncryptedXML(Encoding encoding, XmlRootAttribute rootAttribute)
		{
			return SerializationBase.ToEncryptedXML<SerializationBase>( this, encoding, rootAttribute );
		}
		public virtual void ToEncryptedXML(Stream stream)
		{
			SerializationBase.ToEncryptedXML<SerializationBase>( this, stream );
		}
		public virtual void ToEncryptedXML(Stream stream, Encoding encoding)
		{
			SerializationBase.ToEncryptedXML<SerializationBase>( this, stream, encoding );
		}
		public virtual void ToEncryptedXML(Stream stream, XmlRootAttribute rootAttribute)
		{
			SerializationBase.ToEncryptedXML<SerializationBase>( this, stream, rootAttribute );
		}
		public virtual void ToEncryptedXML(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationBase.ToEncryptedXML<SerializationBase>( this, stream, encoding, rootAttribute );
		}
		public virtual void ToEncryptedXML(TextWriter writer)
		{
			SerializationBase.ToEncryptedXML<SerializationBase>( this, writer );
		}
		public virtual void ToEncryptedXML(TextWriter writer, XmlRootAttribute rootAttribute)
		{
			SerializationBase.ToEncryptedXML<SerializationBase>( this, writer, rootAttribute );
		}

		/// <summary>
		/// As with ToXML&lt;T&gt;, the as conversion produces null when the instance is not a T.
		/// </summary>
		public virtual string ToEncryptedXML<T>() where T : SerializationBase
		{
			return SerializationBase.ToEncryptedXML<T>( this as T );
		}
		public virtual string ToEncryptedXML<T>(Encoding encoding) where T : SerializationBase
		{
			return SerializationBase.ToEncryptedXML<T>( this as T, encoding );
		}
		public virtual string ToEncryptedXML<T>(XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			return SerializationBase.ToEncryptedXML<T>( this as T, rootAttribute );
		}
		public virtual string ToEncryptedXML<T>(Encoding encoding, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			return SerializationBase.ToEncryptedXML<T>( this as T, encoding, rootAttribute );
		}
		public virtual void ToEncryptedXML<T>(Stream stream) where T : SerializationBase
		{
			SerializationBase.ToEncryptedXML<T>( this as T, stream );
		}
		public virtual void ToEncryptedXML<T>(Stream stream, Encoding encoding) where T : SerializationBase
		{
			SerializationBase.ToEncryptedXML<T>( this as T, stream, encoding );
		}
		public virtual void ToEncryptedXML<T>(Stream stream, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.ToEncryptedXML<T>( this as T, stream, rootAttribute );
		}
		public virtual void ToEncryptedXML<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.ToEncryptedXML<T>( this as T, stream, encoding, rootAttribute );
		}
		public virtual void ToEncryptedXML<T>(TextWriter writer) where T : SerializationBase
		{
			SerializationBase.ToEncryptedXML<T>( this as T, writer );
		}
		public virtual void ToEncryptedXML<T>(TextWriter writer, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.ToEncryptedXML<T>( this as T, writer, rootAttribute );
		}

		//Save & Load
		public virtual void Save(string path)
		{
			// Instance Save passes T = SerializationBase. Use Save<T> to pass the derived type
			// instead.
			SerializationBase.Save<SerializationBase>(this, path);
		}
		public virtual void Save(string path, Encoding encoding)
		{
			SerializationBase.Save<SerializationBase>(this, path, encoding);
		}		
		public virtual void Save(string path, XmlRootAttribute rootAttribute)
		{
			SerializationBase.Save<SerializationBase>(this, path, rootAttribute);
		}
		public virtual void Save(string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationBase.Save<SerializationBase>(this, path, encoding, rootAttribute);
		}
		
		/// <summary>
		/// The generic instance Save uses the same as conversion, so a mismatched T passes null to
		/// the static Save&lt;T&gt;.
		/// </summary>
		public virtual void Save<T>(string path) where T : SerializationBase
		{
			SerializationBase.Save<T>(this as T, path);
		}
		public virtual void Save<T>(string path, Encoding encoding) where T : SerializationBase
		{
			SerializationBase.Save<T>(this as T, path, encoding);
		}		
		public virtual void Save<T>(string path, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.Save<T>(this as T, path, rootAttribute);
		}
		public virtual void Save<T>(string path, Encoding encoding, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.Save<T>(this as T, path, encoding, rootAttribute);
		}

		//Encrypted Save & Load
		public virtual void SaveEncrypted(string path)
		{
			// Encrypted instance saving follows the same split: fixed SerializationBase here,
			// caller-chosen T below.
			SerializationBase.SaveEncrypted<SerializationBase>(this, path);
		}
		public virtual void SaveEncrypted(string path, Encoding encoding)
		{
			SerializationBase.SaveEncrypted<SerializationBase>(this, path, encoding);
		}		
		public virtual void SaveEncrypted(string path, XmlRootAttribute rootAttribute)
		{
			SerializationBase.SaveEncrypted<SerializationBase>(this, path, rootAttribute);
		}
		public virtual void SaveEncrypted(string path, Encoding encoding, XmlRootAttribute rootAttribute)
		{
			SerializationBase.SaveEncrypted<SerializationBase>(this, path, encoding, rootAttribute);
		}
		
		/// <summary>
		/// As with Save&lt;T&gt;, a T that this object is not an instance of leads to null being
		/// passed on.
		/// </summary>
		public virtual void SaveEncrypted<T>(string path) where T : SerializationBase
		{
			SerializationBase.SaveEncrypted<T>(this as T, path);
		}
		public virtual void SaveEncrypted<T>(string path, Encoding encoding) where T : SerializationBase
		{
			SerializationBase.SaveEncrypted<T>(this as T, path, encoding);
		}		
		public virtual void SaveEncrypted<T>(string path, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.SaveEncrypted<T>(this as T, path, rootAttribute);
		}
		public virtual void SaveEncrypted<T>(string path, Encoding encoding, XmlRootAttribute rootAttribute) where T : SerializationBase
		{
			SerializationBase.SaveEncrypted<T>(this as T, path, encoding, rootAttribute);
		}


		//IXmlSerializable Interface
		/// <summary>
		/// This method is deprecated and should not be used.
		/// </summary>
		/// <returns>never returns; always throws</returns>
		public virtual XmlSchema GetSchema()
		{
			// Every call to this IXmlSerializable member throws NotImplementedException unless a
			// subclass overrides it. The static GetSchema overloads and SerializationBaseSchema
			// return schema names instead.
			throw new NotImplementedException("SerializationBase.GetSchema method is deprecated");
		}

		public virtual void ReadXml(XmlReader reader)
		{
			// The reader is wrapped once, and the same helper instance is shared by the item
			// callbacks and the completion step.
			XmlReaderHelper helper = new XmlReaderHelper(reader);
			// SerializationUtility.ReadXml drives the read and calls ReadXmlItem back through the
			// delegate; how many times it does so is decided there. Because the delegate is built
			// from a virtual method, it invokes the most derived override.
			SerializationUtility.ReadXml(helper, new XmlReaderHelperDelegate(ReadXmlItem));
			// Runs only after SerializationUtility.ReadXml has returned normally. An exception
			// during item reading skips it. Overrides can therefore rely on every item having been
			// handled.
			ReadXmlComplete(helper);
		}
		protected virtual void ReadXmlItem(XmlReaderHelper helper)
		{
			// The base behaviour only calls ReadNextNode and stores nothing. Subclasses override
			// this to pick up their own items from the helper.
			helper.ReadNextNode();
		}
		/// <summary>
		/// Empty hook, called once after all items; the base class has no state to finish.
		/// </summary>
		protected virtual void ReadXmlComplete(XmlReaderHelper helper)
		{
		}


		public virtual void WriteXml(XmlWriter writer)
		{
			// One helper wraps the writer and is shared by all three writing steps, so overrides
			// write through the helper.
			XmlWriterHelper helper = new XmlWriterHelper(writer);
			// Attributes go first because an XmlWriter accepts attributes on the current element
			// only before any child content is written. Swapping this with the element step would
			// make later attribute writes fail on a plain XmlWriter.
			WriteXmlAttributes(helper);
			WriteXmlElements(helper);
			// Called last, after the elements, so an override can append trailing content or
			// finish its output.
			WriteXmlComplete(helper);
		}
		/// <summary>
		/// Empty in the base class. A subclass that overrides none of the three hooks writes no
		/// attributes or child elements of its own.
		/// </summary>
		protected virtual void WriteXmlAttributes(XmlWriterHelper helper)
		{
		}
		/// <summary>
		/// Override to write child elements. This runs after all attributes have been written.
		/// </summary>
		protected virtual void WriteXmlElements(XmlWriterHelper helper)
		{
		}
		/// <summary>
		/// Empty hook, run after the elements have been written.
		/// </summary>
		protected virtual void WriteXmlComplete(XmlWriterHelper helper)
		{
		}

 
		#endregion
	}
}
