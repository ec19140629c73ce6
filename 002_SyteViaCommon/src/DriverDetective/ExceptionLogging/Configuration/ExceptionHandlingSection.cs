/*
 * Maps the "exceptionHandling" configuration section to a collection of handler elements keyed by
 * their name.
 */
using System.Configuration;

namespace SyteVia.DriverDetective.ExceptionLogging.Configuration
{
    /// <summary>
    /// The configuration section "exceptionHandling" that lists the exception handlers by name.
    /// </summary>
    public class ExceptionHandlingSection : ConfigurationSection
    {
        public const string SECTION_NAME = "exceptionHandling";

        /// <summary>
        /// The empty name with IsDefaultCollection places the handler elements directly inside the
        /// section, with no wrapping element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ExceptionHandlerElementCollection ExceptionHandlers
        {
            get { return (ExceptionHandlerElementCollection)this[""]; }
        }
    }

    [ConfigurationCollection(typeof(ExceptionHandlerElement))]
    public class ExceptionHandlerElementCollection : SyteVia.Common.Configuration.ConfigurationElementCollection<ExceptionHandlerElement>
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ExceptionHandlerElement();
        }

        /// <summary>
        /// Name is the key, so ExceptionProvider's lookup by manager name finds the handler through
        /// it.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ExceptionHandlerElement)element).Name;
        }
    }
}
