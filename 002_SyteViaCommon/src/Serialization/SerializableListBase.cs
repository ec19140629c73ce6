using System;
using SyteVia.Common.Types;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// The list counterpart of <see cref="SerializableDictionaryBase{KeyType,ValueType}"/>: a
    /// cloneable list that converts to and from XML through SerializationUtility.
    /// </summary>
    [Serializable]
    public abstract class SerializableListBase<ListItemType> : CloneableListBase<ListItemType>
        where ListItemType : class
    {
        #region Static Methods

        public static string ToXML<ListType>(ListType value)
            where ListType : SerializableListBase<ListItemType>
        {
            return SerializationUtility.ToXML<ListType>(value);
        }

        public static ListType FromXML<ListType>(string xml)
            where ListType : SerializableListBase<ListItemType>
        {
            return SerializationUtility.FromXML<ListType>(xml);
        }

        #endregion
    }
}
