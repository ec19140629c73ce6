using System.Web.Script.Serialization;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;

namespace SyteVia.Common.TypeConverters
{
    public class SerializationBaseXmlTypeConverter : XmlTypeConverter<SerializationBase>
    {
        private readonly System.Type _Type;

        /// <summary>
        /// TypeDescriptor passes the type that the converter serves, so text can be read back
        /// into that subclass.
        /// </summary>
        public SerializationBaseXmlTypeConverter(System.Type type)
        {
            this._Type = type;
        }

        /// <summary>
        /// Reads text written by GetXmlFromObject, whose root element is the base type's name,
        /// into the served type; empty text gives null.
        /// </summary>
        protected override object GetObjectFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            return XmlSerializerCache.Create(this._Type, new XmlRootAttribute(typeof(SerializationBase).Name)).Deserialize(new System.IO.StringReader(xml));
        }

        /// <summary>
        /// A null item becomes empty text, so an empty value round-trips as "".
        /// </summary>
        protected override string GetXmlFromObject(SerializationBase item)
        {
            if (SafeValue.IsNull(item))
            {
                return string.Empty;
            }

            // Serializes through the base type, not the runtime subclass.
            return SerializationBase.ToXML<SerializationBase>(item);
        }
    }

}
