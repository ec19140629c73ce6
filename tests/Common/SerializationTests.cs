/*
 * Round-trips data through the serialization library: settings objects saved plain and encrypted,
 * the XML writer and reader helpers, exceptions in several forms, serializer caching, type
 * converters, schema validation and fonts. NewContact builds one fully populated Contact.
 * AssertSameContact compares every field those round trips must keep and requires UpdatedDate,
 * which is never set, to stay null. The Updater alias reaches another assembly's
 * XmlSerializerCache and SafeXmlTextWriter so both copies are checked.
 */
extern alias Updater;

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;
using Xunit;

namespace SyteVia.Tests.Common
{
    public class SerializationTests
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own temp folder.
        /// </summary>
        private readonly string _Folder = Gui.NewFolder();

        private static Contact NewContact()
        {
            Contact contact = new Contact("c-1", "ann@example.com");
            contact.GUID = Guid.NewGuid();
            contact.InsertedBy = "admin";
            contact.InsertedDate = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            contact.IsMarkedDeleted = true;
            return contact;
        }

        private static void AssertSameContact(Contact expected, Contact actual)
        {
            Assert.Equal(expected.ID, actual.ID);
            Assert.Equal(expected.GUID, actual.GUID);
            Assert.Equal(expected.Email, actual.Email);
            Assert.Equal(expected.InsertedBy, actual.InsertedBy);
            Assert.Equal(expected.InsertedDate, actual.InsertedDate);
            Assert.Equal(expected.IsMarkedDeleted, actual.IsMarkedDeleted);
            Assert.Null(actual.UpdatedDate);
        }

        [Fact]
        public void SettingsObjectSavesAndLoadsPlainAndEncrypted()
        {
            Contact contact = NewContact();
            string path = Path.Combine(this._Folder, "contact.xml");

            // Save writes UTF-16, hence the Encoding.Unicode read. SaveEncrypted leaves no
            // readable email and needs LoadEncrypted with the same encoding; plain Load rejects
            // the encrypted file.
            contact.Save<Contact>(path);
            Assert.Contains("<email>ann@example.com</email>", File.ReadAllText(path, Encoding.Unicode));
            AssertSameContact(contact, SerializationBase.Load<Contact>(path));

            contact.SaveEncrypted<Contact>(path, Encoding.UTF8);
            Assert.DoesNotContain("ann@example.com", File.ReadAllText(path));
            AssertSameContact(contact, SerializationBase.LoadEncrypted<Contact>(path, Encoding.UTF8));
            Assert.ThrowsAny<Exception>(() => SerializationBase.Load<Contact>(path));

            // The same checks in memory: typed XML, encrypted XML, and untyped ToXML, which is
            // read back by giving FromXML a SerializationBase root.
            AssertSameContact(contact, SerializationBase.FromXML<Contact>(contact.ToXML<Contact>()));
            AssertSameContact(contact, SerializationBase.FromEncryptedXML<Contact>(SerializationBase.ToEncryptedXML<Contact>(contact)));
            AssertSameContact(contact, SerializationBase.FromXML<Contact>(contact.ToXML(), new XmlRootAttribute("SerializationBase")));
        }

        [Fact]
        public void EncryptedTextThatWasNotWrittenByTheCryptographerFails()
        {
            string encrypted = SyteVia.Common.Cryptography.Cryptographer.EncryptDefault("secret");
            Assert.Equal("secret", SyteVia.Common.Cryptography.Cryptographer.DecryptDefault(encrypted));
            Assert.NotEqual(36, SyteVia.Common.Cryptography.Cryptographer.EncryptDefault("").Length);

            // Changing one character of the ciphertext must make decryption throw, and unencrypted
            // XML handed to FromEncryptedXML must throw too.
            char[] tampered = encrypted.ToCharArray();
            tampered[30] = tampered[30] == 'A' ? 'B' : 'A';
            Assert.ThrowsAny<Exception>(() => SyteVia.Common.Cryptography.Cryptographer.DecryptDefault(new string(tampered)));
            Assert.ThrowsAny<Exception>(() => SerializationBase.FromEncryptedXML<Contact>(NewContact().ToXML<Contact>()));
        }

