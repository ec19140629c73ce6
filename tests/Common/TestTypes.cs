/*
 * Sample types that the tests clone, compare and serialize. Contact adds an Email field to
 * IdentifiableBase and joins the base's copy and XML element loops: it handles its own "email"
 * element and passes every other element back to the base. Customer is an empty subclass that
 * serves as a second type. ContactList and ContactBook bind a list and a string-keyed dictionary
 * of contacts to their XML type converters. ContactBook keys each entry it reads by the record's
 * own ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;
using SyteVia.Common.TypeConverters;
using SyteVia.Common.Types;

namespace SyteVia.Tests.Common
{
    /// <summary>
    /// A settings record as a caller writes one: IdentifiableBase with a field of its own.
    /// </summary>
    public class Contact : IdentifiableBase
    {
        public Contact()
        {
        }

        public Contact(string id, string email)
            : base(id)
        {
            this.Email = email;
        }

        /// <summary>
        /// XmlIgnore leaves Email out of reflection-based XML serialization; it travels instead as
        /// the "email" element written and read below.
        /// </summary>
        [XmlIgnore]
        public string Email { get; set; }

        public override void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            base.CopyFrom(o, parameters);
            // The cast requires the source to be a Contact or subclass; any other ICloneable
            // throws InvalidCastException after the base fields have already been copied.
            this.Email = ((Contact)o).Email;
        }

        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            // Only an element named exactly "email" is taken here; every other element goes to the
            // base so its fields still load.
            if (helper.LocalName == "email") this.Email = helper.ReadElementAsString();
            else base.ReadXmlItem(helper);
        }

        protected override void WriteXmlElements(XmlWriterHelper helper)
        {
            base.WriteXmlElements(helper);
            helper.WriteElement("email", this.Email);
        }
    }

    /// <summary>
    /// Adds nothing; the tests use it only as a distinct type, as a type-map clone target and to
    /// show that equality depends on type.
    /// </summary>
    public class Customer : Contact
    {
    }

    [TypeConverter(typeof(SerializableListBaseXmlTypeConverter<ContactList, Contact>))]
    public class ContactList : SerializableListBase<Contact>
    {
    }

    [TypeConverter(typeof(SerializableDictionaryBaseXmlTypeConverter<ContactBook, string, Contact>))]
    public class ContactBook : SerializableDictionaryBase<string, Contact>
    {
        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            Contact contact = SerializationUtility.FromXML<Contact>(helper.XmlReader);
            // The key comes from the deserialized record's ID, not from a separately stored key.
            this.Add(contact.ID, contact);
        }
    }

    public class Plain
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }

    [XmlRoot("plainSettings")]
    public class PlainSettings : Plain
    {
    }
}
