using System;
using System.Configuration;
using SyteVia.DriverDetective.ExceptionLogging.Configuration;

namespace SyteVia.DriverDetective.ExceptionLogging
{
    /// <summary>
    /// Passes exceptions to the handler that the configuration section "exceptionHandling" names.
    /// </summary>
    public static class ExceptionProvider
    {
        public static void HandleException(Exception ex, string managerName)
        {
            HandleException(ex, managerName, null);
        }

        /// <summary>
        /// A null exception, or a name that no handler is configured under, reports nothing.
        /// </summary>
        public static void HandleException(Exception ex, string managerName, ExtendedPropertyCollection extendedProperties)
        {
            ExceptionHandlingSection section = ConfigurationManager.GetSection(ExceptionHandlingSection.SECTION_NAME) as ExceptionHandlingSection;
            if (ex == null || section == null || section.ExceptionHandlers[managerName] == null)
            {
                return;
            }

            ExceptionHandlerElement handler = section.ExceptionHandlers[managerName];
            ExceptionManagerBase manager = (ExceptionManagerBase)Activator.CreateInstance(Type.GetType(handler.Type, true), handler, extendedProperties);
            manager.HandleException(ex);
        }

        /// <summary>
        /// Sets the value under key in the exception's Data, replacing one already there.
        /// </summary>
        public static void SetExceptionData(Exception ex, string key, string value)
        {
            ex.Data[key] = value;
        }
    }
}
