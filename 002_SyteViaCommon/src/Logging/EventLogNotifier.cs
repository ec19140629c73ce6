/*
 * Formats a logged exception into a multi-line text report and writes it to the Windows event log
 * as an error entry. Callers pass either a raw exception, which is first wrapped in a
 * TalroroLogEntry, or a ready LogEntry. Both paths end in Notify(LogEntry), which builds the body
 * with BuildFormattedBody and hands it to EventLog.WriteEntry. Labels come from the resource
 * strings, and SafeDisplay puts a not-available text in place of null values. Failures while
 * formatting or writing are caught and only printed to the console.
 */
using SyteVia.DriverDetective.ExceptionLogging;
using SyteVia.Common.Client;
using System.Diagnostics;
using SyteVia.DriverDetective.ExceptionLogging.CustomExceptions;
using System;

namespace SyteVia.Common.Logging
{

	#region public class EventLogNotifier
    public class EventLogNotifier : INotificationProvider
    {
        /// <summary>
        /// Builds the body as "label: value" lines in three blocks: the main exception, one
        /// indented block per inner exception, and machine and process details after a dashed
        /// separator. It reads logEntry.Exception without a null check, so an entry with no
        /// exception throws here, and Notify catches that.
        /// </summary>
        static string BuildFormattedBody(LogEntry logEntry)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.Timestamp, logEntry.TimeStamp.ToString(), Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.ExceptionCaught, logEntry.Exception.ExceptionName, Environment.NewLine));
            sb.Append(string.Format("{0}{1}", Properties.Resources.ExceptionInfo, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.LocalTime, logEntry.TimeStamp.ToLocalTime().ToString(), Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.Type, logEntry.FullName, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.Message, logEntry.Exception.Message, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.Source, SafeDisplay(logEntry.Exception.Source), Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.TargetSite, SafeDisplay(logEntry.Exception.TargetSite), Environment.NewLine));
            // Each stack trace line break is followed by a tab so the frames stay visually
            // indented in the event text.
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.StackTrace, SafeDisplay(logEntry.Exception.StackTrace).Replace("\n", "\n\t"), Environment.NewLine));

            // A null InnerException array skips the inner block, and an empty array writes nothing
            // either. Inner headers get one tab and their fields two, so with two inner
            // exceptions, two indented blocks follow in array order.
            if (logEntry.InnerException != null)
            {
                for (int i = 0; i < logEntry.InnerException.Length; i++)
                {
                    ExceptionData ed = logEntry.InnerException[i];

                    sb.Append(string.Format("{0}{1}{2}", "\t", Properties.Resources.InnerExceptionInfo, Environment.NewLine));
                    sb.Append(string.Format("{0}{0}{1}: {2}{3}", "\t", Properties.Resources.Message, ed.Message, Environment.NewLine));
                    sb.Append(string.Format("{0}{0}{1}: {2}{3}", "\t", Properties.Resources.Source, ed.Source, Environment.NewLine));
                    sb.Append(string.Format("{0}{0}{1}: {2}{3}", "\t", Properties.Resources.TargetSite, SafeDisplay(ed.TargetSite), Environment.NewLine));
                    sb.Append(string.Format("{0}{0}{1}: {2}{3}", "\t", Properties.Resources.StackTrace, SafeDisplay(ed.StackTrace).Replace("\n", "\n\t"), Environment.NewLine));
                }
            }

            sb.Append(string.Format("--------------------------------------{0}", Environment.NewLine));
            sb.Append(string.Format("{0}{1}", Properties.Resources.AdditionalInfo, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.MachineName, logEntry.MachineName, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.Assembly, logEntry.FullName, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.AppDomain, logEntry.AppDomainName, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.ThreadID, logEntry.ThreadIdentity, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.ThreadName, logEntry.ThreadName, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.WindowsID, logEntry.WindowsIdentity, Environment.NewLine));
            sb.Append(string.Format("{0}: {1}{2}", Properties.Resources.ProcessName, logEntry.ProcessName, Environment.NewLine));

            return sb.ToString();

        }

        /// <summary>
        /// Returns the not-available resource text when o is null, otherwise o's own ToString
        /// result. It is used for fields that may be missing.
        /// </summary>
        static string SafeDisplay(object o)
        {
            if (o == null)
                return Properties.Resources.NotAvailable;

            return o.ToString();
        }
        #region INotificationProvider Members
        public void Notify(Exception ex, ExceptionTypes exceptionType, ExtendedPropertyCollection extendedProperties)
        {
            // The exception type's integer value becomes the event ID of the new entry, which also
            // carries the extra properties.
            TalroroLogEntry logEntry = new TalroroLogEntry(ex, (int)exceptionType, extendedProperties);

            Notify(logEntry);
        }
        #endregion

        public void Notify(LogEntry logEntry)
        {
            try
            {
                // The event source name is the ApplicationName resource format filled with the
                // product name from the shared client config. Entries are always written as errors
                // with category 0.
                EventLog.WriteEntry(string.Format(Properties.Resources.ApplicationName, ClientStaticConfigBase.Instance.ProductName), BuildFormattedBody(logEntry), EventLogEntryType.Error, logEntry.EventID, 0);
            }
            catch (Exception e)
            {
                // Any failure here, whether a bad source, an out-of-range event ID or an exception
                // while building the body, only reaches the console. Notify does not pass it on to
                // its caller, and the entry is not written.
                Console.WriteLine(e.Message);
            }
        }
    }
	#endregion
}