        [Fact]
        public void WriterAndReaderHelpersRoundTripValues()
        {
            Guid guid = Guid.NewGuid();
            DateTime date = new DateTime(2021, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                // The helper marks null values with nil="true" and writes enums by name and bytes
                // as base64; WriteObject writes the whole Plain as an element named plain.
                XmlWriterHelper helper = new XmlWriterHelper(writer);
                helper.WriteStartElement("values");
                helper.WriteStartElement("text");
                // U+0001 is not allowed in XML 1.0 text, and the helper drops it, so "ab" is read
                // back.
                helper.WriteString("a\u0001b");
                helper.WriteEndElement();
                helper.WriteElement("none", null);
                helper.WriteElement("flag", true);
                helper.WriteElement("number", 42);
                helper.WriteElementGuid("guid", guid);
                helper.WriteElementNullableGuid("noGuid", null);
                helper.WriteElement("date", date);
                helper.WriteElementEnum("kind", DateTimeKind.Local);
                helper.WriteElementNullableEnum<DateTimeKind>("noKind", null);
                helper.WriteElementBase64("bytes", new byte[] { 1, 2, 3 }, 0, 3);
                helper.WriteObject("plain", new Plain { Name = "p", Count = 2 });
                helper.WriteEndElement();
            }

            Assert.Contains("nil=\"true\"", xml.ToString());
            Assert.Contains("<kind>Local</kind>", xml.ToString());

            // Values are read in written order; each nil element, whether from a null string, Guid
            // or enum, reads as null, and the enum comes back as its name.
            XmlReader reader = XmlReader.Create(new StringReader(xml.ToString()));
            reader.MoveToContent();
            XmlReaderHelper read = new XmlReaderHelper(reader);
            reader.ReadStartElement("values");
            Assert.Equal("ab", read.ReadElementAsString());
            Assert.Null(read.ReadElementAsString());
            Assert.True(read.ReadElementAsBool());
            Assert.Equal(42, read.ReadElementAsInt());
            Assert.Equal(guid, read.ReadElementAsGuid());
            Assert.Null(read.ReadElementAsGuid());
            Assert.Equal(date, read.ReadElementAsNullableDateTime());
            Assert.Equal("Local", read.ReadElementAsString());
            Assert.Null(read.ReadElementAsString());
            // The reader stops on the plain element without consuming it; ReadNextNode skips it,
            // so the closing values tag becomes current.
            Assert.Equal(new byte[] { 1, 2, 3 }, Convert.FromBase64String(read.ReadElementAsString()));
            Assert.Equal("plain", read.LocalName);
            read.ReadNextNode();
            Assert.Equal(XmlNodeType.EndElement, reader.NodeType);
        }

        [Fact]
        public void ExceptionsRoundTripThroughEveryForm()
        {
            Exception ex = new InvalidOperationException("outer", new ArgumentException("inner"));
            ex.Data["Order"] = "17";

            // The string round trip restores the type and stores the original message in Data
            // under OriginalExceptionMessage; the stream must be rewound to 0 before reading.
            Exception fromString = ExceptionSerializer.DeserializeException(ExceptionSerializer.SerializeException(ex));
            Assert.IsType<InvalidOperationException>(fromString);
            Assert.Equal("outer", fromString.Data["OriginalExceptionMessage"]);

            MemoryStream stream = new MemoryStream();
            ExceptionSerializer.SerializeException(ex, stream);
            stream.Position = 0;
            Assert.IsType<InvalidOperationException>(ExceptionSerializer.DeserializeException(stream));

            string path = Path.Combine(this._Folder, "ex.xml");
            ExceptionSerializer.SerializeExceptionToFile(ex, path);
            Assert.Equal("outer", ExceptionSerializer.DeserializeExceptionFromFile(path).Data["OriginalExceptionMessage"]);

            XmlElement element = ExceptionSerializer.SerializeExceptionToXmlElement(ex);
            Assert.IsType<InvalidOperationException>(ExceptionSerializer.DeserializeException(element.OuterXml));
        }

        [Fact]
        public void SerializerCacheAndSafeWriter()
        {
            // One serializer is kept per type and option set: the same call returns the same
            // instance, while another root, extra types or only another root namespace each give a
            // new one, in both copies of the cache.
            Assert.Same(XmlSerializerCache.Create(typeof(Plain)), XmlSerializerCache.Create(typeof(Plain)));
            Assert.NotSame(XmlSerializerCache.Create(typeof(Plain)), XmlSerializerCache.Create(typeof(Plain), new XmlRootAttribute("other")));
            Assert.NotSame(XmlSerializerCache.Create(typeof(Plain)), XmlSerializerCache.Create(typeof(Plain), new[] { typeof(Contact) }));
            Assert.NotSame(XmlSerializerCache.Create(typeof(Plain), new XmlRootAttribute("other")), XmlSerializerCache.Create(typeof(Plain), new XmlRootAttribute("other") { Namespace = "urn:other" }));
            Assert.NotSame(Updater::SyteVia.Common.Serialization.XmlSerializerCache.Create(typeof(Plain), new XmlRootAttribute("other")), Updater::SyteVia.Common.Serialization.XmlSerializerCache.Create(typeof(Plain), new XmlRootAttribute("other") { Namespace = "urn:other" }));

            StringWriter text = new StringWriter();
            using (SafeXmlTextWriter writer = new SafeXmlTextWriter(text))
            {
                writer.WriteStartElement("r");
                writer.WriteString(null);
                writer.WriteElementString("v", "ok\uD800!");
                writer.WriteEndElement();
            }
            Assert.Equal("ok!", XElementValue(text.ToString()));

            text = new StringWriter();
            using (Updater::SyteVia.Common.Serialization.SafeXmlTextWriter writer = new Updater::SyteVia.Common.Serialization.SafeXmlTextWriter(text))
            {
                writer.WriteStartElement("v");
                writer.WriteString(null);
                writer.WriteEndElement();
            }
            Assert.Equal("", XElementValue(text.ToString()));
        }

