/*
 * Hands out XmlSerializer instances from a static dictionary, so each distinct combination of
 * type, extra types and root settings is built only once. The three short Create overloads pass
 * null for the arguments they omit and forward to the four-argument Create, which builds a string
 * key, constructs and stores a serializer on a miss, and returns the stored one. The static
 * constructor creates the dictionary and the lock object before any Create call can run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using SyteVia.Common;

namespace SyteVia.Common.Serialization
{
    public static class XmlSerializerCache
    {
        #region Member Variables

        // Fields
        private static readonly Dictionary<string, XmlSerializer>
            serializerDictionary; // Cache of serializers, keyed by the serializer properties 

        /// <summary>
        /// Dictionary allows no concurrent writes, so every lookup and add in Create happens while
        /// holding a lock on this object.
        /// </summary>
        private static object syncRoot; //Synchronization Object

        #endregion

        #region Static Methods

        public static XmlSerializer Create(Type type)
        {
            return Create(type, null, null);
        }

        public static XmlSerializer Create(Type type, Type[] extraTypes)
        {
            return Create(type, null, extraTypes);
        }

        public static XmlSerializer Create(Type type, XmlRootAttribute root)
        {
            return Create(type, root, null);
        }

        /// <summary>
        /// Key example: type Ns.Foo with extra type Ns.Bar and a root of ElementName Item,
        /// Namespace ns, IsNullable false gives "Ns.Foo:Ns.Bar:Item:ns:False"; a null argument adds
        /// nothing to the key.
        /// </summary>
        public static XmlSerializer Create(Type type, XmlRootAttribute root, Type[] extraTypes)
        {
            var serializer = default(XmlSerializer);

            lock (syncRoot)
            {
                // Create string representation of serializer signature for hashing.
                var serializerSignature = type.ToString();
                // Extra types are appended in the order given, so the same types listed in another
                // order produce a separate key and serializer.
                if (extraTypes != null)
                    foreach (var t in extraTypes)
                        serializerSignature += string.Format(CultureInfo.InvariantCulture, ":{0}", t.ToString());
                // The root element name, namespace and nullability enter the key, so roots that
                // differ in any of them get their own serializer.
                if (root != null)
                    serializerSignature += string.Format(CultureInfo.InvariantCulture, ":{0}:{1}:{2}", root.ElementName, root.Namespace, root.IsNullable);

                if (!serializerDictionary.ContainsKey(serializerSignature))
                {
                    // The constructor is chosen by which of root and extraTypes are non-null, so
                    // the serializer always matches the key just built.
                    if (root != null)
                    {
                        if (extraTypes != null)
                            serializer = new XmlSerializer(type, null, extraTypes, root, null);
                        else
                            serializer = new XmlSerializer(type, root);
                    }
                    else if (extraTypes != null)
                        serializer = new XmlSerializer(type, extraTypes);
                    else
                        serializer = new XmlSerializer(type);

                    // If Add fails, the key is recorded under "SerializerKey" before the exception
                    // is rethrown with its original stack trace.
                    try
                    {
                        serializerDictionary.Add(serializerSignature, serializer);
                    }
                    catch (Exception ex)
                    {
                        ExceptionUtility.SetExceptionData(ex, "SerializerKey", serializerSignature);
                        throw;
                    }
                }
                // Reading back from the dictionary makes the new-entry path and the cached path
                // return the same stored instance.
                serializer = serializerDictionary[serializerSignature];
            }

            return serializer;
        }

        #endregion

        /// <summary>Static constructor used to initialize static members.</summary>
        static XmlSerializerCache()
        {
            // Create cache
            serializerDictionary = new Dictionary<string, XmlSerializer>();

            // Create synchronization object
            syncRoot = new object();
        }
    }
}
