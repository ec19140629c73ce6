/*
 * Converts lists built on SerializableListBase to and from XML text using the list base's static
 * FromXML and ToXML helpers, with ListType naming the concrete list class.
 */
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;

namespace SyteVia.Common.TypeConverters
{
    public class SerializableListBaseXmlTypeConverter<ListType, ListItemType> : XmlTypeConverter<ListType>
        where ListType : SerializableListBase<ListItemType>
        where ListItemType : class
    {
        protected override object GetObjectFromXml(string xml)
        {
            return SerializableListBase<ListItemType>.FromXML<ListType>(xml);
        }

        protected override string GetXmlFromObject(ListType item)
        {
            // A null list becomes empty text, so ToXML is never called with null.
            if (SafeValue.IsNull(item)) return string.Empty;

            // ListType is passed so the concrete list class is written.
            return SerializableListBase<ListItemType>.ToXML<ListType>(item);
        }
    }

}
