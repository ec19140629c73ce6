/*
 * Holds a client's fixed product settings (culture, distributor and support addresses, manifest
 * and process names) on top of the shared client config base, and exposes one instance of it as a
 * process-wide singleton. A derived constructor runs the base constructor and then fills
 * properties from their DefaultValue attributes unless the base reports a loaded config whose file
 * exists. These settings are read from named XML elements and written back under the same names.
 * CopyFrom clones all of them, and SetThreadCulture applies the stored culture to the calling
 * thread's UI culture.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using SyteVia.Common.FileDownloader;
using SyteVia.Common.Serialization;
using SyteVia.Common.Types;

namespace SyteVia.Common.Client {
	[XmlRoot("config")]
	public abstract class ClientStaticConfigBase : ClientConfigBase, IDownloaderConfig {
		static ClientStaticConfigBase instance;
		public static ClientStaticConfigBase Instance
		{
			get{ return instance; }
			// Only the setter takes the shared base lock, so concurrent SetAsSingletonInstance
			// calls replace the instance one at a time.
			private set{ lock(ClientConfigBase._InstanceSyncLock){ instance = value; }  }
		}
		string culture;
		[XmlIgnore]
		public virtual string Culture
		{
			get{ return this.culture; }
			set{ this.culture = value; }
		}
		string distributorUrl;
		[XmlIgnore]
		public virtual string DistributorURL
		{
			get{ return this.distributorUrl; }
			set{ this.distributorUrl = value; }
		}
		string publisherName;
		[XmlIgnore]
		public virtual string PublisherName
		{
			get{ return this.publisherName; }
			set{ this.publisherName = value; }
		}
		string helpFileName;
		[XmlIgnore]
		public virtual string HelpFileName
		{
			get{ return this.helpFileName; }
			set{ this.helpFileName = value; }
		}
		string supportEmail;
		[XmlIgnore]
		public virtual string SupportEmail
		{
			get{ return this.supportEmail; }
			set{ this.supportEmail = value; }
		}
		string supportPageUrl;
		[XmlIgnore]
		public virtual string SupportPageURL
		{
			get{ return this.supportPageUrl; }
			set{ this.supportPageUrl = value; }
		}
		bool hasSmartClient;
		[XmlIgnore]
		public virtual bool HasSmartClient
		{
			get{ return this.hasSmartClient; }
			set{ this.hasSmartClient = value; }
		}
		string manifestUrl;
		[XmlIgnore]
		public virtual string ManifestURL
		{
			get{ return this.manifestUrl; }
			set{ this.manifestUrl = value; }
		}
		string manifestApplicationId;
		[XmlIgnore]
		public virtual string ManifestApplicationID
		{
			get{ return this.manifestApplicationId; }
			set{ this.manifestApplicationId = value; }
		}
		string processName;
		[XmlIgnore]
		public virtual string ProcessName
		{
			get{ return this.processName; }
			set{ this.processName = value; }
		}
		string productDownloadUrl;
		[XmlIgnore]
		public virtual string ProductDownloadURL
		{
			get{ return this.productDownloadUrl; }
			set{ this.productDownloadUrl = value; }
		}
		string licenseFileName;
		[XmlIgnore]
		public virtual string LicenseFileName
		{
			get{ return this.licenseFileName; }
			set{ this.licenseFileName = value; }
		}
		/// <summary>
		/// Never exposed, read from or written to XML here, but CopyFrom still carries it across.
		/// </summary>
		bool stateFlag;
		/// <summary>
		/// Base state is copied first; if o is not a ClientStaticConfigBase, only the base part is
		/// copied. Backing fields are assigned directly, so setters overridden in derived classes
		/// are not run.
		/// </summary>
		public override void CopyFrom(ICloneable o, CloneParameters parameters) {
			base.CopyFrom(o, parameters);
			ClientStaticConfigBase cs = o as ClientStaticConfigBase;
			if(cs == null){ return; }
			this.culture = cs.culture;
			this.distributorUrl = cs.distributorUrl;
			this.publisherName = cs.publisherName;
			this.helpFileName = cs.helpFileName;
			this.supportEmail = cs.supportEmail;
			this.supportPageUrl = cs.supportPageUrl;
			this.hasSmartClient = cs.hasSmartClient;
			this.manifestUrl = cs.manifestUrl;
			this.manifestApplicationId = cs.manifestApplicationId;
			this.processName = cs.processName;
			this.productDownloadUrl = cs.productDownloadUrl;
			this.licenseFileName = cs.licenseFileName;
			this.stateFlag = cs.stateFlag;
		}
		protected override string GetConfigFileDirectory() {

			// Resolves to the folder of the assembly that holds this class, not the process's
			// current working directory.
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
		public void SetAsSingletonInstance()
		{
			Instance = this;
			// Instance is set before IsSingletonInstance.
			IsSingletonInstance = true;
		}
		/// <summary>
		/// Returns false when Culture is null or when CultureInfo rejects the name and throws; only
		/// CurrentUICulture changes, not CurrentCulture.
		/// </summary>
		public bool SetThreadCulture()
		{
			if(Culture == null){ return false; }
			try
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(Culture);
				return true;
			} catch
			{
				return false;
			}
		}
		/// <summary>
		/// Scans every instance property, public or not and including inherited ones, and assigns
		/// the value of its DefaultValue attribute.
		/// </summary>
		protected virtual void LoadDefaultValues() {
			
			Type attributeType = typeof(DefaultValueAttribute);
			const BindingFlags bindingFlags = 
				BindingFlags.Instance
				| BindingFlags.Public
				| BindingFlags.NonPublic
				| BindingFlags.FlattenHierarchy
				;
			Exception caughtException = null;
			PropertyInfo[] propInfo = GetType().GetProperties( bindingFlags );
			if(propInfo != null && propInfo.Length > 0)
			{
				for(int i = 0; i < propInfo.Length; i++)
				{
					PropertyInfo pi = propInfo[i];
					object[] customAttributes = pi.GetCustomAttributes(attributeType, true);
					// Properties without a DefaultValue attribute are left untouched.
					if(customAttributes == null || customAttributes.Length <= 0){ continue; }
					for (int j = 0; j < customAttributes.Length; j++)
					{
						DefaultValueAttribute att = (DefaultValueAttribute)customAttributes[j];
						try
						{
							// The break stops at the first attribute that sets successfully; a
							// failed set moves on to the next attribute.
							pi.SetValue(this, att.Value, null); break;
						} catch(Exception e)
						{
							// Only the most recent failure is kept, so the loop carries on through
							// the rest of the properties. Example: if the second of three
							// defaulted properties throws, the first and third are still set and
							// the second's exception is the one rethrown.
							caughtException = e;
						}
					}
				}
			}
			// IsLoaded is set before any rethrow, so the object counts as loaded even when some
			// defaults failed.
			IsLoaded = true;
			if(caughtException != null){ ExceptionUtility.PreserveStackTraceAndThrow(caughtException); }
			
		}
		public override void Save() {

			ClientConfigBase.Save(this); }
		protected override void ReadXmlItem(XmlReaderHelper helper) {

			// Each handled element returns straight away; any other name falls through to the base
			// reader.
			switch(helper.LocalName)
			{
				case "culture": this.culture = helper.ReadElementAsString(); return;
				case "distributorURL": this.distributorUrl = helper.ReadElementAsString(); return;
				case "publisherName": this.publisherName = helper.ReadElementAsString(); return;
				case "productDownloadURL": this.productDownloadUrl = helper.ReadElementAsString(); return;
				case "supportEmail": this.supportEmail = helper.ReadElementAsString(); return;
				case "supportPageURL": this.supportPageUrl = helper.ReadElementAsString(); return;
				case "helpFileName": this.helpFileName = helper.ReadElementAsString(); return;
				case "processName": this.processName = helper.ReadElementAsString(); return;
				case "hasSmartClient": this.hasSmartClient = helper.ReadElementAsBool(); return;
				case "manifestURL": this.manifestUrl = helper.ReadElementAsString(); return;
				case "manifestApplicationID": this.manifestApplicationId = helper.ReadElementAsString(); return;
				case "licenseFileName": this.licenseFileName = helper.ReadElementAsString(); return;
			}
			base.ReadXmlItem(helper);
		}
		protected override void WriteXmlElements(XmlWriterHelper helper) {
			// Base elements are written before these, and each name matches a case in ReadXmlItem,
			// so a saved file reads back into the same fields.
			base.WriteXmlElements(helper); helper.WriteElement("culture", Culture);
			helper.WriteElement("distributorURL", DistributorURL);
			helper.WriteElement("publisherName", PublisherName);
			helper.WriteElement("productDownloadURL", ProductDownloadURL);
			helper.WriteElement("supportEmail", SupportEmail);
			helper.WriteElement("supportPageURL", SupportPageURL);
			helper.WriteElement("helpFileName", HelpFileName);
			helper.WriteElement("processName", ProcessName);
			helper.WriteElement("hasSmartClient", HasSmartClient);
			helper.WriteElement("manifestURL", ManifestURL);
			helper.WriteElement("manifestApplicationID", ManifestApplicationID);
			helper.WriteElement("licenseFileName", LicenseFileName);
		}
		protected ClientStaticConfigBase(string distributorName, string productName, string fileName): base(distributorName, productName, fileName) {
			// Defaults apply when the base constructor leaves IsLoaded false or when no file
			// exists at FileFullName.
			if(!IsLoaded || !File.Exists(FileFullName)){ LoadDefaultValues(); }
		}
		/// <summary>
		/// Passes empty distributor and product names to the main constructor.
		/// </summary>
		protected ClientStaticConfigBase(string fileName): this("", "", fileName) { }
		/// <summary>
		/// Unlike the other constructors, this one never calls LoadDefaultValues.
		/// </summary>
		protected ClientStaticConfigBase(): base() { }
	}
}
