/*
 * Holds a per-user proxy configuration (active flag, address, port, user name, password) written
 * as XML elements into ProxySettings.dat under the user application data path. Load reads the
 * stored file through the base class, or builds and saves a default one when nothing could be
 * loaded. In both cases it sets the distributor and product names, marks the object as the
 * singleton and publishes it through Instance. ReadXmlItem and WriteXmlElements map the same five
 * element names, and leave base and unknown elements to the base class.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using SyteVia.Common.Types;
using SyteVia.Common.Serialization;
using SyteVia.DriverDetective.ExceptionLogging;


namespace SyteVia.Common.Client
{
    public sealed class ProxySettings: ClientConfigBase
    {
         
        const string FILE_NAME = "ProxySettings.dat";
        /// <summary>
        /// Assigned only by ApplySettings, so Instance is null until Load has run, and afterwards
        /// holds the most recently loaded object.
        /// </summary>
        private static ProxySettings instance;

        public static ProxySettings Instance
        {
            get
            {
                return instance;
            }
        }


        #region Private Member Variables

        private string address = string.Empty;
        private string port = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;
        private string connectionName = string.Empty;
        private bool isActive;

        #endregion


        #region Public Static Members

        /// <summary>
        /// A load error is logged and treated like a missing file: a fresh instance is created,
        /// registered and saved at once, so later loads find a file.
        /// </summary>
        public static ProxySettings Load(string distributorName, string productName)
        {
            ProxySettings settings = null;

            try
            {
                settings = Load<ProxySettings>(distributorName, productName);
            }
            catch (Exception ex)
            {
                ExceptionUtility.HandleException(ex, "Other");
            }

            if (settings == null)
            {
                 
                settings = ClientBase.CreateInstance<ProxySettings>(distributorName, productName);
                ApplySettings(settings, distributorName, productName);
                settings.Save();      //settings file does not exist            
            }
            else
            {
                    // Names are reapplied even to a loaded object, so it carries the caller's
                    // names whatever was read.
                    ApplySettings(settings, distributorName, productName);
            }

            return settings;
        }

        /// <summary>
        /// Does nothing for null; otherwise replaces the static instance, so each Load call
        /// replaces the previous singleton.
        /// </summary>
        private static void ApplySettings(ProxySettings s, string distributorName, string productName)
        {
            if (s != null)
            {
                s.DistributorName = distributorName;
                s.ProductName = productName;
                s.IsSingletonInstance = true;
                instance = s;
            }
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// Order values fix the element sequence; WriteXmlElements writes the elements in this same
        /// order after the base elements.
        /// </summary>
        [XmlElement("isActive", Order = 2)]
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }
        

        [XmlElement("address", Order = 3)]
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        [XmlElement("port", Order = 4)]
        public string Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }

        [XmlElement("userName", Order = 5)]
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }

        [XmlElement("password", Order = 6)]
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        /// <summary>
        /// True only when address, port, user name and password are all null or empty; IsActive
        /// plays no part. Example: setting only Password gives false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (!string.IsNullOrEmpty(Address))
                {
                    return false;
                }
                else if (!string.IsNullOrEmpty(Port))
                {
                    return false;
                }
                else if (!string.IsNullOrEmpty(UserName))
                {
                    return false;
                }
                else
                {
                    return (string.IsNullOrEmpty(Password));
                }
            }
        }

        /// <summary>
        /// True only when both userName and password differ from string.Empty; the test is against
        /// the empty string, not null.
        /// </summary>
        public bool HasAdvancedSetting
        {
            get
            {
                if (userName != string.Empty)
                {
                    return password != string.Empty;
                }

                return false;
            }
        }

        #endregion
        
        #region Client Config Required Methods

        protected override string GetConfigFileDirectory()
        {     
            return UserAppDataPath;           
        }

        /// <summary>
        /// After the base copy, the five proxy fields are copied only when the source is a
        /// ProxySettings; any other type gets the base copy alone.
        /// </summary>
        public override void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            base.CopyFrom(o, parameters);

            if (o is ProxySettings)
            {
                ProxySettings objSettings = (ProxySettings)o;
                (this).address = objSettings.address;
                (this).port = objSettings.port;
                (this).userName = objSettings.userName;
                (this).password = objSettings.password;
                (this).isActive = objSettings.isActive;
            }
        }

        #endregion

        #region Basic Methods

        public override void Save()
        {
            Save<ProxySettings>(this);
        }

        #endregion 

        
        /// <summary>
        /// Called once per element while reading: a known name fills its field, and any other name
        /// goes to the base reader.
        /// </summary>
        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            switch (helper.LocalName)
            {
                case "address":
                    address = helper.ReadElementAsString();
                    break;
                case "port":
                    port = helper.ReadElementAsString();
                    break;
                case "userName":
                    userName = helper.ReadElementAsString();
                    break;
                case "password":
                    password = helper.ReadElementAsString();
                    break;
                case "isActive":
                    isActive = helper.ReadElementAsBool();
                    break;
                default:
                    base.ReadXmlItem(helper);
                    break;
            }
        }

        /// <summary>
        /// Writes the base elements first, then the five proxy values.
        /// </summary>
        protected override void WriteXmlElements(XmlWriterHelper helper)
        {
            base.WriteXmlElements(helper);

            helper.WriteElement("isActive", IsActive);
            helper.WriteElement("address", Address);
            helper.WriteElement("port", Port);
            helper.WriteElement("userName", UserName);
            helper.WriteElement("password", Password);
        }

        public ProxySettings(string distributorName, string productName)
            : base(distributorName, productName, FILE_NAME)
        {

        }

        /// <summary>
        /// Chains to the two-name constructor for the file name, then assigns the proxy values
        /// through the properties.
        /// </summary>
        public ProxySettings(string distributorName, string productName,
            string address, string port,
            string userName, string password, bool isActive)
            : this(distributorName, productName)
        {
            (this).Address = address;
            (this).Port = port;
            (this).UserName = userName;
            (this).Password = password;
            (this).IsActive = isActive;
        }

        public ProxySettings(ProxySettings clone)
            : base(clone)
        {

        }

        /// <summary>
        /// Passes only the file name; the distributor and product names are left to be set later,
        /// as ApplySettings does.
        /// </summary>
        private ProxySettings()
            : base(FILE_NAME)
        {

        }
    }
}
