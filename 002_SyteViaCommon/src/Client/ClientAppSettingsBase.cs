using System;
using System.Configuration;
using System.Resources;

namespace SyteVia.Common.Client
{
	/// <summary>
	/// Application settings and configuration management class.
	/// </summary>
	public abstract class ClientAppSettingsBase : ApplicationSettingsBase
	{
		#region Class Constructor (Static)

		/// <summary>
		/// Static constructor for the class.
		/// </summary>
		static ClientAppSettingsBase()
		{
			_SyncLock = new object();
			m_DefaultCurrentSchemaVersion = new Version(1, 0, 0, 0);
		}

		#endregion

		#region Private Variables

		private static readonly Version m_DefaultCurrentSchemaVersion;

		#endregion

		#region Protected Variables

		protected static object _SyncLock;

		#endregion

		#region Private Static Variables

		private static ClientAppSettingsBase m_Instance;

		#endregion

		#region Private Instance Variables

		private string m_DistributorName;
		private string m_ProductName;
		private ProxySettings m_ProxySettings;
		private DownloadSettings m_DownloadSettings;
		private Version m_SavedSchemaVersion;

		#endregion

		#region Public Static Properties

		/// <summary>
		/// Gets an instance of a ClientAppSettingsBase.
		/// </summary>
		public static ClientAppSettingsBase Instance
		{
			get
			{
				return m_Instance;
			}
			private set
			{
				// The assignment is made under _SyncLock, which subclasses share.
				lock (_SyncLock)
				{
					m_Instance = value;
				}
			}
		}

		#endregion

		#region Public Static Methods

		#region CreateInstance<T>(string distributorName, string productName)

		/// <summary>
		/// Gets an instance of an application settings object.
		/// </summary>
		/// <typeparam name="T">Type of instance to create.</typeparam>
		/// <param name="distributorName">Name of the distributor.</param>
		/// <param name="productName">Name of the product.</param>
		/// <returns></returns>
		public static T CreateInstance<T>(string distributorName, string productName) where T : ClientAppSettingsBase
		{
			// Activator here finds only public constructors. T needs a public (string, string)
			// constructor, or this throws.
			return Activator.CreateInstance(typeof(T), distributorName, productName) as T;
		}

		#endregion

		#endregion

		#region Constructor

		#region ClientAppSettingsBase(string distributorName, string productName)

		/// <summary>
		/// Constructor for the class.
		/// </summary>
		/// <param name="distributorName">Name of the distributor.</param>
		/// <param name="productName">Name of the product.</param>
		protected ClientAppSettingsBase(string distributorName, string productName)
			: base(productName)
		{
			m_DistributorName = distributorName;
			m_ProductName = productName;
			// This runs inside the base constructor, before the derived constructor body.
			// Overrides of CurrentSchemaVersion or UpgradeRequired must not rely on fields the
			// subclass sets in its own constructor.
			CheckForUpgrade();
		}

		#endregion

		#region ClientAppSettingsBase(string distributorName, string productName, IComponent component)

		/// <summary>
		/// Constructor for the class.
		/// </summary>
		/// <param name="distributorName">Name of the distributor</param>
		/// <param name="productName">Name of the product.</param>
		/// <param name="component">Containing component.</param>
		protected ClientAppSettingsBase(string distributorName, string productName, System.ComponentModel.IComponent component)
			: base(component, productName)
		{
			m_DistributorName = distributorName;
			m_ProductName = productName;
			CheckForUpgrade();
		}

		#endregion

		#region ClientAppSettingsBase()

		/// <summary>
		/// Constructor for the class.
		/// </summary>
		protected ClientAppSettingsBase()
			: base()
		{
			// DistributorName and ProductName stay null on this path, and those nulls are what the
			// lazy Load calls receive.
			CheckForUpgrade();
		}

		#endregion

		#endregion

		#region Public Instance Properties

		#region DistributorName

		/// <summary>
		/// Gets the name of the distributor.
		/// </summary>
		public string DistributorName
		{
			get { return m_DistributorName; }
		}

		#endregion

		#region ProductName

		/// <summary>
		/// Gets the name of the product.
		/// </summary>
		public string ProductName
		{
			get { return m_ProductName; }
		}

		#endregion

		#region CurrentSchemaVersion

		/// <summary>
		/// Gets the current schema version to use.
		/// </summary>
		protected virtual Version CurrentSchemaVersion
		{
			get { return m_DefaultCurrentSchemaVersion; }
		}

		#endregion

		#region UpgradeRequired

		/// <summary>
		/// Gets a value indicating whether the application needs to upgrade its settings.
		/// </summary>
		protected virtual bool UpgradeRequired
		{
			get { return (CurrentSchemaVersion > SavedSchemaVersion); }
		}

		#endregion

		#region ProxySettings

		/// <summary>
		/// Gets or sets proxy server settings.
		/// </summary>
		public virtual ProxySettings ProxySettings
		{
			get
			{
				if (m_ProxySettings == null)
				{
					// This object edits a clone of the shared instance, so changes reach other
					// users only when Save copies them back.
					if (SyteVia.Common.Client.ProxySettings.Instance != null)
						m_ProxySettings = (ProxySettings)SyteVia.Common.Client.ProxySettings.Instance.Clone();
					else
					{
						// Load is expected to populate the shared Instance, which is cloned on the
						// next line.
						SyteVia.Common.Client.ProxySettings.Load(DistributorName, ProductName);
						m_ProxySettings = (ProxySettings)SyteVia.Common.Client.ProxySettings.Instance.Clone();
					}
				}

				return m_ProxySettings;
			}
			protected set
			{
				m_ProxySettings = value;
			}
		}

