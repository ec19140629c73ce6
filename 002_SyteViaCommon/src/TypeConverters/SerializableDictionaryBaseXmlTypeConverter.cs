/*
 * Converts dictionaries derived from SerializableDictionaryBase to and from XML strings for the
 * XmlTypeConverter base, passing both directions to the dictionary base's static FromXML and ToXML
 * helpers, typed to the concrete dictionary class.
 */
using SyteVia.Common;
using SyteVia.Common.Serialization;

namespace SyteVia.Common.TypeConverters
{
    public class SerializableDictionaryBaseXmlTypeConverter<DictionaryType, DictionaryKeyType, DictionaryValueType> : XmlTypeConverter<DictionaryType>
        where DictionaryType : SerializableDictionaryBase<DictionaryKeyType, DictionaryValueType>
        where DictionaryValueType : class
    {
        protected override object GetObjectFromXml(string xml)
        {
            return SerializableDictionaryBase<DictionaryKeyType, DictionaryValueType>.FromXML<DictionaryType>(xml);
        }

        protected override string GetXmlFromObject(DictionaryType item)
        {
            // When SafeValue.IsNull reports the item as null, an empty string is returned and
            // ToXML is never called.
            if (SafeValue.IsNull(item))
                return string.Empty;

            return SerializableDictionaryBase<DictionaryKeyType, DictionaryValueType>.ToXML<DictionaryType>(item);
        }
    }
}
