using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyteVia.DriverDetective.ExceptionLogging
{
    /// <summary>
    /// Named values logged beside an exception; a list of name/value pairs, so XmlSerializer can
    /// write it.
    /// </summary>
    [Serializable]
    public class ExtendedPropertyCollection : List<ExtendedProperty>
    {
        public void Add(string name, string value)
        {
            this.Add(new ExtendedProperty { Name = name, Value = value });
        }

        public bool Contains(string name)
        {
            return this.Exists(p => p.Name == name);
        }
    }

    [Serializable]
    public class ExtendedProperty
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
