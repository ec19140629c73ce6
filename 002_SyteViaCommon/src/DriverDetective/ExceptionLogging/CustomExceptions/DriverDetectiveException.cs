using System;

namespace SyteVia.DriverDetective.ExceptionLogging.CustomExceptions
{
    /// <summary>
    /// Wraps an exception with the kind of error it stands for.
    /// </summary>
    [Serializable]
    public class DriverDetectiveException : Exception
    {
        public DriverDetectiveException(ExceptionTypes exceptionType, string message, Exception innerException)
            : base(message, innerException)
        {
            this.ExceptionType = exceptionType;
        }

        public ExceptionTypes ExceptionType { get; private set; }
    }
}
