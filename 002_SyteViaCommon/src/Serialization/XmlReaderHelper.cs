using System;
using System.Xml;

namespace SyteVia.Common.Serialization
{
	/// <summary>
	/// Called once for each child element that SerializationUtility.ReadXml reaches; it must
	/// consume that element.
	/// </summary>
	public delegate void XmlReaderHelperDelegate(XmlReaderHelper helper);

	/// <summary>
	/// The reading counterpart of <see cref="XmlWriterHelper"/>: reads the elements that it writes,
	/// and an element marked xsi:nil="true" as null.
	/// </summary>
	public class XmlReaderHelper
	{
		#region Constructors

		public XmlReaderHelper(XmlReader xmlReader)
		{
			this.XmlReader = xmlReader;
		}

		#endregion

		#region Properties

		public XmlReader XmlReader { get; private set; }

		public string LocalName
		{
			get { return this.XmlReader.LocalName; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reads the current element's text and moves past it; a nil element gives null.
		/// </summary>
		public string ReadElementAsString()
		{
			if (this.XmlReader.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true")
			{
				this.XmlReader.Skip();
				return null;
			}

			return this.XmlReader.ReadElementContentAsString();
		}

		public bool ReadElementAsBool()
		{
			return XmlConvert.ToBoolean(this.ReadElementAsString());
		}

		public int ReadElementAsInt()
		{
			return XmlConvert.ToInt32(this.ReadElementAsString());
		}

		public Guid? ReadElementAsGuid()
		{
			string value = this.ReadElementAsString();
			return string.IsNullOrEmpty(value) ? (Guid?)null : new Guid(value);
		}

		public DateTime? ReadElementAsNullableDateTime()
		{
			string value = this.ReadElementAsString();
			return string.IsNullOrEmpty(value) ? (DateTime?)null : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
		}

		/// <summary>
		/// Steps over the current node, with everything inside it.
		/// </summary>
		public void ReadNextNode()
		{
			this.XmlReader.Skip();
		}

		#endregion
	}
}
