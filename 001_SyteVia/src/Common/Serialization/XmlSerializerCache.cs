using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// This class is a factory utility that allows you to create, initialize and cache a XmlSerializer object.
    /// </summary>
    public static class XmlSerializerCache
    {

        /// <summary>
        /// Contains the cached serializers by key.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> _SerializerCache = new Dictionary<string, XmlSerializer>();

        private static object _CreateXmlSerializerSyncLock = new object();

        #region OverLoads

        /// <summary>
        /// This method creates, initializes, and caches an XmlSerializer for the Type
        /// that is passed in as an argument using the Type's full name as a key.  Whenever you want
        /// a serializer for that Type in the future, you may call Create again, and the cached instance
        /// will be returned rendering much better performance for your code.
        /// </summary>
        /// <param name="type">This is the Type for which you want a serializer</param>
        /// <returns>A serializer for the type that was passed in as a parameter</returns>
        public static XmlSerializer Create(Type type)
        {
            return Create(type, null, null);
        }

        /// <summary>
        /// This method creates, initializes, and caches an XmlSerializer for the Type
        /// that is passed in as an argument using the Type's full name as a key.  Whenever you want
        /// a serializer for that Type in the future, you may call Create again, and the cached instance
        /// will be returned rendering much better performance for your code.
        /// </summary>
        /// <param name="type">This is the Type for which you want a serializer.</param>
        /// <param name="extraTypes">This is the list of Types that your serializer may need to know about, it would include primitives and</param>
        /// <returns>A serializer for the type that was passed in as a parameter</returns>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.xmlserializer(v=VS.80).aspx
        /// if you declare a type to serialize that has derived types, the exception the user will see when
        /// executing serialize is that the ' was not expected'. There's a constructor to take an array of extraTypes
        /// that are might be included in what you declared as your type. I didn't understand it at first, but
        /// upon reading msdn documentation, I discovered that the extraTypes array would be what the type
        /// could be in runtime can be expecting an example: public Object evtargs; <-- declared with an
        /// array of XmlElement. At runtime can be expecting a double, a string... derived types, and can
        /// extraTypes is for. extraTypes = new Type[]{typeof(double),typeof(string))
        /// </remarks>
        public static XmlSerializer Create(Type type, Type[] extraTypes)
        {
            return Create(type, null, extraTypes);
        }

        /// <summary>
        /// This method creates, initializes, and caches an XmlSerializer for the Type
        /// that is passed in as an argument using the Type's full name as a key.  Whenever you want
        /// a serializer for that Type in the future, you may call Create again, and the cached instance
        /// will be returned rendering much better performance for your code.  This version allows you to
        /// specifically declare the XmlRootAttribute to be used, and allows you to serialize an object with a
        /// different name for the root element than the actual type name.
        /// </summary>
        /// <param name="type">This is the Type for which you want a serializer.</param>
        /// <param name="root">The XmlRootAttribute to be used for naming of the xml root element.</param>
        /// <returns>A serializer for the type that was passed in as an argument.</returns>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.xmlserializer(v=VS.80).aspx
        /// if you declare a type to serialize that has derived types, the exception the user will see when
        /// executing serialize is that the ' was not expected'. There's a constructor to take an array of extraTypes
        /// that are might be included in what you declared as your type. I didn't understand it at first, but
        /// upon reading msdn documentation, I discovered that the extraTypes array would be what the type
        /// could be in runtime can be expecting an example: public Object evtargs; <-- declared with an
        /// array of XmlElement. At runtime can be expecting a double, a string... derived types, and can
        /// extraTypes is for. extraTypes = new Type[]{typeof(double),typeof(string))
        /// </remarks>
        public static XmlSerializer Create(Type type, XmlRootAttribute root)
        {
            return Create(type, root, null);
        }

        #endregion OverLoads

        /// <summary>
        /// This method creates, initializes, and caches an XmlSerializer for the Type
        /// that is passed in as an argument using the Type's full name as a key.  Whenever you want
        /// a serializer for that Type in the future, you may call Create again, and the cached instance
        /// will be returned rendering much better performance for your code.  This version allows you to
        /// specifically declare the XmlRootAttribute to be used, and allows you to serialize an object with a
        /// different name for the root element than the actual type name.
        /// </summary>
        /// <param name="type">This is the Type for which you want a serializer.</param>
        /// <param name="root">The XmlRootAttribute to be used for naming of the xml root element.</param>
        /// <param name="extraTypes">This is the list of Types that your serializer may need to know about, it would include primitives and</param>
        /// <returns>A serializer for the type that was passed in as an argument.</returns>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.xmlserializer(v=VS.80).aspx
        /// if you declare a type to serialize that has derived types, the exception the user will see when
        /// executing serialize is that the ' was not expected'. There's a constructor to take an array of extraTypes
        /// that are might be included in what you declared as your type. I didn't understand it at first, but
        /// upon reading msdn documentation, I discovered that the extraTypes array would be what the type
        /// could be in runtime can be expecting an example: public Object evtargs; <-- declared with an
        /// array of XmlElement. At runtime can be expecting a double, a string... derived types, and can
        /// extraTypes is for. extraTypes = new Type[]{typeof(double),typeof(string))
        /// </remarks>
        public static XmlSerializer Create(Type type, XmlRootAttribute root, Type[] extraTypes)
        {

            // One lock guards the dictionary, which is not thread-safe, and also the slow
            // serializer construction, so concurrent first calls for different types wait on each
            // other. Holding it across check, create and add means Add never meets a key added by
            // another thread.
            lock (_CreateXmlSerializerSyncLock)
            {
                // Key example: NS.Foo with extraTypes {double, string} and root element "Bar" in no
                // namespace gives "NS.Foo:System.Double:System.String:Bar::False". Order of
                // extraTypes is part of the key, so the same set in another order gets its own
                // serializer. type must not be null.
                string serializerKey = type.ToString();
                if (extraTypes != null)
                {
                    // An empty extraTypes array adds nothing to the key, so it shares one entry
                    // with a null array, and whichever is created first is the one cached.
                    foreach (Type t in extraTypes)
                    {
                        serializerKey += string.Format(CultureInfo.InvariantCulture, ":{0}", t.ToString());
                    }
                }

                if (root != null)
                {
                    // ElementName, Namespace and IsNullable go into the key, so roots that differ
                    // in any of them get their own serializer.
                    serializerKey += string.Format(CultureInfo.InvariantCulture, ":{0}:{1}:{2}", root.ElementName, root.Namespace, root.IsNullable);
                }

                // The cache matters beyond speed. XmlSerializer constructors other than (Type) and
                // (Type, string) build a new dynamic assembly on every call, and such assemblies
                // are never unloaded, so memory would grow for the life of the process.
                if (!_SerializerCache.ContainsKey(serializerKey))
                {
                    XmlSerializer newSerializer = null;
                    if (root != null)
                    {
                        if (extraTypes != null)
                        {
                            // No constructor takes just type, extra types and root, so the
                            // five-argument form is used with null overrides and null default
                            // namespace.
                            newSerializer = new XmlSerializer(type, null, extraTypes, root, null);
                        }
                        else
                        {
                            newSerializer = new XmlSerializer(type, root);
                        }
                    }
                    else
                    {
                        if (extraTypes != null)
                        {
                            newSerializer = new XmlSerializer(type, extraTypes);
                        }
                        else
                        {
                            newSerializer = new XmlSerializer(type);
                        }
                    }
                    // I thought about not using a try catch here so that the caller of Create will see the
                    // error in the stack trace that the creation of the XmlSerializer caused.  However, if
                    // you are creating your XmlSerializers in advance, this won't matter much.  Just FYI.
                    try
                    {
                        _SerializerCache.Add(serializerKey, newSerializer);
                    }
                    catch (Exception ex)
                    {
                        // The key is passed to ExceptionUtility.SetExceptionData, and then throw
                        // rethrows ex with its original stack trace.
                        ExceptionUtility.SetExceptionData(ex, "SerializerKey", serializerKey);
                        throw;
                    }
                }
                return _SerializerCache[serializerKey];
            }

        }

    }
}