        /// <summary>
        /// Returns the root's text, so the check does not depend on how the writer formats tags.
        /// </summary>
        private static string XElementValue(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement.InnerText;
        }

        [Fact]
        public void TypeConvertersTurnObjectsIntoTextAndBack()
        {
            Contact contact = NewContact();
            // The converters turn a Contact, a ContactList and a ContactBook keyed by ID into text
            // and back again, though the Contact converter does not report conversion to Contact
            // itself.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Contact));
            Assert.False(converter.CanConvertTo(typeof(Contact)));
            string text = converter.ConvertToString(contact);
            AssertSameContact(contact, (Contact)converter.ConvertFromString(text));

            ContactList list = new ContactList { contact };
            TypeConverter listConverter = TypeDescriptor.GetConverter(typeof(ContactList));
            ContactList listBack = (ContactList)listConverter.ConvertFromString(listConverter.ConvertToString(list));
            AssertSameContact(contact, listBack[0]);

            ContactBook book = new ContactBook { { contact.ID, contact } };
            TypeConverter bookConverter = TypeDescriptor.GetConverter(typeof(ContactBook));
            ContactBook bookBack = (ContactBook)bookConverter.ConvertFromString(bookConverter.ConvertToString(book));
            AssertSameContact(contact, bookBack["c-1"]);
        }

        [Fact]
        public void SchemasDescribeTypesAndCatchBrokenDocuments()
        {
            XmlSchemaSet set = new XmlSchemaSet();
            // GetSchema adds one schema for Plain and returns its type name; Guid has a simple
            // type named guid and the schema file name System.Guid.xsd.
            XmlQualifiedName name = SerializationBase.GetSchema(typeof(Plain), "", set);
            Assert.Equal("Plain", name.Name);
            Assert.Equal(1, set.Count);
            Assert.Equal("guid", ((XmlSchemaSimpleType)SerializationBase.GetGuidSchema().Items[0]).Name);
            Assert.Equal("System.Guid.xsd", SerializationBase.GetSchemaUrl(typeof(Guid)));

            string good = SerializationUtility.ToXML(new Plain { Name = "p", Count = 3 });
            Assert.Equal(3, SerializationUtility.FromXML<Plain>(good, true).Count);

            // An unknown Extra element breaks the schema. With validation and a handler the error
            // is counted once and reading goes on; without validation it is ignored; with
            // validation alone, InvalidOperationException wraps an XmlSchemaValidationException.
            string broken = good.Replace("</Plain>", "<Extra /></Plain>");
            int errors = 0;
            Assert.Equal(3, SerializationUtility.FromXML<Plain>(broken, true, (s, e) => errors++).Count);
            Assert.Equal(1, errors);
            Assert.Equal(3, SerializationUtility.FromXML<Plain>(broken).Count);
            Assert.IsType<XmlSchemaValidationException>(Assert.Throws<InvalidOperationException>(() => SerializationUtility.FromXML<Plain>(broken, true)).InnerException);

            // Types built on SerializationBase validate too: the base schema is named
            // SerializationBase, and both a Contact and a ContactBook pass the validating read.
            Assert.Equal("SerializationBase", SerializationBase.SerializationBaseSchema(new XmlSchemaSet()).Name);
            Contact contact = NewContact();
            AssertSameContact(contact, SerializationBase.FromXML<Contact>(contact.ToXML<Contact>(), true));
            ContactBook book = new ContactBook { { contact.ID, contact } };
            AssertSameContact(contact, ContactBook.FromXML<ContactBook>(SerializationUtility.ToXML(book), true)[contact.ID]);
        }

        [Fact]
        public void SerializableFontRoundTripsAFont()
        {
            // Bold plus italic and a fractional size check that the name, both style flags and the
            // exact size survive the XML round trip.
            using (Font font = new Font(FontFamily.GenericSansSerif, 11.5f, FontStyle.Bold | FontStyle.Italic))
            {
                SerializableFont stored = SerializationUtility.FromXML<SerializableFont>(SerializationUtility.ToXML(SerializableFont.FromFont(font)));
                using (Font back = stored.ToFont())
                {
                    Assert.Equal(font.Name, back.Name);
                    Assert.Equal(11.5f, back.Size);
                    Assert.Equal(FontStyle.Bold | FontStyle.Italic, back.Style);
                }
            }
        }
    }
}
