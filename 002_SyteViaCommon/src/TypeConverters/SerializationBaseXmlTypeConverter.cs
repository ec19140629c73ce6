using System.Web.Script.Serialization;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;

namespace SyteVia.Common.TypeConverters
{
    public class SerializationBaseXmlTypeConverter : XmlTypeConverter<SerializationBase>
    {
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
