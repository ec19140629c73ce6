using System.Configuration;

namespace SyteVia.DriverDetective.ExceptionLogging.Configuration
{
    /// <summary>
    /// One named exception handler: the ExceptionManagerBase type that handles the exception and
    /// the INotificationProvider type that reports it.
    /// </summary>
    public class ExceptionHandlerElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }

        [ConfigurationProperty("notificationProvider", IsRequired = true)]
        public string NotificationProvider
        {
            get { return (string)this["notificationProvider"]; }
            set { this["notificationProvider"] = value; }
        }
    }
}
