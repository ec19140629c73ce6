/*
 * Provides an abstract base for records identified by a string ID and an optional GUID, with audit
 * fields, a deleted flag, a selection flag, copying, debug text and XML read/write. Equality first
 * requires the exact same runtime type, then compares GUIDs when both are non-empty, and otherwise
 * compares IDs case-insensitively. GetHashCode is kept consistent with that rule by hashing only
 * the type. For XML, WriteXmlElements writes the base class's elements before its own, and
 * ReadXmlItem matches elements by local name, passing unknown names to the base class.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using SyteVia.Common.Serialization;

namespace SyteVia.Common.Types
{
    public abstract class IdentifiableBase : SerializationBase, IEquatable<IdentifiableBase>
    {
        #region Schema Definition

        public static XmlQualifiedName IdentifiableBaseSchema(XmlSchemaSet xs)
        {
            // Nothing to define, this class is abstract
            return null;
        }

        #endregion

        #region Equals Methods
        /// <summary>
        /// Nulls equal only each other. The reference check runs before the type checks, so passing
        /// the same non-IdentifiableBase object twice returns true. Any other non-IdentifiableBase
        /// argument throws ArgumentException.
        /// </summary>
        public static bool Equals(object o1, object o2)
        {
            // Like Object.Equals, except it works directly with IdentifiableBase
            if (SafeValue.IsNull(o1)) return SafeValue.IsNull(o2);
            if (SafeValue.IsNull(o2)) return false;
            if (SafeValue.ReferenceEquals(o1, o2)) return true;
            if (!(o1 is IdentifiableBase)) throw new ArgumentException("Invalid object type(s) passed to IdentifiableBase.Equals.");
            if (!(o2 is IdentifiableBase)) throw new ArgumentException("Invalid object type(s) passed to IdentifiableBase.Equals.");
            return Equals((IdentifiableBase)o1, (IdentifiableBase)o2);
        }

        public static bool Equals(IdentifiableBase o1, IdentifiableBase o2)
        {
            // Like Object.Equals, except it works directly with IdentifiableBase objects
            if (SafeValue.IsNull(o1)) return SafeValue.IsNull(o2);
            if (SafeValue.ReferenceEquals(o1, o2)) return true;
            if (SafeValue.IsNull(o2)) return false;
            // An exact type match is required, so a subclass instance never equals a base-class
            // instance, even when both have the same ID or GUID.
            if (o1.GetType() != o2.GetType()) return false;

            // Compare GUIDs when both objects have one, otherwise compare IDs
            if (!o1.HasEmptyGUID && !o2.HasEmptyGUID)
            {
                Guid? g1 = o1.GUID;
                Guid? g2 = o2.GUID;
                if (g1.HasValue != g2.HasValue) return false;
                if (!g1.HasValue) return true;
                // When either GUID is null or Guid.Empty, the else branch compares IDs ignoring
                // case. For example, "abc" and "ABC" are equal. Two null IDs compare as 0 and are
                // equal, but a null ID and an empty ID are not.
                return g1.GetValueOrDefault() == g2.GetValueOrDefault();
            }
            else return string.Compare(o1.ID, o2.ID, true) == 0;
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// This is null after either constructor unless an ID is passed; Initialize sets it to an
        /// empty string instead.
        /// </summary>
        private string m_id;
        /// <summary>
        /// Both null and Guid.Empty count as having no GUID (see HasEmptyGUID).
        /// </summary>
        private Guid? m_guid;
        /// <summary>
        /// Selected is marked XmlIgnore and is not written by WriteXmlElements, so it never
        /// round-trips through XML.
        /// </summary>
        private bool m_selected;
        private string m_insertedBy;
        private DateTime? m_insertedDate;
        private string m_updatedBy;
        private DateTime? m_updatedDate;
        private bool m_isMarkedDeleted;

        #endregion

        #region Constructors

        public IdentifiableBase()
        {
        }

        public IdentifiableBase(string id)
            : this()
        {
            this.m_id = id;
        }

        #endregion

        #region Identification Accessors

        /// <summary>
        /// The GUID property is XmlIgnore, yet WriteXmlElements still writes a "guid" element and
        /// ReadXmlItem reads it back.
        /// </summary>
        [XmlElement("id", Order = 1)]
        public string ID { get { return m_id; } set { m_id = value; } }

        [XmlIgnore]
        public bool HasEmptyID { get { return string.IsNullOrEmpty(ID); } }

        [XmlIgnore]
        public Guid? GUID { get { return m_guid; } set { m_guid = value; } }

        [XmlIgnore]
        public bool HasEmptyGUID { get { return GUID.HasValue ? (GUID.Value == Guid.Empty) : true; } }

        #endregion

        #region Information Methods

        [XmlIgnore]
        public bool Selected { get { return m_selected; } set { m_selected = value; } }

        #endregion

        #region Audit Properties

        [XmlElement("insertedBy", Order = 3)]
        public virtual string InsertedBy { get { return m_insertedBy; } set { m_insertedBy = value; } }

        [XmlElement("insertedDate", Order = 4)]
        public virtual DateTime? InsertedDate { get { return m_insertedDate; } set { m_insertedDate = value; } }

        [XmlElement("updatedBy", Order = 5)]
        public virtual string UpdatedBy { get { return m_updatedBy; } set { m_updatedBy = value; } }

        [XmlElement("updatedDate", Order = 6)]
        public virtual DateTime? UpdatedDate { get { return m_updatedDate; } set { m_updatedDate = value; } }

        #endregion

        #region Miscellaneous Properties
        [XmlElement("isMarkedDeleted", Order = 7)]
        public bool IsMarkedDeleted { get { return m_isMarkedDeleted; } set { m_isMarkedDeleted = value; } }

        #endregion

        #region Methods

        // We override CopyFrom in order to make sure that we copy the correct stuff (besides the data for this class)
        public override void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            if (!(o is IdentifiableBase)) return;
            IdentifiableBase obj = (IdentifiableBase)o;
            // ID and GUID are copied only between objects of exactly the same type, while the four
            // audit fields are always copied. IsMarkedDeleted and Selected are not copied at all.
            bool typesMatch = (GetType() == obj.GetType());
            if (typesMatch)
            {
                // The identification is only copied between objects of the same type
                ID = obj.ID;
                GUID = obj.GUID;
            }
            InsertedBy = obj.InsertedBy;
            InsertedDate = obj.InsertedDate;
            UpdatedBy = obj.UpdatedBy;
            UpdatedDate = obj.UpdatedDate;
        }

        // Gets an informative string about this object for interactive debugging
        public string GetInformationString()
        {
            StringBuilder sb = new StringBuilder();
            LoadInformationString(sb);
            return sb.ToString();
        }

        // This is the actual method that should be overrided in child classes to populate a StringBuilder with info
        public virtual void LoadInformationString(StringBuilder sb)
        {
            // A blank line separates this block from text already in the builder, so subclasses
            // can append their own sections.
            if (sb.Length > 0) sb.AppendLine();
            // An object of type Item with ID "42" gives "Item: 42"; with an empty ID it gives
            // "Item: (New)".
            if (HasEmptyID) sb.AppendLine(string.Format("{0}: (New)", this.GetType().Name));
            else sb.AppendLine(string.Format("{0}: {1}", this.GetType().Name, this.ID));
            // The GUID line is added only when the GUID is neither null nor Guid.Empty.
            if (HasEmptyGUID) return;
            sb.AppendLine(string.Format("GUID: {0}", this.GUID.ToString()));
        }

        // Restores the object to an empty, uninitialized state
        public virtual void Initialize()
        {
            // Clear the ID and GUIDs and such
            m_id = "";
            // Initialize leaves the audit fields unchanged; only the identification and flags are
            // reset.
            m_guid = null;
            m_isMarkedDeleted = false;
            m_selected = false;
        }

        #endregion

        #region Serialization Methods

        public override int GetHashCode()
        {
            // Equals compares the type, then GUIDs or IDs, so records equal by GUID may differ in
            // ID and the other way round; only the type is shared by every equal pair.
            return GetType().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // The "as" cast turns a non-IdentifiableBase argument into null, so this returns false
            // instead of throwing like the object overload.
            return Equals(obj as IdentifiableBase, this);
        }

        public static bool operator ==(IdentifiableBase o1, IdentifiableBase o2)
        {
            // This binds to the typed static overload, so "null == null" is true and comparing
            // against null never dereferences.
            return Equals(o1, o2);
        }

        public static bool operator !=(IdentifiableBase o1, IdentifiableBase o2)
        {
            return !Equals(o1, o2);
        }

        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            // The names matched here are the ones WriteXmlElements writes, so a written object
            // reads back with the same ID, GUID, audit values and deleted flag.
            string strElemName = helper.LocalName;
            switch (strElemName)
            {
                case "id":
                    ID = helper.ReadElementAsString();
                    break;
                case "guid":
                    GUID = helper.ReadElementAsGuid();
                    break;
                case "insertedBy":
                    InsertedBy = helper.ReadElementAsString();
                    break;
                case "insertedDate":
                    InsertedDate = helper.ReadElementAsNullableDateTime();
                    break;
                case "updatedBy":
                    UpdatedBy = helper.ReadElementAsString();
                    break;
                case "updatedDate":
                    UpdatedDate = helper.ReadElementAsNullableDateTime();
                    break;
                case "isMarkedDeleted":
                    IsMarkedDeleted = helper.ReadElementAsBool();
                    break;
                default:
                    // Elements this class does not recognise go to the base class, which lets
                    // subclass and base readers share one pass.
                    base.ReadXmlItem(helper);
                    break;
            }
        }

        protected override void WriteXmlElements(XmlWriterHelper helper)
        {
            // The base class's elements come first, then this class's in a fixed order; subclasses
            // that call this keep that prefix.
            base.WriteXmlElements(helper);
            helper.WriteElement("id", ID);
            helper.WriteElementNullableGuid("guid", GUID);
            helper.WriteElement("insertedBy", InsertedBy);
            helper.WriteElement("insertedDate", InsertedDate);
            helper.WriteElement("updatedBy", UpdatedBy);
            helper.WriteElement("updatedDate", UpdatedDate);
            helper.WriteElement("isMarkedDeleted", IsMarkedDeleted);
        }

        #endregion

        bool IEquatable<IdentifiableBase>.Equals(IdentifiableBase o)
        {
            // This has the same semantics as the static typed Equals, including the exact-type
            // rule.
            return IdentifiableBase.Equals(this, o);
        }
    }
}