		#endregion

		#region DownloadSettings

		/// <summary>
		/// Gets or sets download settings.
		/// </summary>
		public virtual DownloadSettings DownloadSettings
		{
			get
			{
				if (m_DownloadSettings == null)
				{
					// Same clone-on-first-read rule as ProxySettings.
					if (SyteVia.Common.Client.DownloadSettings.Instance != null)
						m_DownloadSettings = (DownloadSettings)SyteVia.Common.Client.DownloadSettings.Instance.Clone();
					else
					{
						SyteVia.Common.Client.DownloadSettings.Load(DistributorName, ProductName);
						m_DownloadSettings = (DownloadSettings)SyteVia.Common.Client.DownloadSettings.Instance.Clone();
					}
				}

				return m_DownloadSettings;
			}
			protected set
			{
				m_DownloadSettings = value;
			}
		}

		#endregion

		#region FirstRun

		/// <summary>
		/// Gets or sets whether application is first run.
		/// </summary>
		[UserScopedSettingAttribute()]
		[DefaultSettingValueAttribute("true")]
		public virtual bool FirstRun
		{
			get
			{
				// The stored value is converted rather than cast, so a string "true" from the
				// default also yields true.
				return Convert.ToBoolean(this["FirstRun"]);
			}
			set
			{
				this["FirstRun"] = value;
			}
		}

		#endregion

		#region SavedSchemaVersion

		/// <summary>
		/// Gets or sets the saved schema version.
		/// </summary>
		[UserScopedSettingAttribute()]
		[SettingsSerializeAsAttribute(SettingsSerializeAs.Binary)]
		[DefaultSettingValueAttribute(null)]
		public Version SavedSchemaVersion
		{
			get 
			{
				if (m_SavedSchemaVersion == null)
				{
					// A missing stored value is treated as the default version. The result is
					// cached, so later reads skip the settings lookup.
					if (this["SavedSchemaVersion"] == null)
						m_SavedSchemaVersion = m_DefaultCurrentSchemaVersion;
					else
						m_SavedSchemaVersion = (Version)this["SavedSchemaVersion"];
				}
				return m_SavedSchemaVersion;
			}
			private set
			{
				// The store and the cache are set together so the getter never returns a stale
				// cached version.
				this["SavedSchemaVersion"] = value;
				m_SavedSchemaVersion = value;
			}
		}

		#endregion

		#endregion

		#region Public Instance Methods

		#region Save()

		/// <summary>
		/// Called to save application settings.
		/// </summary>
		public override void Save()
		{
			// The base settings are written first, then any proxy and download copies.
			base.Save();

			// A null field means the property was never read, so there is nothing of its own to
			// save.
			if (m_ProxySettings != null)
			{
				#region Proxy Settings

				m_ProxySettings.Save();

				// A failure while pushing into the shared instance is swallowed, so Save still
				// goes on to the download settings.
				try
				{
					if (SyteVia.Common.Client.ProxySettings.Instance != null)
						SyteVia.Common.Client.ProxySettings.Instance.CopyFrom(m_ProxySettings);
				}
				catch
				{
				}

				#endregion
			}

			if (m_DownloadSettings != null)
			{
				#region Download Settings

				m_DownloadSettings.Save();

				// Ignored for the same reason as the proxy copy, so a failure here does not undo
				// the file save above.
				try
				{
					if (SyteVia.Common.Client.DownloadSettings.Instance != null)
						SyteVia.Common.Client.DownloadSettings.Instance.CopyFrom(m_DownloadSettings);
				}
				catch
				{
				}

				#endregion
			}
		}

		#endregion

		#region Upgrade()

		/// <summary>
		/// Peforms setting upgrades.
		/// </summary>
		public override void Upgrade()
		{
			base.Upgrade();
			// This must follow base.Upgrade so that UpgradeRequired turns false once the old
			// values are in place.
			SavedSchemaVersion = CurrentSchemaVersion;
		}
		#endregion

		#endregion

		#region Protected Instance Methods

		#region CheckForUpgrade()
		/// <summary>
		/// Called to check if an upgrade is needed.
		/// </summary>
		protected void CheckForUpgrade()
		{
			if (UpgradeRequired)
			{
				// Upgrade pulls values from the previous version and records the new schema
				// version. Save then persists both, so the next start sees matching versions and
				// skips this step.
				Upgrade();
				Save();
			}
		}
		#endregion

		#region ContainsProperty(string propertyName)
		/// <summary>
		/// Checks if the settings contains a property.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <returns></returns>
		protected bool ContainsProperty(string propertyName)
		{
			foreach (SettingsProperty settingsProperty in Properties)
			{
				// Names match without regard to case, so "firstrun" finds "FirstRun".
				if (string.Compare(propertyName, settingsProperty.Name, true) == 0)
					return true;
			}
			return false;
		}
		#endregion

		#region SetAsSingletonInstance()

		/// <summary>
		/// Called to set this as the current singleton instance.
		/// </summary>
		public void SetAsSingletonInstance()
		{
			// Other code reads this object through the static Instance from then on. A later call
			// replaces it.
			Instance = this;
		}

		#endregion

		#endregion
	}
}
