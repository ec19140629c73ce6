using System.Configuration;
using System.Xml;
using System.Xml.Serialization;

namespace SyteVia.Common.Configuration
{
    /// <summary>
    /// Handler for getting XML serialized sections from the application config files.
    /// </summary>
    public class XmlSerializerSectionHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// Creates a configuration section handler.
        /// </summary>
        /// <param name="parent">Parent object.</param>
        /// <param name="configContext">Configuration context object.</param>
        /// <param name="section">Section XML node.</param>
        /// <returns>The created section handler object.</returns>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // Obtiene el nodo navegador del nodo section y crea el serializador XML
            System.Xml.XPath.XPathNavigator navigator = section.CreateNavigator();
            // The section element itself is what gets deserialized, so its name must match the
            // root element the target type expects from XML serialization.
            XmlSerializer serializer;
            System.Type objectType;
            // Crea el tipo mediante el nombre de tipo en el atributo type (a través de reflection)
            string typeName = (string)navigator.Evaluate("string(@type)");
            // The type attribute must hold a type name that Type.GetType can resolve, with its
            // assembly named unless the type is in the calling assembly or mscorlib; throwOnError
            // makes a missing or wrong name fail here instead of leaving a null type for the
            // serializer.
            objectType = System.Type.GetType(typeName, true);
            // Crea el serializador XML con el tipo creado
            serializer = new XmlSerializer(objectType);
            // Obtiene un lector del nodo section y deserializa con él el objeto
            return serializer.Deserialize(new XmlNodeReader(section));
        }
    }
}
