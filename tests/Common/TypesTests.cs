/*
 * Tests for the common types. One group covers cloning of records, lists and dictionaries, both
 * plain and with a type map that substitutes Customer for Contact. Another covers identity
 * equality, in which type is compared first, then a non-empty GUID on both sides, then the ID
 * without regard to case. The last group covers person-name parsing, formatting, comparison and
 * binary serialization. Each assertion pins one rule of the library's behaviour and uses the
 * sample types from TestTypes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SyteVia.Common.Types;
using Xunit;

namespace SyteVia.Tests.Common
{
    public class TypesTests
    {
        [Fact]
        public void CloningCopiesObjectsListsAndDictionaries()
        {
            Contact contact = new Contact("c-1", "ann@example.com") { GUID = Guid.NewGuid() };

            Contact clone = (Contact)contact.Clone();
            Assert.NotSame(contact, clone);
            Assert.Equal(contact.Email, clone.Email);
            Assert.Equal(contact.GUID, clone.GUID);

            // With the type map on, cloning a Contact produces a Customer. Email is copied, but
            // the test expects the mapped clone to have a null ID.
            CloneParameters mapped = new CloneParameters { IsTypeMapEnabled = true, TypeMap = new Dictionary<Type, Type> { { typeof(Contact), typeof(Customer) } } };
            Customer customer = Assert.IsType<Customer>(contact.Clone(mapped));
            Assert.Equal("ann@example.com", customer.Email);
            Assert.Null(customer.ID);
            Assert.IsType<Customer>(CloneableBase.ResolveDeepClone(contact, mapped));

            Contact copied = new Contact();
            // The one-argument CopyFrom carries Email across through Contact's override.
            copied.CopyFrom(contact);
            Assert.Equal("ann@example.com", copied.Email);

            ContactList list = new ContactList { contact };
            ContactList shallow = (ContactList)list.Clone();
            ContactList deep = (ContactList)list.DeepClone();
            Assert.Same(contact, shallow[0]);
            Assert.NotSame(contact, deep[0]);
            Assert.Equal("ann@example.com", deep[0].Email);
            // The type map also applies to each element of a deep-cloned list.
            Assert.IsType<Customer>(((ContactList)list.DeepClone(mapped))[0]);

            ContactBook book = new ContactBook { { "c-1", contact } };
            ContactBook deepBook = (ContactBook)book.DeepClone();
            Assert.NotSame(contact, deepBook["c-1"]);
            Assert.Same(contact, ((ContactBook)book.Clone())["c-1"]);
            // Both Clone and Clone with default CloneParameters leave the dictionary's values
            // shared.
            Assert.Same(contact, ((ContactBook)book.Clone(new CloneParameters()))["c-1"]);
        }

        [Fact]
        public void IdentifiableEqualityUsesTypeThenGuidThenId()
        {
            Guid guid = Guid.NewGuid();
            // Without GUIDs, IDs that differ only in case are equal.
            Assert.True(new Contact("A-1", null) == new Contact("a-1", null));
            Assert.False(new Contact("A-1", null) == new Customer { ID = "A-1" });
            // Matching GUIDs make records equal despite different IDs. Different GUIDs make them
            // unequal despite the same ID. If either GUID is empty, comparison falls back to the
            // ID, ignoring case.
            Assert.True(new Contact("x", null) { GUID = guid } == new Contact("y", null) { GUID = guid });
            Assert.False(new Contact("x", null) { GUID = guid } == new Contact("x", null) { GUID = Guid.NewGuid() });
            Assert.True(new Contact("x", null) { GUID = Guid.Empty } == new Contact("X", null) { GUID = guid });
            // SetEquals only succeeds if hash codes agree with these equality rules for both the
            // ID case and the GUID case.
            Assert.True(new HashSet<Contact> { new Contact("A-1", null), new Contact("y", null) { GUID = guid } }.SetEquals(new[] { new Contact("a-1", null), new Contact("z", null) { GUID = guid } }));
            Assert.False(new Contact("x", null).Equals("x"));
            // The instance Equals returns false for a string, while the static form throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => IdentifiableBaseEquals(new Contact("x", null), "x"));

            // A fresh Contact with no ID prints "(New)" and no GUID line.
            Assert.Equal("Contact: (New)" + Environment.NewLine, new Contact().GetInformationString());
            Assert.Equal("Contact: c-1" + Environment.NewLine + "GUID: " + guid + Environment.NewLine, new Contact("c-1", null) { GUID = guid }.GetInformationString());
        }

        /// <summary>
        /// Both values are passed as object, so a string can reach the static comparison.
        /// </summary>
        private static bool IdentifiableBaseEquals(object a, object b)
        {
            return IdentifiableBase.Equals(a, b);
        }

        [Fact]
        public void PersonNamesParseFormatCompareAndSerialize()
        {
            // The prefix "Dr." loses its period. The comma-separated parts after the last name are
            // kept as suffixes and rejoined in FullName.
            PersonName name = PersonName.Parse("Dr. Ann Marie Lee, Jr, PhD");
            Assert.Equal("Dr", name.Prefix);
            Assert.Equal("Ann", name.FirstName);
            Assert.Equal("Marie", name.MiddleName);
            Assert.Equal("Lee", name.LastName);
            Assert.Equal("Ann Marie Lee", name.BasicName);
            Assert.Equal("Lee, Ann Marie", name.BasicNameLastNameFirst);
            Assert.Equal("Dr Ann Marie Lee, Jr, PhD", name.FullName);

            // The "Last, First Middle" form is recognised by the comma that follows a single word.
            PersonName lastFirst = PersonName.Parse("Lee, Ann Marie");
            Assert.Equal("Ann", lastFirst.FirstName);
            Assert.Equal("Marie", lastFirst.MiddleName);
            Assert.Equal("Lee", lastFirst.LastName);

            // A null input gives PersonName.Empty from TryParse but null from TryParseNullable.
            Assert.Equal(PersonName.Empty, PersonName.TryParse(null));
            Assert.Null(PersonName.TryParseNullable(null));
            Assert.True(PersonName.Parse("Ann Lee") < PersonName.Parse("Bob Lee"));
            // Passing true compares last names first, so Adams sorts before Lee even though Bob
            // follows Ann.
            Assert.True(PersonName.Compare(PersonName.Parse("Bob Adams"), PersonName.Parse("Ann Lee"), true) < 0);
            // Equality ignores the prefix and letter case.
            Assert.True(PersonName.Parse("Mr Ann Lee") == PersonName.Parse("ann lee"));

            PersonName named = new PersonName();
            named.FirstName = "Ann";
            // A first name alone is enough to make a name non-empty.
            Assert.False(PersonName.IsNullOrEmpty(named));

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, name);
            stream.Position = 0;
            // A binary round trip keeps every part, as the identical FullName shows.
            Assert.Equal("Dr Ann Marie Lee, Jr, PhD", ((PersonName)formatter.Deserialize(stream)).FullName);
        }
    }
}
