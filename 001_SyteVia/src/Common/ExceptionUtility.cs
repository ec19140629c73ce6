using System;
using System.Reflection;
using System.Text;

namespace SyteVia.Common
{
    /// <summary>
    /// Provides utility methods used for exception handling.
    /// </summary>
    internal static class ExceptionUtility
    {
        public static string GetExceptionString(Exception ex)
        {
            // Depth 0 means the top exception gets no tab indent.
            return GetExceptionString(ex, 0);
        }

        /// <summary>
        /// Each inner exception recurses with depth + 1, so every level is indented by one more
        /// tab.
        /// </summary>
        private static string GetExceptionString(Exception ex, int depth)
        {
            // A null exception yields an empty string rather than throwing.
            if (ex == null) return string.Empty;

            var sb = new StringBuilder();

            // Whatever was appended before a failure is still returned, so callers get partial
            // text instead of an exception.
            try
            {
                sb.AppendLine();
                sb.AppendLine(string.Format("{0}Exception Type:        {1}", new string('\t', depth), ex.GetType().Name));
                sb.AppendLine(string.Format("{0}Exception Message:     {1}", new string('\t', depth), ex.Message));
                sb.AppendLine(string.Format("{0}Exception Source:      {1}", new string('\t', depth), ex.Source));
                sb.AppendLine(string.Format("{0}Exception Stack Trace: {1}", new string('\t', depth), ex.StackTrace));
                sb.AppendLine(string.Format("{0}Exception Target Site: {1}", new string('\t', depth), ex.TargetSite));

                if ((ex.Data != null) && (ex.Data.Count > 0))
                {
                    // Keys may be of any type; each is printed through string.Format.
                    foreach (object key in ex.Data.Keys)
                    {
                        try
                        {
                            string value = SafeValue.String(ex.Data[key]);
                            // Null, DBNull, empty and unconvertible values all print as "- Key
                            // Only -".
                            if (!string.IsNullOrEmpty(value))
                            {
                                sb.AppendLine(string.Format("{0}{1}: {2}", new string('\t', depth), key, value));
                            }
                            else
                            {
                                sb.AppendLine(string.Format("{0}{1}: - Key Only -", new string('\t', depth), key));
                            }
                        }
                        catch
                        {
                            //skip entries that cannot be listed.
                        }
                    }
                }

                if (ex.InnerException != null)
                {
                    // Banner lines use depth + 1 to line up with the indented inner exception
                    // text.
                    sb.AppendLine(string.Format("{0}-------------------------------------------------------------------------------------------", new string('\t', depth + 1)));
                    sb.AppendLine(string.Format("{0}---------------------------------- Begin Inner Exception ----------------------------------", new string('\t', depth + 1)));
                    sb.Append(GetExceptionString(ex.InnerException, depth + 1));
                    sb.AppendLine(string.Format("{0}---------------------------------- End Inner Exception ------------------------------------", new string('\t', depth + 1)));
                    sb.AppendLine(string.Format("{0}-------------------------------------------------------------------------------------------", new string('\t', depth + 1)));
                }
            }
            catch
            {
                // Exception logging function never breaks flow.       
            }

            return sb.ToString();
        }
        
        /// <summary>
        /// Synopsis: Call internal exception method PreserveStackTrace.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void PreserveStackTrace(Exception exception)
        {
            if (exception == null) return;

            // Found by reflection because the method is non-public; if the runtime has no such
            // method, Invoke throws a NullReferenceException.
            MethodInfo preserveStackTrace = typeof(Exception).GetMethod("InternalPreserveStackTrace", BindingFlags.Instance | BindingFlags.NonPublic);
            // Records the current stack trace so that the rethrow in PreserveStackTraceAndThrow
            // adds to it instead of replacing it.
            preserveStackTrace.Invoke(exception, null);
        }

        /// <summary>
        /// Synopsis: Call internal exception method PreserveStackTrace and rethrow.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void PreserveStackTraceAndThrow(Exception exception)
        {
            // A null exception returns normally, so callers cannot rely on this method always
            // throwing.
            if (exception == null) return;

            PreserveStackTrace(exception);
            // Rethrowing the same instance keeps its type, message and Data.
            throw exception;
        }

        /// <summary>
        /// Synopsis: Iterates all items of Data on the source and creates a copy entry on the target
        ///   exception instance.
        /// </summary>
        /// <param name="sourceException">Exception to be copied.</param>
        /// <param name="targetException">Exception to copy from the source exception.</param>
        public static void CopyExceptionData(Exception sourceException, Exception targetException)
        {
            if (sourceException == null) return;
            if (targetException == null) return;
            // Data is read without a null check; the base Exception creates it on demand.
            if (sourceException.Data.Count == 0) return;

            // Keys of any type are copied as they are.
            foreach (object key in sourceException.Data.Keys)
            {
                // Existing target keys are overwritten, so source values win.
                SetExceptionData(targetException, key, sourceException.Data[key]);
            }
        }

        /// <summary>
        /// Synopsis: Sets the data point on the exception, replacing any value already
        ///   stored under the same key.
        /// </summary>
        /// <param name="ex">Exception that is proceeding up the stack and that is to be decorated.</param>
        /// <param name="dataKey">Exception data key.</param>
        /// <param name="dataValue">Exception data value.</param>
        public static void SetExceptionData(Exception ex, Object dataKey, Object dataValue)
        {
            if (ex == null)
            {
                return;
            }

            //Remove and reapply with the latest data (the element will be moved up the stack,
            // and,as such, should be refreshed with all encountered data.)
            try
            {
                // Removing first means Add never hits a duplicate key, giving last-write-wins.
                if (ex.Data.Contains(dataKey))
                    ex.Data.Remove(dataKey);
            }
            catch
            {
            }

            //Add the exception data. Failures are ignored.
            try
            {
                // Add can still fail, for example on a null key or a value the dictionary rejects;
                // the entry is then dropped without notice.
                ex.Data.Add(dataKey, dataValue);
            }
            catch
            {
            }
        }
    }   
}    
