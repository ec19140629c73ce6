using System;

namespace SyteVia.DriverDetective.ExceptionLogging
{
    /// <summary>
    /// Reports a handled exception somewhere, such as the event log.
    /// </summary>
    public interface INotificationProvider
    {
        void Notify(Exception ex, ExceptionTypes exceptionType, ExtendedPropertyCollection extendedProperties);
    }
}
