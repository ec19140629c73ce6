namespace SyteVia.DriverDetective.ExceptionLogging
{
    /// <summary>
    /// Where an exception came from; its value becomes the event ID of the log entry.
    /// </summary>
    public enum ExceptionTypes
    {
        LocalError = 1,
        WebServiceError = 2
    }
}
