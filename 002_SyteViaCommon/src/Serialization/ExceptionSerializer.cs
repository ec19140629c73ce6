using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyteVia.DriverDetective.ExceptionLogging;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// Static helpers that wrap an exception in an ExceptionData record, write it as XML to a
    /// string, stream, writer, file or XmlElement, and rebuild an exception from that XML.
    /// Serialization always goes through ExceptionData, never the exception itself, so only the
    /// fields that record carries survive the round trip.
    /// </summary>
    public static class ExceptionSerializer
    {
        #region constants

        #region static constants

        /// <summary>
        /// Encoding format for XML serializer if no encoding format is supplied.
        /// </summary>
        private static readonly Encoding defaultEncoding = Encoding.Unicode;

        /// <summary>
        /// Default AssemblyName that is returned by property get accessors if the
        /// supplied argument value is null or an empty string.
        /// </summary>
        private static readonly AssemblyName defaultAssemblyName = null;

        /// <summary>
        /// Default Assembly that is returned by property get accessors if the supplied
        /// argument value is null or an empty string.
        /// </summary>
        private static readonly Assembly defaultAssembly = null;

        /// <summary>
        /// Default Type that is returned by property get accessors if the supplied argument
        /// value is null or an empty string.
        /// </summary>
        private static readonly Type defaultType = null;

        #endregion

        #endregion

        #region Exception Serializer Extentions

        #region Exception Serialization

        #region SerializeException() method overloads

        /// <summary>
        /// Serializes a System.Exception to an XML string.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <returns>
        /// String equal to the serialized Exception values that were supplied as arguments.
        /// </returns>
        public static string SerializeException(Exception ex)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            return SerializeObject(ed);
        }

        /// <summary>
        /// Serializes a System.Exception using the supplied encoding format.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="encoding">Encoding format to encode Exception string as.</param>
        /// <returns>
        /// String equal to the serialized Exception values that were supplied as arguments.
        /// </returns>
        public static string SerializeException(Exception ex, Encoding encoding)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            return SerializeObject(ed, encoding);
        }

        /// <summary>
        /// Serializes a System.Exception using the supplied XML root information.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        /// <returns>
        /// String equal to the serialized Exception values that were supplied as arguments.
        /// </returns>
        public static string SerializeException(Exception ex, XmlRootAttribute rootAttribute)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            return SerializeObject(ed, rootAttribute);
        }

        /// <summary>
        /// Serializes a System.Exception using the supplied root information and encoding format.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="encoding">Encoding format to encode Exception string as.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        /// <returns>
        /// String equal to the serialized Exception values that were supplied as arguments.
        /// </returns>
        public static string SerializeException(Exception ex, Encoding encoding, XmlRootAttribute rootAttribute)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            return SerializeObject(ed, encoding, rootAttribute);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in stream.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="stream">Stream to pass serialized Exception XML data
        /// into.</param>
        public static void SerializeException(Exception ex, Stream stream)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, stream);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in stream using the supplied XML root information.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="stream">Stream to pass serialized Exception XML data
        /// into.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        public static void SerializeException(Exception ex, Stream stream, XmlRootAttribute rootAttribute)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, stream, rootAttribute);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in stream using the supplied encoding format.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="stream">Stream to pass serialized Exception XML data
        /// into.</param>
        /// <param name="encoding">Encoding format to encode Exception XML string
        /// as.</param>
        public static void SerializeException(Exception ex, Stream stream, Encoding encoding)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, stream, encoding);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in stream using the supplied encoding format and XML root information.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="stream">Stream to pass serialized Exception XML data
        /// into.</param>
        /// <param name="encoding">Encoding format to encode Exception XML string
        /// as.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        public static void SerializeException(Exception ex, Stream stream, Encoding encoding,
            XmlRootAttribute rootAttribute)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, stream, encoding, rootAttribute);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in XmlWriter instance.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="writer">XmlWriter instance to pass serialized Exception
        /// XML data into.</param>
        public static void SerializeException(Exception ex, XmlWriter writer)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, writer);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in XmlWriter instance using the supplied XML root information.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="writer">XmlWriter instance to pass serialized Exception XML data
        /// into.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        public static void SerializeException(Exception ex, XmlWriter writer, XmlRootAttribute rootAttribute)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, writer, rootAttribute);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in TextWriter instance.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="writer">TextWriter instance to pass serialized Exception XML data
        /// into.</param>
        public static void SerializeException(Exception ex, TextWriter writer)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, writer);
        }

        /// <summary>
        /// Serializes a System.Exception into a serialized Exception that is written to the
        /// passed in TextWriter instance using the supplied XML root information.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="writer">TextWriter instance to pass serialized Exception XML data
        /// into.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        public static void SerializeException(Exception ex, TextWriter writer, XmlRootAttribute rootAttribute)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //serialize the exception to the xml
            SerializeObject(ed, writer, rootAttribute);
        }

        /// <summary>
        /// Serializes a System.Exception to a file.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <param name="filePath">Full file path in File System to 
        /// serialize Exception into.</param>
        public static void SerializeExceptionToFile(Exception ex, string filePath)
        {
            //create a new exception data class
            ExceptionData ed = new ExceptionData(ex);
            //create the settings we need
            XmlWriterSettings settings = new XmlWriterSettings();
            // No Encoding is set here, so XmlWriter writes UTF-8, unlike the stream and string
            // paths, which default to UTF-16. FileMode.Create overwrites an existing file.
            // FileShare.Write lets other handles write to the file while it is being written.
            settings.Indent = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;

            //create a file stream
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write,
                FileShare.Write))
            {
                //create an XmlWriter with it
                using (XmlWriter writer = XmlWriter.Create(fs, settings))
                {
                    //create a serializer to use
                    XmlSerializer serializer = new XmlSerializer(ed.GetType());

                    //serialize the exception to the file stream
                    serializer.Serialize(writer, ed);
                }
            }
        }

        /// <summary>
        /// Serializes a System.Exception to an XmlElement.
        /// </summary>
        /// <param name="ex">The System.Exception to serialize.</param>
        /// <returns>
        /// XmlElement equal to the serialized Exception values that were supplied as arguments,
        /// or null if the XML could not be loaded.
        /// </returns>
        public static XmlElement SerializeExceptionToXmlElement(Exception ex)
        {
            //serialize our exception to a xml string
            string xml = SerializeException(ex);

            //do we have any xml?
            if (String.IsNullOrEmpty(xml))
                return null;

            //attempt to create an XmlElement from the xml string
            try
            {
                //create a new xml document
                XmlDocument doc = new XmlDocument();
                //load our xml string into it
                doc.LoadXml(xml);
                //return a reference to the document element
                return doc.DocumentElement;
            }
            catch
            {
                // Any failure in LoadXml is mapped to null, the same result as empty serializer
                // output. Callers therefore cannot tell the two cases apart.
                return null;
            }
        }

        #endregion

        #region DeserializeException() method overloads

        /// <summary>
        /// Deserializes a System.Exception from the supplied Xml string.
        /// </summary>
        /// <param name="xml">XML string to deserialize into a Exception.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(string xml)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(xml);
            // Null here means the input held no XML, since DeserializeObject returns default only
            // for a null or empty string.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied Xml string using the XML root
        /// attribute meta-data that is supplied.
        /// </summary>
        /// <param name="xml">XML string to deserialize into a Exception.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(string xml, XmlRootAttribute rootAttribute)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(xml, rootAttribute);
            // Null here means the input string was null or empty.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied Stream instance.
        /// </summary>
        /// <param name="stream">Stream to obtain serialized Exception XML data from.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(Stream stream)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(stream);
            // Stream input never yields null from the reader path, because malformed data throws
            // instead. The check guards the uniform contract.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied Stream instance using the supplied
        /// encoding format.
        /// </summary>
        /// <param name="stream">Stream to obtain serialized Exception XML data from.</param>
        /// <param name="encoding">Encoding format of data in Stream.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(Stream stream, Encoding encoding)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(stream, encoding);
            // The stream is closed by the time this line runs, because the inner StreamReader is
            // disposed.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied Stream instance using the supplied
        /// XML root attribute meta-data.
        /// </summary>
        /// <param name="stream">Stream to obtain serialized Exception XML data from.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(Stream stream, XmlRootAttribute rootAttribute)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(stream, rootAttribute);
            // The stream has been decoded as Encoding.Unicode unless it starts with a byte order
            // mark.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied Stream instance using the supplied
        /// encoding format and XML root attribute meta-data.
        /// </summary>
        /// <param name="stream">Stream to obtain serialized Exception XML data from.</param>
        /// <param name="encoding">Encoding format of data in Stream.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(Stream stream, Encoding encoding,
            XmlRootAttribute rootAttribute)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(stream, encoding, rootAttribute);
            // This check is kept for the same reason as in the other overloads: a null record
            // produces a null result, never an empty exception.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied XmlReader instance.
        /// </summary>
        /// <param name="reader">XmlReader to obtain serialized Exception XML data from.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(XmlReader reader)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(reader);
            // The reader is advanced past the deserialized element and is not closed here.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied XmlReader instance using the
        /// supplied XML root attribute meta-data.
        /// </summary>
        /// <param name="reader">XmlReader to obtain serialized Exception XML data from.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(XmlReader reader, XmlRootAttribute rootAttribute)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(reader, rootAttribute);
            // The root attribute must match the one used when serializing, or Deserialize throws.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied TextReader instance.
        /// </summary>
        /// <param name="reader">TextReader to obtain serialized Exception XML data from.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(TextReader reader)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(reader);
            // The reader is not disposed here. Its lifetime belongs to the caller.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from the supplied TextReader instance using the
        /// supplied XML root attribute meta-data.
        /// </summary>
        /// <param name="reader">TextReader to obtain serialized Exception XML data from.</param>
        /// <param name="rootAttribute">XML root element information to pass into serializer.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeException(TextReader reader, XmlRootAttribute rootAttribute)
        {
            //deserialize the exception data passed in
            ExceptionData ed = DeserializeObject<ExceptionData>(reader, rootAttribute);
            // The behavior matches the plain TextReader overload, apart from the root element
            // metadata.
            if (ed == null)
                return null;

            //create the exception we are going to return
            return CreateException(ed);
        }

        /// <summary>
        /// Deserializes a System.Exception from a file at the supplied file path.
        /// </summary>
        /// <param name="filePath">Full file path in File System to 
        /// deserialize Exception from.</param>
        /// <returns>
        /// Returns a System.Exception instance rebuilt from the serialized data, or null
        /// if no data could be read.
        /// </returns>
        public static Exception DeserializeExceptionFromFile(string filePath)
        {
            //open the file stream
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read,
                FileShare.Read))
            {
                //create an XmlReader with it
                using (XmlReader reader = XmlReader.Create(fs))
                {
                    //create a serializer to use
                    XmlSerializer serializer = new XmlSerializer(typeof (ExceptionData));

                    //deserialize the exception from the file stream
                    ExceptionData ed = (ExceptionData) serializer.Deserialize(reader);
                    // The cast throws rather than yielding null when the root element is not
                    // ExceptionData, so the null return below covers only a null result from
                    // Deserialize.
                    if (ed != null)
                    {
                        //create the exception we are going to return
                        return CreateException(ed);
                    }
                }
            }

            //return the exception
            return null;
        }

        #endregion

        #region SerializeObject() method overloads

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj)
        {
            // With a null root attribute and no known types, this resolves to the plain cached
            // serializer for the object's runtime type.
            return SerializeObject(obj, defaultEncoding, null, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string using the supplied
        /// array of known types to seriailze with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj, Type[] knownTypes)
        {
            // The encoding defaults to Encoding.Unicode, which must match the encoding used to
            // decode the resulting bytes.
            return SerializeObject(obj, defaultEncoding, null, knownTypes);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string
        /// using the supplied encoding format.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="encoding">Encoding format to use when serializing object instance.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj, Encoding encoding)
        {
            // Only the encoding changes here. The root and known types are left at their defaults.
            return SerializeObject(obj, encoding, null, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string
        /// using the supplied encoding format and array of known types to serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="encoding">Encoding format to use when serializing object instance.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj, Encoding encoding, Type[] knownTypes)
        {
            // A null root with known types selects the Create(type, knownTypes) cache entry.
            return SerializeObject(obj, encoding, null, knownTypes);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string
        /// using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj, XmlRootAttribute rootAttribute)
        {
            // A root attribute with no known types selects the Create(type, rootAttribute) cache
            // entry.
            return SerializeObject(obj, defaultEncoding, rootAttribute, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string
        /// using the supplied xml root meta-data and array of known types to serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj, XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            // The encoding defaults to Encoding.Unicode.
            return SerializeObject(obj, defaultEncoding, rootAttribute, knownTypes);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string
        /// using the supplied encoding format and xml root meta-data to serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="encoding">Encoding format to use when serializing object instance.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj, Encoding encoding, XmlRootAttribute rootAttribute)
        {
            // The explicit cast selects the Type[] overload rather than an ambiguous null.
            return SerializeObject(obj, encoding, rootAttribute, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and returns a serialized string
        /// using the supplied encoding format, xml root meta-data and array of known types to
        /// serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="encoding">Encoding format to use when serializing object instance.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        /// <returns>Xml string with serialized object instance.</returns>
        private static string SerializeObject(object obj, Encoding encoding, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            //allocate a new memory stream
            using (MemoryStream ms = new MemoryStream())
            {
                //serialize the object into the memory stream
                SerializeObject(obj, ms, encoding, rootAttribute, knownTypes);

                //reset the stream position to the beginning
                ms.Position = 0;

                //read the memory stream to string and return to the caller
                return ReadStreamToString(ms, encoding);
            }
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// stream instance.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized object into.</param>
        private static void SerializeObject(object obj, Stream stream)
        {
            // When the stream overloads are called without an encoding, the bytes are written as
            // Encoding.Unicode.
            SerializeObject(obj, stream, defaultEncoding, null, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// stream instance using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized object into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject(object obj, Stream stream, XmlRootAttribute rootAttribute)
        {
            // Stream output uses Encoding.Unicode unless an encoding is given.
            SerializeObject(obj, stream, defaultEncoding, rootAttribute, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// stream instance using the supplied xml root attribute meta-data and array of known
        /// types to serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized object into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject(object obj, Stream stream, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            // Stream output uses Encoding.Unicode unless an encoding is given.
            SerializeObject(obj, stream, defaultEncoding, rootAttribute, knownTypes);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// stream instance using the supplied encoding format.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized object into.</param>
        /// <param name="encoding">Encoding format to serialize with.</param>
        private static void SerializeObject(object obj, Stream stream, Encoding encoding)
        {
            // A null root and null known types select the plain cached serializer.
            SerializeObject(obj, stream, encoding, null, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// stream instance using the supplied encoding format.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized object into.</param>
        /// <param name="encoding">Encoding format to serialize with.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject(object obj, Stream stream, Encoding encoding,
            XmlRootAttribute rootAttribute)
        {
            // Known types are left null, so the serializer cache key depends only on the type and
            // the root.
            SerializeObject(obj, stream, encoding, rootAttribute, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// stream instance using the supplied encoding format and xml root attribute meta-data to
        /// serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized object into.</param>
        /// <param name="encoding">Encoding format to serialize with.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject(object obj, Stream stream, Encoding encoding,
            XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            //create the settings we need
            XmlWriterSettings settings = new XmlWriterSettings();
            // The same encoding is later handed to ReadStreamToString, so the bytes written here
            // and the decoding there must agree. With the default Encoding.Unicode, the output is
            // UTF-16 with a byte order mark, and the XML declaration names utf-16.
            settings.Encoding = encoding;
            // Indentation only adds whitespace between elements. It does not change the values
            // that are read back.
            settings.Indent = true;
            // Auto conformance lets the serializer decide whether a full document, with its XML
            // declaration, is written.
            settings.ConformanceLevel = ConformanceLevel.Auto;
            //create a text writer with the settings above
            XmlWriter writer = XmlWriter.Create(stream, settings);
            try
            {
                //serialize the object out to the stream
                SerializeObject(obj, writer, rootAttribute, knownTypes);
            }
            finally
            {
                // Close flushes any buffered output into the stream. The string overloads reset
                // the MemoryStream position and read it right after this call, so without the
                // flush they would read a truncated document. XmlWriterSettings.CloseOutput is
                // left at false, so the underlying stream itself stays open.
                writer.Close();
            }
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// XmlWriter instance.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="writer">XmlWriter instance to write serialized object into.</param>
        private static void SerializeObject(object obj, XmlWriter writer)
        {
            // The XmlWriter's own settings decide encoding and indentation. Nothing is configured
            // here.
            SerializeObject(obj, writer, null, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// XmlWriter instance using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="writer">XmlWriter instance to write serialized object into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject(object obj, XmlWriter writer, XmlRootAttribute rootAttribute)
        {
            // The caller's writer is neither flushed nor closed here.
            SerializeObject(obj, writer, rootAttribute, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// XmlWriter instance using the supplied xml root meta-data and array of known types to
        /// serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="writer">XmlWriter instance to write serialized object into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject(object obj, XmlWriter writer, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            //get the serializer we are going to use
            XmlSerializer serializer = GetSerializer(obj.GetType(), rootAttribute, knownTypes);
            //serialize the object on the writer
            serializer.Serialize(writer, obj);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// TextWriter instance.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="writer">TextWriter instance to write serialized object into.</param>
        private static void SerializeObject(object obj, TextWriter writer)
        {
            // The TextWriter's own encoding applies. The encoding parameters of the other
            // overloads play no part here.
            SerializeObject(obj, writer, null, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// TextWriter instance using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="writer">TextWriter instance to write serialized object into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject(object obj, TextWriter writer, XmlRootAttribute rootAttribute)
        {
            // The caller's writer is not flushed or closed.
            SerializeObject(obj, writer, rootAttribute, null);
        }

        /// <summary>
        /// Serializes the supplied object instance to xml and writes the serialized object to the supplied
        /// TextWriter instance using the supplied xml root meta-data and array of known types to
        /// serialize with.
        /// </summary>
        /// <param name="obj">Object instance to serialize.</param>
        /// <param name="writer">TextWriter instance to write serialized object into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject(object obj, TextWriter writer, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            //get the serializer we are going to use
            XmlSerializer serializer = GetSerializer(obj.GetType(), rootAttribute, knownTypes);
            //serialize the object on the writer
            serializer.Serialize(writer, obj);
        }

        #endregion

        #region SerializeObject<T>() method overloads

        /// <summary>
        /// Serializes the supplied typed instance to xml and returns a serialized string.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <returns>Xml string with serialized instance.</returns>
        private static string SerializeObject<T>(T obj)
        {
            // The explicit casts pick the full overload and avoid ambiguity with the non-generic
            // set.
            return SerializeObject<T>(obj, defaultEncoding, (XmlRootAttribute)null, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and returns a serialized string
        /// using the supplied encoding format.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="encoding">Encoding format to use when serializing.</param>
        /// <returns>Xml string with serialized instance.</returns>
        private static string SerializeObject<T>(T obj, Encoding encoding)
        {
            // The root and known types stay null.
            return SerializeObject<T>(obj, encoding, (XmlRootAttribute)null, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and returns a serialized string
        /// using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <returns>Xml string with serialized instance.</returns>
        private static string SerializeObject<T>(T obj, XmlRootAttribute rootAttribute)
        {
            // The encoding defaults to Encoding.Unicode.
            return SerializeObject<T>(obj, defaultEncoding, rootAttribute, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and returns a serialized string
        /// using the supplied xml root meta-data and array of known types to serialize with.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        /// <returns>Xml string with serialized instance.</returns>
        private static string SerializeObject<T>(T obj, XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            // The encoding defaults to Encoding.Unicode.
            return SerializeObject<T>(obj, defaultEncoding, rootAttribute, knownTypes);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and returns a serialized string
        /// using the supplied encoding format and xml root meta-data.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="encoding">Encoding format to use when serializing.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <returns>Xml string with serialized instance.</returns>
        private static string SerializeObject<T>(T obj, Encoding encoding, XmlRootAttribute rootAttribute)
        {
            // Known types stay null unless the runtime type differs from T, in which case it is
            // added further down.
            return SerializeObject<T>(obj, encoding, rootAttribute, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and returns a serialized string
        /// using the supplied encoding format, xml root meta-data and array of known types.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="encoding">Encoding format to use when serializing.</param>
        /// <param name="rootAttribute">Xml root attribute meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        /// <returns>Xml string with serialized instance.</returns>
        private static string SerializeObject<T>(T obj, Encoding encoding, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            //allocate a new memory stream
            using (MemoryStream ms = new MemoryStream())
            {
                //serialize the instance into the memory stream
                SerializeObject<T>(obj, ms, encoding, rootAttribute, knownTypes);

                //reset the stream position to the beginning
                ms.Position = 0;

                //read the memory stream to string and return to the caller
                return ReadStreamToString(ms, encoding);
            }
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied stream instance.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized instance into.</param>
        private static void SerializeObject<T>(T obj, Stream stream)
        {
            // The defaults are Encoding.Unicode, no root override and no known types.
            SerializeObject<T>(obj, stream, defaultEncoding, (XmlRootAttribute)null, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied stream instance
        /// using the supplied encoding format.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized instance into.</param>
        /// <param name="encoding">Encoding format to serialize with.</param>
        private static void SerializeObject<T>(T obj, Stream stream, Encoding encoding)
        {
            // The root and known types stay null.
            SerializeObject<T>(obj, stream, encoding, (XmlRootAttribute)null, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied stream instance
        /// using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized instance into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject<T>(T obj, Stream stream, XmlRootAttribute rootAttribute)
        {
            // The encoding defaults to Encoding.Unicode.
            SerializeObject<T>(obj, stream, defaultEncoding, rootAttribute, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied stream instance
        /// using the supplied xml root meta-data and array of known types.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized instance into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject<T>(T obj, Stream stream, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            // The encoding defaults to Encoding.Unicode.
            SerializeObject<T>(obj, stream, defaultEncoding, rootAttribute, knownTypes);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied stream instance
        /// using the supplied encoding format and xml root meta-data.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized instance into.</param>
        /// <param name="encoding">Encoding format to serialize with.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject<T>(T obj, Stream stream, Encoding encoding,
            XmlRootAttribute rootAttribute)
        {
            // Known types stay null.
            SerializeObject<T>(obj, stream, encoding, rootAttribute, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied stream instance
        /// using the supplied encoding format, xml root meta-data and array of known types.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="stream">Stream instance to write serialized instance into.</param>
        /// <param name="encoding">Encoding format to serialize with.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject<T>(T obj, Stream stream, Encoding encoding,
            XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            //create the settings we need
            XmlWriterSettings settings = new XmlWriterSettings();
            // The same encoding must be used to decode the bytes afterwards, as the string
            // overload does through ReadStreamToString.
            settings.Encoding = encoding;
            settings.Indent = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            //create a writer with the settings above
            XmlWriter writer = XmlWriter.Create(stream, settings);
            try
            {
                //serialize the instance out to the stream
                SerializeObject<T>(obj, writer, rootAttribute, knownTypes);
            }
            finally
            {
                // This flushes the writer before the caller reads or rewinds the stream. The
                // stream stays open because CloseOutput is false.
                writer.Close();
            }
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied XmlWriter instance.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="writer">XmlWriter instance to write serialized instance into.</param>
        private static void SerializeObject<T>(T obj, XmlWriter writer)
        {
            // The casts select the four-argument generic overload.
            SerializeObject<T>(obj, writer, (XmlRootAttribute)null, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied XmlWriter instance
        /// using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="writer">XmlWriter instance to write serialized instance into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject<T>(T obj, XmlWriter writer, XmlRootAttribute rootAttribute)
        {
            // Known types stay null.
            SerializeObject<T>(obj, writer, rootAttribute, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied XmlWriter instance
        /// using the supplied xml root meta-data and array of known types. If the runtime type of the
        /// instance differs from T, it is added to the known types.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="writer">XmlWriter instance to write serialized instance into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject<T>(T obj, XmlWriter writer, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            //if the instance is of a derived type, add it to the known types
            if (!ReferenceEquals(obj, null))
            {
                // The runtime type is used here only for comparison; the serializer below is still
                // built for T.
                Type objType = obj.GetType();
                // An XmlSerializer built for T rejects an instance of a derived type unless that
                // type is listed as known. Adding it lets the object be written with an xsi:type
                // marker. For example, with T = object and obj an ExceptionData, knownTypes
                // becomes { ExceptionData }.
                if (objType != typeof(T))
                {
                    List<Type> types = new List<Type>();
                    // A null or empty knownTypes array contributes nothing, so the list ends up
                    // holding only objType.
                    if (knownTypes != null && knownTypes.Length > 0)
                        types.AddRange(knownTypes);
                    // This check keeps a type the caller already listed from being added a second
                    // time.
                    if (!types.Contains(objType))
                        types.Add(objType);
                    // The widened array replaces the parameter only for this call. The caller's
                    // array is never modified.
                    knownTypes = types.ToArray();
                }
            }

            //get the serializer we are going to use
            XmlSerializer serializer = GetSerializer(typeof(T), rootAttribute, knownTypes);
            //serialize the instance on the writer
            serializer.Serialize(writer, obj);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied TextWriter instance.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="writer">TextWriter instance to write serialized instance into.</param>
        private static void SerializeObject<T>(T obj, TextWriter writer)
        {
            // This goes through the TextWriter overload, which serializes by runtime type.
            SerializeObject<T>(obj, writer, (XmlRootAttribute)null, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied TextWriter instance
        /// using the supplied xml root meta-data.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="writer">TextWriter instance to write serialized instance into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        private static void SerializeObject<T>(T obj, TextWriter writer, XmlRootAttribute rootAttribute)
        {
            // Known types stay null.
            SerializeObject<T>(obj, writer, rootAttribute, (Type[])null);
        }

        /// <summary>
        /// Serializes the supplied typed instance to xml and writes it to the supplied TextWriter instance
        /// using the supplied xml root meta-data and array of known types.
        /// </summary>
        /// <param name="obj">Typed instance to serialize.</param>
        /// <param name="writer">TextWriter instance to write serialized instance into.</param>
        /// <param name="rootAttribute">Xml root meta-data to serialize with.</param>
        /// <param name="knownTypes">Object type array of types to serialize.</param>
        private static void SerializeObject<T>(T obj, TextWriter writer, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            // Casting to object routes the call to the non-generic overload, which builds the
            // serializer from obj.GetType() rather than typeof(T). The derived-type widening done
            // in the XmlWriter overload therefore does not happen on this path. A null obj throws
            // there when GetType is called on it.
            SerializeObject((object)obj, writer, rootAttribute, knownTypes);
        }

        #endregion

        #region DeserializeObject() method overloads

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml)
        {
            // The flag and handler passed along are not used by the reader path.
            return DeserializeObject<T>(xml, null, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied allow null instance resaolution flag.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, bool allowNullInstanceResolution)
        {
            // The flag is passed along but has no effect further down.
            return DeserializeObject<T>(xml, null, null, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied allow null instance resaolution flag and validation event handler.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, bool allowNullInstanceResolution,
            ValidationEventHandler eventHandler)
        {
            // The handler is passed along but is never attached to a reader.
            return DeserializeObject<T>(xml, null, null, allowNullInstanceResolution, eventHandler);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied xml root meta-data.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-ata to use when deserializing.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, XmlRootAttribute rootAttribute)
        {
            // The root must match the one used when writing.
            return DeserializeObject<T>(xml, rootAttribute, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied xml root meta-data and array of known types to deserialize with.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-ata to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            // The same known types that were used when writing must be given.
            return DeserializeObject<T>(xml, rootAttribute, knownTypes, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied xml root meta-data and allow null instance resolution flag.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-ata to use when deserializing.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, XmlRootAttribute rootAttribute,
            bool allowNullInstanceResolution)
        {
            // The flag has no effect further down.
            return DeserializeObject<T>(xml, rootAttribute, null, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied xml root meta-data and array of known types to deserialize with and allow null
        /// instance resolution flag.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-ata to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, XmlRootAttribute rootAttribute, Type[] knownTypes,
            bool allowNullInstanceResolution)
        {
            // The flag has no effect further down.
            return DeserializeObject<T>(xml, rootAttribute, knownTypes, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied xml root meta-data, allow null instance resolution flag and validation event handler.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-ata to use when deserializing.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, XmlRootAttribute rootAttribute,
            bool allowNullInstanceResolution, ValidationEventHandler eventHandler)
        {
            // The handler and flag have no effect further down.
            return DeserializeObject<T>(xml, rootAttribute, null, allowNullInstanceResolution, eventHandler);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied serialized xml string using
        /// the supplied xml root meta-data, array of known types to deserialize with, allow null
        /// instance resolution flag and validation event handler.
        /// </summary>
        /// <param name="xml">Serialized xml string to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-ata to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(string xml, XmlRootAttribute rootAttribute, Type[] knownTypes,
            bool allowNullInstanceResolution, ValidationEventHandler eventHandler)
        {
            // A null or empty string gives default(T), which is null for the reference type
            // ExceptionData. The public DeserializeException(string) overloads turn that into a
            // null result rather than an exception.
            if (string.IsNullOrEmpty(xml))
                return default(T);

            // The StringReader is disposed once deserialization returns, so the whole document
            // must be read inside this call.
            using (StringReader sr = new StringReader(xml))
                return DeserializeObject<T>((TextReader)sr, rootAttribute, knownTypes, allowNullInstanceResolution, 
                    eventHandler);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream)
        {
            // The stream is decoded as Encoding.Unicode unless it starts with a byte order mark.
            return DeserializeObject<T>(stream, defaultEncoding, null, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied allow null instance resolution flag.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, bool allowNullInstanceResolution)
        {
            // The stream is decoded as Encoding.Unicode unless it starts with a byte order mark.
            return DeserializeObject<T>(stream, defaultEncoding, null, null, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied encoding format.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="encoding">Encoding format to use when deserializing.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, Encoding encoding)
        {
            // A byte order mark in the stream overrides this encoding.
            return DeserializeObject<T>(stream, encoding, null, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied xml root meta-data.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, XmlRootAttribute rootAttribute)
        {
            // The stream is decoded as Encoding.Unicode unless it starts with a byte order mark.
            return DeserializeObject<T>(stream, defaultEncoding, rootAttribute, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied xml root meta-data and array of known types to deserialize with.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            // The stream is decoded as Encoding.Unicode unless it starts with a byte order mark.
            return DeserializeObject<T>(stream, defaultEncoding, rootAttribute, knownTypes, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied encoding format and xml root meta-data.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="encoding">Encoding format to use when deserializing.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute)
        {
            // Known types stay null.
            return DeserializeObject<T>(stream, encoding, rootAttribute, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied encoding format, xml root meta-data and array of known types to deserialize with.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="encoding">Encoding format to use when deserializing.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute,
            Type[] knownTypes)
        {
            // The flag defaults to false and the handler to null.
            return DeserializeObject<T>(stream, encoding, rootAttribute, knownTypes, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied encoding format, xml root meta-data and allow null instance resolution flag.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="encoding">Encoding format to use when deserializing.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute,
            bool allowNullInstanceResolution)
        {
            // Known types stay null.
            return DeserializeObject<T>(stream, encoding, rootAttribute, null, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied encoding format, xml root meta-data, array of known types to deserialize with
        /// and allow null instance resolution flag.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="encoding">Encoding format to use when deserializing.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute,
            Type[] knownTypes, bool allowNullInstanceResolution)
        {
            // The handler stays null.
            return DeserializeObject<T>(stream, encoding, rootAttribute, knownTypes, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied encoding format, xml root meta-data, allow null instance resolution flag and
        /// validation event handler.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="encoding">Encoding format to use when deserializing.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute,
            bool allowNullInstanceResolution, ValidationEventHandler eventHandler)
        {
            // Known types stay null.
            return DeserializeObject<T>(stream, encoding, rootAttribute, null, allowNullInstanceResolution, eventHandler);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied Stream instance using
        /// the supplied encoding format, xml root meta-data, array of known types to deserialize with,
        /// allow null instance resolution flag and validation event handler.
        /// </summary>
        /// <param name="stream">Stream instance to deserialize an instance of type T from.</param>
        /// <param name="encoding">Encoding format to use when deserializing.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(Stream stream, Encoding encoding, XmlRootAttribute rootAttribute,
            Type[] knownTypes, bool allowNullInstanceResolution, ValidationEventHandler eventHandler)
        {
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // read again after this returns. The encoding is applied only when the stream has no
            // byte order mark, because StreamReader detects a BOM by default.
            using (TextReader reader = new StreamReader(stream, encoding))
                return DeserializeObject<T>(reader, rootAttribute, knownTypes, allowNullInstanceResolution, 
                    eventHandler);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader)
        {
            // The root and known types stay null.
            return DeserializeObject<T>(reader, null, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance using
        /// the supplied allow null instance resolution flag.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, bool allowNullInstanceResolution)
        {
            // The flag has no effect further down.
            return DeserializeObject<T>(reader, null, null, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader using
        /// the supplied allow null instance resolution flag and validation event handler.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, bool allowNullInstanceResolution,
            ValidationEventHandler eventHandler)
        {
            // The flag and handler have no effect further down.
            return DeserializeObject<T>(reader, null, null, allowNullInstanceResolution, eventHandler);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance using
        /// the supplied xml root meta-data.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, XmlRootAttribute rootAttribute)
        {
            // The root must match the one used when writing.
            return DeserializeObject<T>(reader, rootAttribute, null, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance using
        /// the supplied xml root meta-data and array of known types to deserialize with.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            // The known types must match those used when writing.
            return DeserializeObject<T>(reader, rootAttribute, knownTypes, false, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance using
        /// the supplied xml root meta-data and allow null instance resolution flag.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, XmlRootAttribute rootAttribute,
            bool allowNullInstanceResolution)
        {
            // The flag has no effect further down.
            return DeserializeObject<T>(reader, rootAttribute, null, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance using
        /// the supplied xml root meta-data, array of known types to deserialize with and allow null
        /// instance resolution flag.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, XmlRootAttribute rootAttribute,
            Type[] knownTypes, bool allowNullInstanceResolution)
        {
            // The handler stays null.
            return DeserializeObject<T>(reader, rootAttribute, knownTypes, allowNullInstanceResolution, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance using
        /// the supplied xml root meta-data, allow null instance resolution flag and validation event handler.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, XmlRootAttribute rootAttribute,
            bool allowNullInstanceResolution, ValidationEventHandler eventHandler)
        {
            // Known types stay null.
            return DeserializeObject<T>(reader, rootAttribute, null, allowNullInstanceResolution, eventHandler);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied TextReader instance using
        /// the supplied xml root meta-data and array of known types to deserialize with.
        /// </summary>
        /// <param name="reader">TextReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <param name="allowNullInstanceResolution">Flag determining whether null typed instances should be resolved upon
        /// detection during deserialization.</param>
        /// <param name="eventHandler">Validation event handler to bubble validation errors up through.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(TextReader reader, XmlRootAttribute rootAttribute,
            Type[] knownTypes, bool allowNullInstanceResolution, ValidationEventHandler eventHandler)
        {
            //return our deserialized data
            XmlReader xreader = null;
            // This path passes on only the root attribute and the known types. The
            // allowNullInstanceResolution flag and the eventHandler have no effect on the result.
            xreader = XmlReader.Create(reader);
            return DeserializeObject<T>(xreader, rootAttribute, knownTypes);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied XmlReader instance.
        /// </summary>
        /// <param name="reader">XmlReader instance to deserialize an instance of type T from.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(XmlReader reader)
        {
            // The plain cached serializer for T is used.
            return DeserializeObject<T>(reader, null, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied XmlReader instance using
        /// the supplied xml root meta-data.
        /// </summary>
        /// <param name="reader">XmlReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(XmlReader reader, XmlRootAttribute rootAttribute)
        {
            // Known types stay null.
            return DeserializeObject<T>(reader, rootAttribute, null);
        }

        /// <summary>
        /// Deserializes and returns a typed instance of type T from the supplied XmlReader instance using
        /// the supplied xml root meta-data and array of known types to deserialize with.
        /// </summary>
        /// <param name="reader">XmlReader instance to deserialize an instance of type T from.</param>
        /// <param name="rootAttribute">Xml root meta-data to use when deserializing.</param>
        /// <param name="knownTypes">Object type array of types to deserialize.</param>
        /// <returns>Typed object instance of type T.</returns>
        private static T DeserializeObject<T>(XmlReader reader, XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            //get the xml serializer
            XmlSerializer serializer = GetSerializer(typeof(T), rootAttribute, knownTypes);
            // XmlSerializer.Deserialize throws InvalidOperationException when the XML is malformed
            // or its root element does not match the type or root attribute. That exception
            // reaches the public DeserializeException callers unhandled.
            return (T)serializer.Deserialize(reader);
        }

        #endregion

        #region GetSerializer() method overloads

        /// <summary>
        /// Returns an Xml Serializer instance for the supplied type using the supplied
        /// xml root attribute meta-data.
        /// </summary>
        /// <param name="type">Type instance to get serializer for.</param>
        /// <param name="rootAttribute">Xml root meta-data for writing type values to.</param>
        /// <returns>An Xml Serializer instance for the supplied type.</returns>
        private static XmlSerializer GetSerializer(Type type, XmlRootAttribute rootAttribute)
        {
            // Known types stay null, so one of the two cache entries without known types is used.
            return GetSerializer(type, rootAttribute, null);
        }

        /// <summary>
        /// Returns an Xml Serializer instance for the supplied type using the supplied
        /// xml root attribute meta-data and array of known types.
        /// </summary>
        /// <param name="type">Type instance to get serializer for.</param>
        /// <param name="rootAttribute">Xml root meta-data for writing type values to.</param>
        /// <param name="knownTypes">Type array of known types to serialize.</param>
        /// <returns>An Xml Serializer instance for the supplied type.</returns>
        private static XmlSerializer GetSerializer(Type type, XmlRootAttribute rootAttribute, Type[] knownTypes)
        {
            //so we can see what kind of serializer we are going to supply
            XmlSerializer serializer;

            //which serializer should we provide
            if (rootAttribute == null)
            {
                // An empty known-types array is treated the same as null, so both map to the same
                // cache entry.
                if (knownTypes == null || knownTypes.Length == 0)
                {
                    //create a cached serializer
                    serializer = XmlSerializerCache.Create(type);
                }
                else
                {
                    //create a cached serializer
                    serializer = XmlSerializerCache.Create(type, knownTypes);
                }
            }
            else
            {
                // As above, an empty array is treated as no known types.
                if (knownTypes == null || knownTypes.Length == 0)
                {
                    //create a cached serializer
                    serializer = XmlSerializerCache.Create(type, rootAttribute);
                }
                else
                {
                    //create a cached serializer
                    serializer = XmlSerializerCache.Create(type, rootAttribute, knownTypes);
                }
            }

            //return the serializer we looked up from cache or created new
            return serializer;
        }

        #endregion

        #region ReadStreamToString() method overloads

        /// <summary>
        /// Reads a stream instance into a string and returns the string out to the caller.
        /// </summary>
        /// <param name="stream">Stream instance to read into string data.</param>
        /// <returns>String equal to the contents of the supplied Stream instance.</returns>
        private static string ReadStreamToString(Stream stream)
        {
            // The default is Encoding.Unicode, the same default the writers use.
            return ReadStreamToString(stream, defaultEncoding);
        }

        /// <summary>
        /// Reads a stream instance into a string and returns the string out to the caller using the
        /// supplied encoding format to read the stream as.
        /// </summary>
        /// <param name="stream">Stream instance to read into string data.</param>
        /// <param name="encoding">Encoding format to read Stream data as.</param>
        /// <returns>String equal to the contents of the supplied Stream instance.</returns>
        private static string ReadStreamToString(Stream stream, Encoding encoding)
        {
            //create a new reader to read the memory stream
            using (StreamReader sr = new StreamReader(stream, encoding))
                //read the contents of the stream to a string and return it to the caller
                return sr.ReadToEnd();
        }

        #endregion

        #region IsNullValueOrDbNull() methods

        /// <summary>
        /// Static helper method for determining if a given value matches
        /// System.DBNull.Value OR if the objValue reference is null.
        /// </summary>
        /// <param name="objValue">Reference value to check for [objValue = System.DBNull.Value]
        /// or [objValue = null].</param>
        /// <returns>
        /// TRUE if value is equal to [objValue = System.DBNull.Value] or 
        /// [objValue = null], otherwise if not, this method returns FALSE.
        /// </returns>
        private static Boolean IsNullValueOrDbNull(Object objValue)
        {
            //check to see if the var is null
            if (Equals(objValue, null))
                return true;

            //if not, check to see if it is db null
            if (Equals(objValue, System.DBNull.Value))
                return true;

            //if we get here, neither is true, so return false
            return false;
        }

        #endregion

        #region Equals() method overloads

        /// <summary>
        /// Static helper method for determining if a given object reference is the same
        /// as another given object reference.
        /// </summary>
        /// <param name="objValue1">First object instance to compare.</param>
        /// <param name="objValue2">Second object instance to compare.</param>
        /// <returns>
        /// TRUE if both references point to the same object instance, otherwise
        /// this method returns FALSE.
        /// </returns>
        private static bool Equals(object objValue1, object objValue2)
        {
            // This hides object.Equals(object, object) inside this class and compares references
            // only. Two equal strings that are separate instances, or two boxed equal values,
            // compare as different. Comparing against DBNull.Value works because it is a single
            // shared instance.
            return object.ReferenceEquals(objValue1, objValue2);
        }

        #endregion

        #region DefaultAssemblyName() overloads

        /// <summary>
        /// Static helper method for determining what the default assembly name should be
        /// if the name is not supplied directly.
        /// </summary>
        /// <param name="objValue">AssemblyName, Assembly or string instance that we should
        /// return a default assembly name for if it is not supplied.</param>
        /// <returns>
        /// Default AssemblyName instance to obtain Property Accessors from, when
        /// an assembly name is not specified by the caller.
        /// </returns>
        private static AssemblyName DefaultAssemblyName(object objValue)
        {
            //return a default assembly name if one was not supplied
            return DefaultAssemblyName(objValue, defaultAssemblyName);
        }

        /// <summary>
        /// Static helper method for determining what the default assembly name should be
        /// if the name is not supplied directly.
        /// </summary>
        /// <param name="objValue">AssemblyName, Assembly or string instance that we should
        /// return a default assembly name for if it is not supplied.</param>
        /// <param name="defaultValue">Default AssemblyName instance to return if supplied
        /// objValue was null.</param>
        /// <returns>
        /// Default AssemblyName instance to obtain Property Accessors from, when
        /// an assembly name is not specified by the caller.
        /// </returns>
        private static AssemblyName DefaultAssemblyName(object objValue, AssemblyName defaultValue)
        {
            //attempt to get an assembly name from the object
            AssemblyName name = GetAssemblyName(objValue);
            //if there was one, return it, otherwise return the supplied default value
            return name ?? defaultValue;
        }

        #endregion

        #region GetAssemblyName() methods

        /// <summary>
        /// Static helper method that attempts to return an AssemblyName instance of the supplied
        /// objValue.
        /// </summary>
        /// <param name="objValue">Object instance we should try to convert into an 
        /// AssemblyName instance.</param>
        /// <returns>
        /// AssemblyName instance created from the supplied objValue instance or NULL if one
        /// could not be found.
        /// </returns>
        private static AssemblyName GetAssemblyName(object objValue)
        {
            //return the value of the main overload with the null default value
            return GetAssemblyName(objValue, null);
        }

        /// <summary>
        /// Static helper method that attempts to return an AssemblyName instance of the supplied
        /// objValue.
        /// </summary>
        /// <param name="objValue">Object instance we should try to convert into an 
        /// AssemblyName instance.</param>
        /// <param name="defaultValue">AssemblyName instance to return when objValue
        /// parameter cannot produce an assembly name instance.</param>
        /// <returns>
        /// AssemblyName instance created from the supplied objValue instance or the supplied
        /// default value if one could not be found.
        /// </returns>
        private static AssemblyName GetAssemblyName(object objValue, AssemblyName defaultValue)
        {
            //create an empty assembly name
            AssemblyName name;

            //determine what the incoming value is
            switch (objValue)
            {
                // This case must stay first. The var pattern also matches null, which the type
                // cases below would not, and it routes DBNull.Value to the default value.
                case var _ when IsNullValueOrDbNull(objValue):
                    //return the default value for the method
                    return defaultValue;

                // An AssemblyName is returned as is, without any attempt to load it.
                case AssemblyName _:
                    //return the value passed in
                    return (AssemblyName)objValue;

                // The full name string is parsed by the string case below.
                case Assembly _:
                    //return the value passed in
                    return GetAssemblyName(((Assembly)objValue).FullName, defaultValue);

                // First the whole string is tried as an assembly display name. If that throws,
                // everything from the last dot onward is dropped and the rest is tried. For
                // example, "System.Xml.XmlDocument" falls back to "System.Xml".
                case string _:
                    //probably has "<Assembly.Value>.<Type.Value>" format, so cut off the last value
                    try
                    {
                        //parse the assembly name into the object
                        name = new AssemblyName((string)objValue);
                        //return the assembly name
                        return name;
                    }
                    catch
                    {
                        // A string without a dot makes LastIndexOf return -1, and Substring(0, -1)
                        // throws. That exception is caught here and mapped to the default.
                        try
                        {
                            //parse the assembly name into the object
                            string value = ((string)objValue).Substring(0, ((string)objValue).LastIndexOf('.'));
                            //parse the assembly name into the object
                            name = new AssemblyName(value);
                            //return the assembly name
                            return name;
                        }
                        catch
                        {
                            // Both parse attempts failed, so the caller's default is returned.
                            return defaultValue;
                        }
                    }

                // Any other type of input gives the default rather than an exception.
                default:
                    return defaultValue;
            }
        }

        #endregion

        #region DefaultAssembly() overloads

        /// <summary>
        /// Static helper method for determining what the default Assembly should be
        /// if the value is not supplied directly.
        /// </summary>
        /// <param name="objValue">AssemblyName, Assembly or string instance that we should
        /// return a default Assembly for if it is not supplied.</param>
        /// <returns>
        /// Default Assembly instance to obtain Property Accessors from, when
        /// an Assembly is not specified by the caller.
        /// </returns>
        private static Assembly DefaultAssembly(object objValue)
        {
            //return a default assembly if one was not supplied
            return DefaultAssembly(objValue, defaultAssembly);
        }

        /// <summary>
        /// Static helper method for determining what the default Assembly should be
        /// if the value is not supplied directly.
        /// </summary>
        /// <param name="objValue">AssemblyName, Assembly or string instance that we should
        /// return a default Assembly for if it is not supplied.</param>
        /// <param name="defaultValue">Default Assembly instance to return if supplied
        /// objValue was null.</param>
        /// <returns>
        /// Default Assembly instance to obtain Property Accessors from, when
        /// an Assembly is not specified by the caller.
        /// </returns>
        private static Assembly DefaultAssembly(object objValue, Assembly defaultValue)
        {
            //attempt to get an assembly from the object
            Assembly a = GetAssembly(objValue);
            //if there was one, return it, otherwise return the supplied default value
            return a ?? defaultValue;
        }

        #endregion

        #region GetAssembly() methods

        /// <summary>
        /// Static helper method that attempts to return an Assembly instance of the supplied
        /// objValue.
        /// </summary>
        /// <param name="objValue">Object instance we should try to convert into an 
        ///  Assembly instance.</param>
        /// <returns>
        /// Assembly instance created from the supplied objValue instance or NULL if one
        /// could not be found.
        /// </returns>
        private static Assembly GetAssembly(object objValue)
        {
            // Null is the default, so callers can test the result against null or defaultAssembly.
            return GetAssembly(objValue, null);
        }

        /// <summary>
        /// Static helper method that attempts to return an Assembly instance of the supplied
        /// objValue.
        /// </summary>
        /// <param name="objValue">Object instance we should try to convert into an 
        /// Assembly instance.</param>
        /// <param name="defaultValue">Assembly instance to return when objValue
        /// parameter cannot produce an assembly instance.</param>
        /// <returns>
        /// Assembly instance created from the supplied objValue instance or the supplied
        /// default value if one could not be found.
        /// </returns>
        private static Assembly GetAssembly(object objValue, Assembly defaultValue)
        {
            //determine what the incoming value is
            switch (objValue)
            {
                // This case must stay first so that null and DBNull.Value never reach the type
                // cases.
                case var _ when IsNullValueOrDbNull(objValue):
                    //return the default value for the method
                    return defaultValue;

                // An Assembly is returned unchanged.
                case Assembly _:
                    //return the value passed in
                    return (Assembly)objValue;

                // A string goes through name parsing first and then loading through the
                // AssemblyName case below.
                case string _:
                    // Failures while parsing or loading are mapped to the default rather than
                    // thrown.
                    try
                    {
                        //determine what the default assembly name is if one was not supplied
                        AssemblyName a = DefaultAssemblyName(objValue);
                        //we have to have a name
                        if (Equals(a, defaultAssemblyName))
                            return defaultValue;
                        //return the method value
                        return GetAssembly(a, defaultValue);
                    }
                    catch
                    {
                        return defaultValue;
                    }

                // Assembly.Load throws when the assembly cannot be found or loaded, and the catch
                // turns that into the default.
                case AssemblyName _:
                    // This loads into the current application domain. A loaded assembly cannot be
                    // unloaded afterwards.
                    try
                    {
                        //load the assembly from the name
                        return Assembly.Load((AssemblyName)objValue);
                    }
                    catch
                    {
                        // A load failure returns the caller's default.
                        return defaultValue;
                    }

                // Any other type of input gives the default.
                default:
                    return defaultValue;
            }
        }

        #endregion

        #region DefaultType() overloads

        /// <summary>
        /// Static helper method for determining what the default Type should be
        /// if the value is not supplied directly.
        /// </summary>
        /// <param name="objValue">Type or string instance that we should return a default
        /// Type for if it is not supplied.</param>
        /// <returns>Default Type instance to obtain Property Accessors from, when
        /// an Type is not specified by the caller.</returns>
        private static Type DefaultType(object objValue)
        {
            //return a default type if one was not supplied
            return DefaultType(objValue, defaultType);
        }

        /// <summary>
        /// Static helper method for determining what the default Type should be
        /// if the value is not supplied directly.
        /// </summary>
        /// <param name="objValue">Type or string instance that we should return a default
        /// Type for if it is not supplied.</param>
        /// <param name="defaultValue">Default Type instance to return if supplied
        /// objValue was null.</param>
        /// <returns>Default Type instance to obtain Property Accessors from, when
        /// an Type is not specified by the caller.</returns>
        private static Type DefaultType(object objValue, Type defaultValue)
        {
            //attempt to get a type from the object
            Type t = GetType(objValue);
            //if there was one, return it, otherwise return the supplied default value
            return t ?? defaultValue;
        }

        #endregion

        #region GetType() methods

        /// <summary>
        /// Static helper method that attempts to return an Type instance of the supplied
        /// objValue.
        /// </summary>
        /// <param name="objValue">Object instance we should try to convert into an 
        /// Type instance.</param>
        /// <returns>
        /// Type instance created from the supplied objValue instance or NULL if one
        /// could not be found.
        /// </returns>
        private static Type GetType(object objValue)
        {
            //return the value of the main overload with the null default value
            return GetType(objValue, null);
        }

        /// <summary>
        /// Static helper method that attempts to return an Type instance of the supplied
        /// objValue.
        /// </summary>
        /// <param name="objValue">Object instance we should try to convert into an 
        /// Type instance.</param>
        /// <param name="defaultValue">Type instance to return when objValue
        /// parameter cannot produce a type instance.</param>
        /// <returns>
        /// Type instance created from the supplied objValue instance or the supplied
        /// default value if one could not be found.
        /// </returns>
        private static Type GetType(object objValue, Type defaultValue)
        {
            //return the type
            Type t;

            //switch on the incoming value
            switch (objValue)
            {
                // This case must stay first so that null and DBNull.Value return the default.
                case var _ when IsNullValueOrDbNull(objValue):
                    //return the default value for the method
                    return defaultValue;
                // A Type is returned unchanged.
                case Type _:
                    //return the value passed in
                    return (Type)objValue;
                // The name is resolved in three stages: Type.GetType, then the assembly derived
                // from the name, then the entry assembly. Each stage returns as soon as it
                // succeeds.
                case string _:
                    // With throwOnError true, a name that cannot be resolved throws instead of
                    // returning null, and the catch moves on to the next stage. Matching ignores
                    // case.
                    try
                    {
                        //resolve the type by its name
                        t = Type.GetType((string)objValue, true, true);
                        // Without an assembly qualifier, Type.GetType searches only the calling
                        // assembly and mscorlib.
                        return t;
                    }
                    catch
                    {
                    }

                    //get the default assembly to load this type from
                    Assembly da = DefaultAssembly(objValue);
                    //if there is a default assembly, try to get the type from it
                    if (!Equals(da, defaultAssembly))
                    {
                        // This stage applies only when a name that is not fully qualified parses
                        // to an assembly that can be loaded, such as "System.Xml.XmlDocument"
                        // loading "System.Xml".
                        try
                        {
                            // The lookup in that assembly also ignores case and throws on failure.
                            t = da.GetType((string)objValue, true, true);
                            // The first successful stage wins, so a match here keeps the entry
                            // assembly from being searched.
                            return t;
                        }
                        catch
                        {
                        }
                    }

                    // Assembly.GetEntryAssembly returns null when there is no managed entry point.
                    // The resulting NullReferenceException is caught and mapped to the default.
                    try
                    {
                        //get the type from the entry assembly
                        t = Assembly.GetEntryAssembly().GetType((string)objValue, true, true);
                        //return the type
                        return t;
                    }
                    catch
                    {
                        // All three stages failed, so the default is returned.
                        return defaultValue;
                    }

                // Any other type of input gives the default.
                default:
                    return defaultValue;
            }
        }

        #endregion

        #region CreateException() method overloads

        /// <summary>
        /// Creates a valid Exception based on the supplied Exception datatype instance.
        /// </summary>
        /// <param name="ed">Exception datatype instance to create exception from.</param>
        /// <returns>
        /// If the supplied datatype names an exception type that can be created, an instance
        /// of that type is returned, otherwise a generic Exception is returned; the original
        /// values are stored in its Data collection.
        /// </returns>
        private static Exception CreateException(ExceptionData ed)
        {
            //set the default message value in the exception
            string exMessage = "An exception has been deserialized from ExceptionData.  Please see exception data for details.";
            //create a holder for the exception
            Exception exException = null;

            //do we have a valid Type info for our exception?  If so, try to create
            //the exception with that type info
            if (!String.IsNullOrEmpty(ed.ExceptionType))
            {
                //try to create the exception
                try
                {
                    //get the type we will create from
                    Type eType = DefaultType(ed.ExceptionType);
                    //only exception types are created
                    if (eType != null && typeof(Exception).IsAssignableFrom(eType))
                    {
                        //create the exception instance
                        exException = (Exception)Activator.CreateInstance(eType, new object[] { exMessage });
                    }
                }
                catch
                {
                }
            }

            //if there was not a valid ExType or it could not be created, then we
            //just have to create a "generic" exception...
            if (exException == null)
            {
                //create the instance
                exException = new Exception(exMessage);
            }

            //set the source in the generic exception
            exException.Source = ed.Source;
            //save off the original exception information
            exException.Data.Add("OriginalExceptionMessage", ed.Message);
            // Data.Add throws ArgumentException when a key is already present, so these six keys
            // must stay distinct from one another. The rebuilt exception is created just above,
            // either through Activator.CreateInstance with the single string message argument or
            // as a plain Exception. A type that has no public (string) constructor, cannot be
            // resolved, or does not derive from Exception falls back to a plain Exception without
            // any error being raised, because the catch above swallows everything. Null field
            // values are stored as null entries.
            exException.Data.Add("OriginalExceptionName", ed.ExceptionName);
            exException.Data.Add("OriginalExceptionType", ed.ExceptionType);
            exException.Data.Add("OriginalExceptionSource", ed.Source);
            exException.Data.Add("OriginalExceptionTargetSite", ed.TargetSite);
            exException.Data.Add("OriginalExceptionStackTrace", ed.StackTrace);
            //return the exception
            return exException;
        }

        #endregion

        #endregion

        #endregion
    }
}
