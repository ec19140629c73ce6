using System.Xml;
using System.Xml.Serialization;
using System.Globalization;

namespace SyteVia.Common.FileDownloader
{
    /// <summary>
    /// Holds the downloader's culture name as read through XML serialization.
    /// </summary>
    public class DownloaderConfig : IDownloaderConfig
    {

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloaderConfig"/> class.
        /// </summary>
        public DownloaderConfig()
            : base()
        {
        }
        #endregion

        #region Public Instance Properties
        /// <summary>
        /// Gets or sets a string with the culture to use for the downloader globalization.
        /// </summary>
        /// <value>The culture to use.</value>
        [XmlElement("culture")]
        public string Culture
        {
            get 
            {
                return culture;
            }
            set
            {
                culture = value;
            }
        }
        #endregion

        /// <summary>
        /// Sets the threads culture.
        /// </summary>
        /// <returns>
        /// <value>true</value> if the Culture property contains a valid culture;
        /// otherwise, <value>false</value>
        /// </returns>
        public bool SetThreadCulture()
        {
            // No culture configured means the thread culture is left untouched.
            if (culture == null)
                return false;

            try
            {
                // Only the UI culture changes, so resource lookup follows it while number and date
                // formatting keep the current culture; an unknown culture name throws and is
                // reported as false.
                System.Threading.Thread.CurrentThread.CurrentUICulture =
                    new CultureInfo(culture);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #region Private fields
        private string culture;
        #endregion
     
    }
}
