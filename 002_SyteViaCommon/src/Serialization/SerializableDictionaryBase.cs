using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using SyteVia.Common.Types;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// Abstract base-class that provides serialization and de-serialization services for its implementers.
    /// </summary>
    /// <typeparam name="KeyType">Type of dictionary key to use in internal dictionary.</typeparam>
    /// <typeparam name="ValueType">Type of dictionary value to use in internal dictionary.</typeparam>
    public abstract class SerializableDictionaryBase<KeyType, ValueType> : CloneableDictionaryBase<KeyType, ValueType>, IXmlSerializable
        where ValueType : class
    {
        #region Static Methods

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <returns>Xml serialized string representing the serializable object.</returns>
        public static string ToXML<DictionaryType>(DictionaryType value)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Every static method here forwards straight to SerializationUtility with the same
            // arguments. The DictionaryType constraint keeps callers within this dictionary family
            // and returns their own subclass type from the From and Load calls.
            return SerializationUtility.ToXML<DictionaryType>(value);
        }

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <returns>Xml serialized string representing the serializable object.</returns>
        public static string ToXML<DictionaryType>(DictionaryType value, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The encoding governs how the XML document is built for output; the result is still
            // returned as a .NET string.
            return SerializationUtility.ToXML<DictionaryType>(value, encoding);
        }

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static string ToXML<DictionaryType>(DictionaryType value, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The root attribute replaces the default root element description for this one call.
            // The FromXML and Load overloads that take a root attribute are the ones that read
            // such output back.
            return SerializationUtility.ToXML<DictionaryType>(value, rootAttribute);
        }

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <returns>Xml serialized string representing the serializable object.</returns>
        public static string ToXML<DictionaryType>(DictionaryType value, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.ToXML<DictionaryType>(value, encoding, rootAttribute);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, Stream stream)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Output goes into the caller's stream. The method does not open the stream; the
            // caller supplies it and keeps it.
            SerializationUtility.ToXML<DictionaryType>(value, stream);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, Stream stream, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToXML<DictionaryType>(value, stream, encoding);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, Stream stream, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToXML<DictionaryType>(value, stream, rootAttribute);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToXML<DictionaryType>(value, stream, encoding, rootAttribute);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="writer"><see cref="XmlWriter"/> used to write the XML document.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, XmlWriter writer)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The XmlWriter belongs to the caller, who has already set it up. No encoding overload
            // exists for this target because the writer's settings decide it.
            SerializationUtility.ToXML<DictionaryType>(value, writer);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="writer"><see cref="XmlWriter"/> used to write the XML document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, XmlWriter writer, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToXML<DictionaryType>(value, writer, rootAttribute);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="writer"><see cref="TextWriter"/> used to write the XML document.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, TextWriter writer)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // A TextWriter already has its own encoding, so no encoding overload is offered for
            // this target.
            SerializationUtility.ToXML<DictionaryType>(value, writer);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="writer"><see cref="TextWriter"/> used to write the XML document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void ToXML<DictionaryType>(DictionaryType value, TextWriter writer, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToXML<DictionaryType>(value, writer, rootAttribute);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">XML document containing serialized object.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(string xml)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The type to build is named by the DictionaryType argument, so it must match the type
            // that produced the XML, or the root attribute in effect then.
            return SerializationUtility.FromXML<DictionaryType>(xml);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">XML document containing serialized object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(string xml, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The validateSchema flag is passed through unchanged; this class does not check or
            // change it.
            return SerializationUtility.FromXML<DictionaryType>(xml, validateSchema);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">XML document containing serialized object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(string xml, bool validateSchema, ValidationEventHandler validationCallback)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The callback is handed straight to SerializationUtility. This class does not decide
            // what happens when a validation event fires.
            return SerializationUtility.FromXML<DictionaryType>(xml, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(string xml, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Use this overload when the document was written with a custom root attribute,
            // passing the same attribute.
            return SerializationUtility.FromXML<DictionaryType>(xml, rootAttribute);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(string xml, XmlRootAttribute rootAttribute, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromXML<DictionaryType>(xml, rootAttribute, validateSchema);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(string xml, XmlRootAttribute rootAttribute, bool validateSchema,
            ValidationEventHandler validationCallback) where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromXML<DictionaryType>(xml, rootAttribute, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(TextReader reader)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The TextReader belongs to the caller and is read from its current position.
            return SerializationUtility.FromXML<DictionaryType>(reader);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(TextReader reader, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromXML<DictionaryType>(reader, validateSchema);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(TextReader reader, bool validateSchema,
            ValidationEventHandler validationCallback) where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromXML<DictionaryType>(reader, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(TextReader reader, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromXML<DictionaryType>(reader, rootAttribute);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromXML<DictionaryType>(reader, rootAttribute, validateSchema);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromXML<DictionaryType>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema,
                                                             ValidationEventHandler validationCallback)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromXML<DictionaryType>(reader, rootAttribute, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        public static DictionaryType Load<DictionaryType>(string path)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Plain Load expects an unencrypted file. A file written by SaveEncrypted goes through
            // LoadEncrypted instead.
            return SerializationUtility.Load<DictionaryType>(path);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        /// <param name="encoding">Encoding of file being read.</param>
        public static DictionaryType Load<DictionaryType>(string path, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The encoding given here should match the one the file was saved with.
            return SerializationUtility.Load<DictionaryType>(path, encoding);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static DictionaryType Load<DictionaryType>(string path, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.Load<DictionaryType>(path, rootAttribute);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        /// <param name="encoding">Encoding of file being read.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static DictionaryType Load<DictionaryType>(string path, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.Load<DictionaryType>(path, encoding, rootAttribute);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        public static void Save<DictionaryType>(DictionaryType value, string path)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The file at the path is produced by SerializationUtility.Save, and the plain form is
            // readable by the matching Load overloads.
            SerializationUtility.Save<DictionaryType>(value, path);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        public static void Save<DictionaryType>(DictionaryType value, string path, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.Save<DictionaryType>(value, path, encoding);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void Save<DictionaryType>(DictionaryType value, string path, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.Save<DictionaryType>(value, path, rootAttribute);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void Save<DictionaryType>(DictionaryType value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.Save<DictionaryType>(value, path, encoding, rootAttribute);
        }

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <returns>Xml serialized string representing the serializable object which has been encrypted.</returns>
        public static string ToEncryptedXML<DictionaryType>(DictionaryType value)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The encrypted family mirrors the plain one. The same arguments serialize first and
            // the result is then encrypted by SerializationUtility, so it can only be read back
            // through the FromEncryptedXML or LoadEncrypted overloads.
            return SerializationUtility.ToEncryptedXML(value);
        }

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <returns>Xml serialized string representing the serializable object which has been encrypted.</returns>
        public static string ToEncryptedXML<DictionaryType>(DictionaryType value, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The encoding applies to the XML document that is built before encryption.
            return SerializationUtility.ToEncryptedXML(value, encoding);
        }

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static string ToEncryptedXML<DictionaryType>(DictionaryType value, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // A custom root attribute used here must be supplied again to the matching
            // FromEncryptedXML or LoadEncrypted overload.
            return SerializationUtility.ToEncryptedXML(value, rootAttribute);
        }

        /// <summary>
        /// Returns a string representing the <paramref name="value"/>
        /// passed in serialized in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static string ToEncryptedXML<DictionaryType>(DictionaryType value, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.ToEncryptedXML(value, encoding, rootAttribute);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        public static void ToEncryptedXML<DictionaryType>(DictionaryType value, Stream stream)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Encrypted output is written into the caller's stream, and the stream stays with the
            // caller.
            SerializationUtility.ToEncryptedXML(value, stream);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        public static void ToEncryptedXML<DictionaryType>(DictionaryType value, Stream stream, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToEncryptedXML(value, stream, encoding);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void ToEncryptedXML<DictionaryType>(DictionaryType value, Stream stream, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToEncryptedXML(value, stream, rootAttribute);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="stream">Stream to write serialized output to.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void ToEncryptedXML<DictionaryType>(DictionaryType value, Stream stream, Encoding encoding,
                                                          XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToEncryptedXML(value, stream, encoding, rootAttribute);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="writer"><see cref="TextWriter"/> used to write the Text document.</param>
        public static void ToEncryptedXML<DictionaryType>(DictionaryType value, TextWriter writer)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Encrypted output is written through the caller's TextWriter.
            SerializationUtility.ToEncryptedXML(value, writer);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied, then encrypted using 
        /// the Rijndael (Advanced Encryption Standard) with the Common Default Key passphrase.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="writer"><see cref="TextWriter"/> used to write the Text document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void ToEncryptedXML<DictionaryType>(DictionaryType value, TextWriter writer, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.ToEncryptedXML(value, writer, rootAttribute);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Expects the output of ToEncryptedXML; plain XML is read by FromXML instead.
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, validateSchema);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, bool validateSchema, ValidationEventHandler validationCallback)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="encoding">Encoding of XML document to deserialize.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The encoding should be the one used when the document was encrypted.
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, encoding);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="encoding">Encoding of XML document to deserialize.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, Encoding encoding, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, encoding, validateSchema);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="encoding">Encoding of XML document to deserialize.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, Encoding encoding, bool validateSchema,
            ValidationEventHandler validationCallback) where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The encoding, schema flag and callback all pass through unchanged.
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, encoding, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, rootAttribute);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, XmlRootAttribute rootAttribute, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, rootAttribute, validateSchema);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, XmlRootAttribute rootAttribute, bool validateSchema,
                                                                      ValidationEventHandler validationCallback)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, rootAttribute, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="encoding">Encoding of XML document to deserialize.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Takes the encoding before the root attribute, in the same order as ToEncryptedXML.
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, encoding, rootAttribute);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="encoding">Encoding of XML document to deserialize.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, Encoding encoding, XmlRootAttribute rootAttribute, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, encoding, rootAttribute, validateSchema);
        }

        /// <summary>
        /// Deserializes a string representation of the object.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="xml">Encrypted XML document containing serialized object.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="encoding">Encoding of XML document to deserialize.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(string xml, Encoding encoding, XmlRootAttribute rootAttribute,
                                                                      bool validateSchema, ValidationEventHandler validationCallback)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(xml, encoding, rootAttribute, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(TextReader reader)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The reader is expected to hold encrypted content, as written by the TextWriter
            // overloads of ToEncryptedXML.
            return SerializationUtility.FromEncryptedXML<DictionaryType>(reader);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(TextReader reader, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(reader, validateSchema);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(TextReader reader, bool validateSchema, ValidationEventHandler validationCallback)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(reader, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(TextReader reader, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(reader, rootAttribute);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(reader, rootAttribute, validateSchema);
        }

        /// <summary>
        /// Deserializes the Xml text being read by the <paramref name="reader"/>
        /// into an instance of <typeparamref name="DictionaryType"/>.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="reader"><see cref="TextReader"/> used to read the Text document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <param name="validateSchema">Should schema be validated.</param>
        /// <param name="validationCallback">validation callback to handle exceptions that occur.</param>
        /// <returns>De-serialized <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>.</returns>
        public static DictionaryType FromEncryptedXML<DictionaryType>(TextReader reader, XmlRootAttribute rootAttribute, bool validateSchema,
                                                                      ValidationEventHandler validationCallback)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.FromEncryptedXML<DictionaryType>(reader, rootAttribute, validateSchema, validationCallback);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        public static DictionaryType LoadEncrypted<DictionaryType>(string path)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // Reads a file written by SaveEncrypted; a plain file goes through Load.
            return SerializationUtility.LoadEncrypted<DictionaryType>(path);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        /// <param name="encoding">Encoding of file being read.</param>
        public static DictionaryType LoadEncrypted<DictionaryType>(string path, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.LoadEncrypted<DictionaryType>(path, encoding);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static DictionaryType LoadEncrypted<DictionaryType>(string path, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            return SerializationUtility.LoadEncrypted<DictionaryType>(path, rootAttribute);
        }

        /// <summary>
        /// Deserializes a document stored on disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to deserialize.</typeparam>
        /// <param name="path">Path on disk to file to deserialize.</param>
        /// <param name="encoding">Encoding of file being read.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static DictionaryType LoadEncrypted<DictionaryType>(string path, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The encoding and root attribute should match the ones passed to SaveEncrypted for
            // the same file.
            return SerializationUtility.LoadEncrypted<DictionaryType>(path, encoding, rootAttribute);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        public static void SaveEncrypted<DictionaryType>(DictionaryType value, string path)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // The file is written in encrypted form, so the plain Load overloads cannot read it
            // back as a dictionary.
            SerializationUtility.SaveEncrypted<DictionaryType>(value, path);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        public static void SaveEncrypted<DictionaryType>(DictionaryType value, string path, Encoding encoding)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.SaveEncrypted<DictionaryType>(value, path, encoding);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void SaveEncrypted<DictionaryType>(DictionaryType value, string path, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            SerializationUtility.SaveEncrypted<DictionaryType>(value, path, rootAttribute);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <typeparam name="DictionaryType">Type of dictionary to serialize.</typeparam>
        /// <param name="value"><see cref="SerializableDictionaryBase{KeyType,ValueType}"/> to serialize.</param>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public static void SaveEncrypted<DictionaryType>(DictionaryType value, string path, Encoding encoding, XmlRootAttribute rootAttribute)
            where DictionaryType : SerializableDictionaryBase<KeyType, ValueType>
        {
            // All four save options pass through unchanged to SerializationUtility.
            SerializationUtility.SaveEncrypted<DictionaryType>(value, path, encoding, rootAttribute);
        }

        /// <summary>
        /// Generates and returns the type of schema for this class
        /// </summary>
        /// <param name="type">Type of XML schema.</param>
        /// <param name="ns">Namespace of schema used for output.</param>
        /// <param name="xs">XmlSchemaSet to add the schema to.</param>
        /// <returns><see cref="XmlQualifiedName"/> of type of schema generated.</returns>
        public static XmlQualifiedName GetSchema(Type type, string ns, XmlSchemaSet xs)
        {
            // A static helper that takes the type explicitly. It is separate from the instance
            // GetSchema below and is handled by SerializationUtility.
            return SerializationUtility.GetSchema(type, ns, xs);
        }

        /// <summary>
        /// Gets the URL to reference the XML Schema Definition for
        /// this class.
        /// </summary>
        /// <param name="type">Type of dictionary to serialize.</param>
        /// <returns>URL of XSD file.</returns>
        public static string GetSchemaUrl(Type type)
        {
            // The URL comes from SerializationUtility, based on the type passed in.
            return SerializationUtility.GetSchemaUrl(type);
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SerializableDictionaryBase() {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="capacity">Initial capacity.</param>
        public SerializableDictionaryBase(int capacity)
            : base(capacity) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comparer">Equality comparer used to determine equality checks.</param>
        public SerializableDictionaryBase(IEqualityComparer<KeyType> comparer)
            : base(comparer) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="capacity">Initial capacity.</param>
        /// <param name="comparer">Equality comparer used to determine equality checks.</param>
        public SerializableDictionaryBase(int capacity, IEqualityComparer<KeyType> comparer)
            : base(capacity, comparer) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="items">Items to create dictionary with.</param>
        public SerializableDictionaryBase(IDictionary<KeyType, ValueType> items)
            : base(items) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="items">Items to create dictionary with.</param>
        /// <param name="comparer">Equality comparer used to determine equality checks.</param>
        public SerializableDictionaryBase(IDictionary<KeyType, ValueType> items, IEqualityComparer<KeyType> comparer)
            : base(items, comparer) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clone">Dictionary to clone values from.</param>
        /// <param name="deepCopy">Should object perform a deep or shallow copy?</param>
        public SerializableDictionaryBase(IDictionary<KeyType, ValueType> clone, bool deepCopy)
            : base(clone, deepCopy) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clone">Dictionary to clone values from.</param>
        /// <param name="deepCopy">Should object perform a deep or shallow copy?</param>
        /// <param name="comparer">Comparer to use for key comparisons.</param>
        public SerializableDictionaryBase(IDictionary<KeyType, ValueType> clone, bool deepCopy, IEqualityComparer<KeyType> comparer)
            : base(clone, deepCopy, comparer) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clone">Dictionary to clone values from.</param>
        /// <param name="parameters">Additional parameters to use when cloning.</param>
        public SerializableDictionaryBase(IDictionary<KeyType, ValueType> clone, CloneParameters parameters)
            : base(clone, parameters) {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clone">Dictionary to clone values from.</param>
        /// <param name="parameters">Additional parameters to use when cloning.</param>
        /// <param name="comparer">Comparer to use for key comparisons.</param>
        public SerializableDictionaryBase(IDictionary<KeyType, ValueType> clone, CloneParameters parameters, IEqualityComparer<KeyType> comparer)
            : base(clone, parameters, comparer) {}

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Returns a string representing this object
        /// serialized in Xml format.
        /// </summary>
        /// <returns>Xml serialized string representing the current object.</returns>
        public virtual string ToXML()
        {
            // The type argument is fixed to the base class, not the runtime subclass, so every
            // instance overload hands SerializationUtility the same generic type no matter which
            // subclass calls it. A subclass that needs its own type used when serializing must
            // override these methods and call the static overloads with its own type.
            return ToXML<SerializableDictionaryBase<KeyType, ValueType>>(this);
        }

        /// <summary>
        /// Returns a string representing this object
        /// serialized in Xml format.
        /// </summary>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <returns>Xml serialized string representing the current object.</returns>
        public virtual string ToXML(Encoding encoding)
        {
            // The encoding is forwarded to the static overload along with the base-class type
            // argument.
            return ToXML<SerializableDictionaryBase<KeyType, ValueType>>(this, encoding);
        }

        /// <summary>
        /// Returns a string representing this object
        /// serialized in Xml format.
        /// </summary>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <returns>Xml serialized string representing the current object.</returns>
        public virtual string ToXML(XmlRootAttribute rootAttribute)
        {
            return ToXML<SerializableDictionaryBase<KeyType, ValueType>>(this, rootAttribute);
        }

        /// <summary>
        /// Returns a string representing this object
        /// serialized in Xml format.
        /// </summary>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        /// <returns>Xml serialized string representing the current object.</returns>
        public virtual string ToXML(Encoding encoding, XmlRootAttribute rootAttribute)
        {
            // The same overload order as the static methods: encoding first, then the root
            // attribute.
            return ToXML<SerializableDictionaryBase<KeyType, ValueType>>(this, encoding, rootAttribute);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <param name="stream">Stream to write object out to.</param>
        public virtual void ToXML(Stream stream)
        {
            // The type argument is inferred from the static type of this, which is the base class.
            // So the stream, writer and string overloads all pass the same generic type to
            // SerializationUtility.
            SerializationUtility.ToXML(this, stream);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <param name="stream">Stream to write object out to.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        public virtual void ToXML(Stream stream, Encoding encoding)
        {
            // The stream stays open and owned by the caller after writing.
            SerializationUtility.ToXML(this, stream, encoding);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <param name="stream">Stream to write object out to.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public virtual void ToXML(Stream stream, XmlRootAttribute rootAttribute)
        {
            SerializationUtility.ToXML(this, stream, rootAttribute);
        }

        /// <summary>
        /// Writes the object to the passed in stream in Xml format.
        /// </summary>
        /// <param name="stream">Stream to write object out to.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public virtual void ToXML(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
        {
            SerializationUtility.ToXML(this, stream, encoding, rootAttribute);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <param name="writer"><see cref="XmlWriter"/> used to write the XML document.</param>
        public virtual void ToXML(XmlWriter writer)
        {
            // The caller's XmlWriter may already be positioned inside a larger document; this
            // writes into it at that point.
            SerializationUtility.ToXML(this, writer);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <param name="writer"><see cref="XmlWriter"/> used to write the XML document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public virtual void ToXML(XmlWriter writer, XmlRootAttribute rootAttribute)
        {
            SerializationUtility.ToXML(this, writer, rootAttribute);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <param name="writer"><see cref="TextWriter"/> used to write the XML document.</param>
        public virtual void ToXML(TextWriter writer)
        {
            SerializationUtility.ToXML(this, writer);
        }

        /// <summary>
        /// Serializes the object to the <paramref name="writer"/> supplied.
        /// </summary>
        /// <param name="writer"><see cref="TextWriter"/> used to write the XML document.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public virtual void ToXML(TextWriter writer, XmlRootAttribute rootAttribute)
        {
            SerializationUtility.ToXML(this, writer, rootAttribute);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <param name="path">Path on disk to file to serialize.</param>
        public virtual void Save(string path)
        {
            // Calls the static generic Save, with the type argument inferred as the base class.
            // The instance overload of the same name has fewer parameters, so this does not
            // recurse into itself.
            SerializableDictionaryBase<KeyType, ValueType>.Save(this, path);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        public virtual void Save(string path, Encoding encoding)
        {
            // The encoding should match the one passed to Load when the file is read back.
            SerializableDictionaryBase<KeyType, ValueType>.Save(this, path, encoding);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public virtual void Save(string path, XmlRootAttribute rootAttribute)
        {
            SerializableDictionaryBase<KeyType, ValueType>.Save(this, path, rootAttribute);
        }

        /// <summary>
        /// Serializes an object to disk in XML format.
        /// </summary>
        /// <param name="path">Path on disk to file to serialize.</param>
        /// <param name="encoding">Encoding to use when creating Xml document for output.</param>
        /// <param name="rootAttribute">Custom root attributes to use when serializing object.</param>
        public virtual void Save(string path, Encoding encoding, XmlRootAttribute rootAttribute)
        {
            // Forwards all options to the static Save with the base-class type argument.
            SerializableDictionaryBase<KeyType, ValueType>.Save(this, path, encoding, rootAttribute);
        }

        #endregion
        
        #region IXmlSerializable Implementation

        /// <summary>
        /// Returns an <see cref="XmlSchema"/> that describes the XML representation of the object
        /// that is produced by the ReadXml method and consumed by the WriteXml method.
        /// </summary>
        /// <returns>An <see cref="XmlSchema"/> that describes the XML representation of the object that is produced
        /// by the WriteXml method and consumed by the ReadXml method.</returns>
        public virtual XmlSchema GetSchema()
        {
            throw new NotImplementedException("SerializableDictionaryBase.GetSchema method is deprecated");
        }
        
        /// <summary>
        /// Generates a object from its XML representation.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> stream from which the object is deserialized. </param>
        public virtual void ReadXml(XmlReader reader)
        {
            // ReadXmlItem is passed as the per-node callback. Subclasses change how single entries
            // are read by overriding ReadXmlItem, not this method, so the reading loop stays
            // inside SerializationUtility.
            SerializationUtility.ReadXml(reader, ReadXmlItem);
        }

        /// <summary>
        /// Handles reading individual nodes during the deserialization process.
        /// </summary>
        /// <param name="helper"><see cref="XmlReaderHelper"/> instance used for reading.</param>
        protected virtual void ReadXmlItem(XmlReaderHelper helper)
        {
            // The default only moves the reader past the current node and adds nothing to the
            // dictionary. An override that turns a node into an entry must also consume that node,
            // so the reader keeps moving forward the same way.
            helper.ReadNextNode();
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> stream to which the object is serialized. </param>
        public virtual void WriteXml(XmlWriter writer)
        {
            // One helper wraps the writer for the whole call and is shared by the attribute step
            // and the element step. Both therefore write to the same open element.
            XmlWriterHelper helper = new XmlWriterHelper(writer);

            // Attributes must come first. XmlWriter only accepts attributes on the current element
            // before any child content is written, and raises InvalidOperationException if they
            // come after it.
            WriteXmlAttributes(helper);
            // Subclasses can replace the body without touching the attribute step. The dictionary
            // itself is written as child elements of whatever element the caller has already
            // opened.
            WriteXmlElements(helper);
        }

        /// <summary>
        /// Writes any custom attributes before writing any elements outputted from <see cref="WriteXmlElements"/>.
        /// </summary>
        /// <param name="helper"><see cref="XmlWriterHelper"/> instance to use for writing.</param>
        protected virtual void WriteXmlAttributes(XmlWriterHelper helper) {}

        /// <summary>
        /// Writes the contents of the object being serialized.
        /// </summary>
        /// <param name="helper">Helper to use when writing any custom element within the object.</param>
        protected virtual void WriteXmlElements(XmlWriterHelper helper)
        {
            // Only values are written. Keys never reach the output unless a value carries its own
            // key. An empty dictionary writes no child elements, so the serialized form is just
            // the enclosing element.
            if (Count > 0)
            {
                // Write out dictionary items
                foreach (KeyValuePair<KeyType, ValueType> keyValuePair in this)
                    WriteXmlElementItem(helper, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Writes an individual value within the overall dictionary being serialized.
        /// </summary>
        /// <param name="helper">Helper to use when writing any custom element within the object.</param>
        /// <param name="item">Individual value to write custom Xml for.</param>
        protected virtual void WriteXmlElementItem(XmlWriterHelper helper, ValueType item)
        {
            // An empty name is passed for every value. An override can pass a real element name or
            // write different content for each value; with ValueType restricted to classes, a
            // stored null reaches this call unchanged.
            helper.WriteObject(string.Empty, item);
        }

        #endregion
    }
}
