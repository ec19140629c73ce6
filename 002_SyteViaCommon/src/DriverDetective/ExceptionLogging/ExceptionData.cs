/*
 * Copies an exception's type names, message, source, target method and stack trace into strings
 * for logging.
 */
using System;

namespace SyteVia.DriverDetective.ExceptionLogging
{
    /// <summary>
    /// The fields of one exception as plain strings, so XmlSerializer can write and read them.
    /// </summary>
    [Serializable]
    public class ExceptionData
    {
        #region Constructors

        /// <summary>
        /// XmlSerializer needs this constructor to create the object when it reads.
        /// </summary>
        public ExceptionData()
        {
        }

        public ExceptionData(Exception ex)
        {
            // The assembly-qualified name can be loaded back with Type.GetType, while
            // ExceptionName holds only the namespace and type name.
            this.ExceptionType = ex.GetType().AssemblyQualifiedName;
            this.ExceptionName = ex.GetType().FullName;
            this.Message = ex.Message;
            this.Source = ex.Source;
            // TargetSite is null for an exception that was never thrown, so it is kept as null
            // rather than converted.
            this.TargetSite = (ex.TargetSite == null) ? null : ex.TargetSite.ToString();
            this.StackTrace = ex.StackTrace;
        }

        #endregion

        #region Properties

        public string ExceptionType { get; set; }

        public string ExceptionName { get; set; }

        public string Message { get; set; }

        public string Source { get; set; }

        public string TargetSite { get; set; }

        public string StackTrace { get; set; }

        #endregion
    }
}
