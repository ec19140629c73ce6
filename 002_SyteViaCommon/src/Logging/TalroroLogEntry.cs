using System;
using System.Configuration;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using SyteVia.DriverDetective.ExceptionLogging;

namespace SyteVia.Common.Logging
{
	#region public class TalroroLogEntry
    /// <summary>
    /// Class that represents a log entry.
    /// </summary>
    [Serializable()]
    [XmlRoot("logEntry")]
    [XmlType("logEntry")]
    public class TalroroLogEntry : LogEntry
    {
        LogEntryLevels _LogLevel;

        [XmlElement("logLevel")]
        public LogEntryLevels LogLevel
        {
            get
            {
                return _LogLevel;
            }
            set
            {
                _LogLevel = value;
            }
        }

        string _LoggingApplication;

        [XmlElement("loggingApplication")]
        public string LoggingApplication
        {
            get
            {
                // The config value under ErrorApplication wins over the product name; the result
                // is cached in the field, so later calls keep the first non-empty value found.
                if (string.IsNullOrEmpty(_LoggingApplication))
                {
                    // try the application config settings
                    try
                    {
                        // check the app config file settings
                        _LoggingApplication =
                            System.Configuration.ConfigurationManager.AppSettings["ErrorApplication"];
                    }
                    catch { }
                }
                // Falls back to the Windows Forms product name; failures are swallowed, so the
                // property may still return null or empty.
                if (string.IsNullOrEmpty(_LoggingApplication))
                {
                    try
                    {
                        _LoggingApplication = System.Windows.Forms.Application.ProductName;
                    }
                    catch { }
                }
                return _LoggingApplication;
            }
            set
            {
                _LoggingApplication = value;
            }
        }

        string _LoggingApplicationVersion;

        [XmlElement("loggingApplicationVersion")]
        public string LoggingApplicationVersion
        {
            get
            {
                // Parsing through Version means a product version that is not in a dotted numeric
                // form throws, is swallowed, and leaves the value empty; a valid one is
                // normalized, so 1.2.3 stays 1.2.3.
                if (string.IsNullOrEmpty(_LoggingApplicationVersion))
                {
                    try
                    {
                        _LoggingApplicationVersion =
                            new Version(Application.ProductVersion).ToString();
                    }
                    catch { }
                }

                return _LoggingApplicationVersion;
            }
            set
            {
                _LoggingApplicationVersion = value;
            }
        }


        string _LoggingApplicationCulture;

        [XmlElement("loggingApplicationCulture")]
        public string LoggingApplicationCulture
        {
            get
            {
                // Uses the current input language culture, not the thread culture; failures leave
                // the value empty.
                if (string.IsNullOrEmpty(_LoggingApplicationCulture))
                {
                    try
                    {
                        _LoggingApplicationCulture =
                            InputLanguage.CurrentInputLanguage.Culture.Name;
                    }
                    catch { }
                }

                return _LoggingApplicationCulture;
            }
            set
            {
                _LoggingApplicationCulture = value;
            }
        }


        /// <summary>
        /// Returns null when the XML deserializes to something that is not a T; malformed XML
        /// throws.
        /// </summary>
        public static T FromXML<T>(string xml) where T : LogEntry
        {
            System.Xml.Serialization.XmlSerializer xs =
                new System.Xml.Serialization.XmlSerializer(typeof(T));
            return xs.Deserialize(new StringReader(xml)) as T;
        }

        /// <summary>
        /// CollectIntrinsicProperties override that adds in logging application items to the collection
        /// </summary>
        protected override void CollectIntrinsicProperties()
        {
            // Base properties are collected first, then exception data, then the application
            // fields; since AddExtendedPropertyValue skips keys already present, earlier entries
            // win, so an exception Data key named LoggingApplication hides the real application
            // name.
            base.CollectIntrinsicProperties();

            MoveExceptionDataToExtendedPropertyCollection(OriginalException);

            this.AddExtendedPropertyValue("LoggingApplication", this.LoggingApplication);
            this.AddExtendedPropertyValue("LoggingApplicationVersion", this.LoggingApplicationVersion);
            this.AddExtendedPropertyValue("LoggingApplicationCulture", this.LoggingApplicationCulture);
        }


        /// <summary>
        /// Walks the exception and each inner exception recursively, copying Data entries; any
        /// failure on one entry or level is swallowed so logging itself never throws from here.
        /// </summary>
        protected virtual void MoveExceptionDataToExtendedPropertyCollection(Exception ex)
        {
            // If exception is null, it can't have Data
            if (ex == null)
                return;

            // If exception Data is null or it has no data, there is no
            // need to move any entries
            if (ex.Data == null || ex.Data.Count == 0)
                return;

            // Loop over each collection item and add the data to our
            // extended property collection
            try
            {
                // Loop over all the items in the Data collection
                foreach (object key in ex.Data.Keys)
                {
                    // Keys that are not strings are added under their text.
                    try
                    {
                        // Get the value
                        object value = ex.Data[key];

                        // Add the value to the extended property collection
                        this.AddExtendedPropertyValue(key.ToString(), value);
                    }
                    catch
                    {
                        // go on with the next one
                    }
                }
            }
            catch
            {
            }

            // go on with the InnerException
            try
            {
                // Recursion depth follows the inner exception chain; a null inner exception ends
                // it at the null check.
                this.MoveExceptionDataToExtendedPropertyCollection(ex.InnerException);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignores empty keys and keeps the first value for a key; null values are stored as an
        /// empty string, others as their ToString text.
        /// </summary>
        protected virtual void AddExtendedPropertyValue(string key, object value)
        {
            if (string.IsNullOrEmpty(key))
                return;

            if (this.ExtendedProperties == null)
                this.ExtendedProperties = new ExtendedPropertyCollection();

            if (this.ExtendedProperties.Contains(key))
                return;

            if (value == null)
                value = string.Empty;

            this.ExtendedProperties.Add(key, value.ToString());
        }

        /// <summary>
        /// A parameterless constructor is needed for XML serialization.
        /// </summary>
        public TalroroLogEntry()
        {
        }

        /// <summary>
        /// Creates a LogEntry instance for a given Exception
        /// </summary>
        /// <param name="ex">The Exception to create the LogEntry for</param>
        public TalroroLogEntry(Exception ex, int eventID)
            : base(ex, eventID)
        {
            // if we are passed in an exception as part of the constructor, most of the time it is because
            // we have caught it and we are now logging it.
            if (ex != null)
                _LogLevel = LogEntryLevels.Error;
        }

        /// <summary>
        /// Creates a LogEntry instance for a given Exception and ExtendedPropertyCollection
        /// </summary>
        /// <param name="ex">The Exception to create the LogEntry for</param>
        /// <param name="extendedProperties">An ExtendedPropertyCollection that will be included/appended to the LogEntry</param>
        public TalroroLogEntry(Exception ex, int eventID, ExtendedPropertyCollection extendedProperties)
            : base(ex, eventID, extendedProperties)
        {
            // if we are passed in an exception as part of the constructor, most of the time it is because
            // we have caught it and we are now logging it.
            if (ex != null)
                _LogLevel = LogEntryLevels.Error;
        }
    }
	#endregion

    #region public enum LogEntryLevels
    /// <summary>
    /// an enum that defines LogEntry Levels
    /// </summary>
    public enum LogEntryLevels
    {
        /// <summary>
        /// Numeric values are fixed so that comparisons by severity order stay valid, Debug lowest
        /// and Fatal highest.
        /// </summary>
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }
    #endregion
}
