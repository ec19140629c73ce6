/*
 * Builds a log record from an exception. The constructor stores the exception, the event ID and
 * the extra properties, and then CollectIntrinsicProperties stamps the time, machine, thread, user
 * and process. It also turns the exception and its chain of inner exceptions into ExceptionData.
 * The parameterless constructor leaves everything unset for XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;

namespace SyteVia.DriverDetective.ExceptionLogging
{
    /// <summary>
    /// One logged exception with the facts of the process and thread that logged it.
    /// </summary>
    [Serializable]
    public class LogEntry
    {
        #region Constructors

        public LogEntry()
        {
        }

        public LogEntry(Exception ex, int eventID)
            : this(ex, eventID, null)
        {
        }

        /// <summary>
        /// OriginalException must be set before CollectIntrinsicProperties runs, since that method
        /// reads it. Because it is a virtual call made from the constructor, an override runs
        /// before a subclass's own constructor body.
        /// </summary>
        public LogEntry(Exception ex, int eventID, ExtendedPropertyCollection extendedProperties)
        {
            this.OriginalException = ex;
            this.EventID = eventID;
            this.ExtendedProperties = extendedProperties;
            this.CollectIntrinsicProperties();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The live Exception object is not written to XML; its contents reach the file through
        /// Exception and InnerException.
        /// </summary>
        [XmlIgnore]
        public Exception OriginalException { get; set; }

        public ExtendedPropertyCollection ExtendedProperties { get; set; }

        public ExceptionData Exception { get; set; }

        public ExceptionData[] InnerException { get; set; }

        public DateTime TimeStamp { get; set; }

        public int EventID { get; set; }

        /// <summary>
        /// The assembly-qualified name of the exception's type.
        /// </summary>
        public string FullName { get; set; }

        public string MachineName { get; set; }

        public string AppDomainName { get; set; }

        public string ThreadIdentity { get; set; }

        public string ThreadName { get; set; }

        public string WindowsIdentity { get; set; }

        public string ProcessName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the entry from the original exception, its inner exceptions and the running
        /// process.
        /// </summary>
        protected virtual void CollectIntrinsicProperties()
        {
            this.TimeStamp = DateTime.UtcNow;
            this.MachineName = Environment.MachineName;
            this.AppDomainName = AppDomain.CurrentDomain.FriendlyName;
            this.ThreadIdentity = Thread.CurrentThread.ManagedThreadId.ToString();
            this.ThreadName = Thread.CurrentThread.Name;
            this.WindowsIdentity = Environment.UserName;
            this.ProcessName = Process.GetCurrentProcess().ProcessName;

            // With a null exception, only the process and thread facts are filled, and Exception,
            // FullName and InnerException stay null.
            if (this.OriginalException != null)
            {
                this.Exception = new ExceptionData(this.OriginalException);
                this.FullName = this.OriginalException.GetType().AssemblyQualifiedName;

                List<ExceptionData> inner = new List<ExceptionData>();
                // The chain is walked from the outermost inner exception down. For A wrapping B
                // wrapping C, InnerException becomes [B, C], and an exception with no inner one
                // gives an empty array.
                for (Exception ex = this.OriginalException.InnerException; ex != null; ex = ex.InnerException)
                {
                    inner.Add(new ExceptionData(ex));
                }
                this.InnerException = inner.ToArray();
            }
        }

        #endregion
    }
}
