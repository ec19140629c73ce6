/*
 * Maps a settings file whose root element is named config onto the settings held in
 * ClientStaticConfigBase, for use with XmlSerializer. Each property override only forwards get and
 * set to the base member and exists to attach an XML element name, so values read from the file
 * land in base state.
 */
using System.Xml;
using System.Xml.Serialization;

namespace SyteVia.Common.Client
{
	/// <summary>
	/// The class is abstract, so XmlSerializer can only read or write this root through a concrete
	/// derived type, which inherits these element mappings.
	/// </summary>
	[XmlRoot("config")]
	public abstract class ClientStaticConfig : ClientStaticConfigBase
	{
		protected ClientStaticConfig(string distributorName, string productName, string fileName)
			: base(distributorName, productName, fileName)
		{
		}

		protected ClientStaticConfig(string fileName) : base(fileName)
		{
		}

		private ClientStaticConfig()
		{
		}

		/// <summary>
		/// The string properties become empty-free child elements only when non-null, since
		/// XmlSerializer omits a null string element on write and leaves the base value untouched
		/// when the element is absent on read.
		/// </summary>
		[XmlElement("culture")]
		public override string Culture
		{
			get { return base.Culture; }
			set { base.Culture = value; }
		}

		[XmlElement("distributorURL")]
		public override string DistributorURL
		{
			get { return base.DistributorURL; }
			set { base.DistributorURL = value; }
		}

		[XmlElement("publisherName")]
		public override string PublisherName
		{
			get { return base.PublisherName; }
			set { base.PublisherName = value; }
		}

		[XmlElement("productDownloadURL")]
		public override string ProductDownloadURL
		{
			get { return base.ProductDownloadURL; }
			set { base.ProductDownloadURL = value; }
		}

		[XmlElement("supportEmail")]
		public override string SupportEmail
		{
			get { return base.SupportEmail; }
			set { base.SupportEmail = value; }
		}

		[XmlElement("supportPageURL")]
		public override string SupportPageURL
		{
			get { return base.SupportPageURL; }
			set { base.SupportPageURL = value; }
		}

		[XmlElement("helpFileName")]
		public override string HelpFileName
		{
			get { return base.HelpFileName; }
			set { base.HelpFileName = value; }
		}


		[XmlElement("processName")]
		public override string ProcessName
		{
			get { return base.ProcessName; }
			set { base.ProcessName = value; }
		}

		/// <summary>
		/// XmlSerializer reads this as xs:boolean, so the element text must be true, false, 1 or 0,
		/// or deserialization fails.
		/// </summary>
		[XmlElement("hasSmartClient")]
		public override bool HasSmartClient
		{
			get { return base.HasSmartClient; }
			set { base.HasSmartClient = value; }
		}

		[XmlElement("manifestURL")]
		public override string ManifestURL
		{
			get { return base.ManifestURL; }
			set { base.ManifestURL = value; }
		}

		[XmlElement("manifestApplicationID")]
		public override string ManifestApplicationID
		{
			get { return base.ManifestApplicationID; }
			set { base.ManifestApplicationID = value; }
		}

		/// <summary>
		/// Like every property above, the element name here is what the file must use, so renaming
		/// it breaks existing files.
		/// </summary>
		[XmlElement("licenseFileName")]
		public override string LicenseFileName
		{
			get { return base.LicenseFileName; }
			set { base.LicenseFileName = value; }
		}
	}
}
