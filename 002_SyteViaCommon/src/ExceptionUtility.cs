using System;
using System.Reflection;
using System.Text;
using SyteVia.DriverDetective.ExceptionLogging;

namespace SyteVia.Common
{
    /// <summary>
    /// Static helpers that format, log and rethrow exceptions. Each public method returns without
    /// doing anything when it is given a null exception.
    /// </summary>
    public static class ExceptionUtility
    {
        /// <summary>
        /// Gets the exception details as a string.
        /// </summary>
        /// <param name="ex">The Exception to log.</param>
        /// <returns></returns>
        public static string GetExceptionString(Exception ex)
        {
            // Depth 0 writes the outer exception with no tab indent. Each nested inner exception
            // is indented by one more tab.
            return GetExceptionString(ex, 0);
        }

        /// <summary>
        /// Gets the exception details as a string.
        /// </summary>
        /// <param name="ex">The Exception to log.</param>
        /// <param name="depth">The depth.</param>
        /// <returns></returns>
        private static string GetExceptionString(Exception ex, int depth)
        {
            // A null exception gives an empty string, so a missing inner exception adds nothing to
            // its parent's text.
            if (ex == null)
                return string.Empty;

            StringBuilder exceptionMessageBuilder = new StringBuilder();

            // If anything fails while building the text, the lines written so far are still
            // returned, because the catch below swallows the error.
            try
            {
                exceptionMessageBuilder.AppendLine();
                exceptionMessageBuilder.AppendLine(string.Format("{0}Exception Type:        {1}", new string('\t', depth), ex.GetType().Name));
                exceptionMessageBuilder.AppendLine(string.Format("{0}Exception Message:     {1}", new string('\t', depth), ex.Message));
                exceptionMessageBuilder.AppendLine(string.Format("{0}Exception Source:      {1}", new string('\t', depth), ex.Source));
                exceptionMessageBuilder.AppendLine(string.Format("{0}Exception Stack Trace: {1}", new string('\t', depth), ex.StackTrace));
                exceptionMessageBuilder.AppendLine(string.Format("{0}Exception Target Site: {1}", new string('\t', depth), ex.TargetSite));

                // Each Data entry is written on its own line as "key: value", indented to the same
                // depth as the exception's header lines.
                if (ex.Data != null && ex.Data.Count > 0)
                {
                    foreach (object dataKey in ex.Data.Keys)
                    {
                        string dataValue;
                        try
                        {
                            // Entries whose value is null or converts to empty text are written as
                            // "- Key Only -", so the key still shows up in the output.
                            dataValue = SafeValue.String(ex.Data[dataKey]);
                            if (string.IsNullOrEmpty(dataValue))
                            {
                                exceptionMessageBuilder.AppendLine(string.Format("{0}{1}: - Key Only -", new string('\t', depth), dataKey));
                                continue;
                            }
                        }
                        catch
                        {
                            // If reading or converting one entry's value fails, that entry is
                            // skipped and the rest are still written.
                            continue;
                        }
                        exceptionMessageBuilder.AppendLine(string.Format("{0}{1}: {2}", new string('\t', depth), dataKey, dataValue));
                    }
                }

                // The inner exception's block is indented one tab deeper, between begin and end
                // banners. The recursion stops at the first exception with no inner exception.
                if (ex.InnerException != null)
                {
                    exceptionMessageBuilder.AppendLine(string.Format("{0}-------------------------------------------------------------------------------------------", new string('\t', depth + 1)));
                    exceptionMessageBuilder.AppendLine(string.Format("{0}---------------------------------- Begin Inner Exception ----------------------------------", new string('\t', depth + 1)));
                    exceptionMessageBuilder.Append(GetExceptionString(ex.InnerException, depth + 1));
                    exceptionMessageBuilder.AppendLine(string.Format("{0}---------------------------------- End Inner Exception ------------------------------------", new string('\t', depth + 1)));
                    exceptionMessageBuilder.AppendLine(string.Format("{0}-------------------------------------------------------------------------------------------", new string('\t', depth + 1)));
                }
            }
            catch
            { }

            return exceptionMessageBuilder.ToString();
        }

        /// <summary>
        /// Handles and logs an Exception if an error occurs.
        /// </summary>
        /// <param name="ex">The Exception to log.</param>
        /// <param name="managerName">Name of the manager.</param>
        public static void HandleException(Exception ex, string managerName)
        {
            // we want to log the inner most exception that derived from a TargetInvocationException because
            // TargetInvocationException eats actually inner exceptions coming from reflected method invocations.
            // ex is TargetInvocationException is a derived check
            if (ex is TargetInvocationException && ex.InnerException != null)
            {
                // The wrapper's Data entries are copied onto the inner exception first, so they
                // are logged and reported with it. Where both have the same key, the wrapper's
                // value wins.
                CopyExceptionData(ex, ex.InnerException);
                LogException(ex.InnerException, managerName, null);
                ExceptionProvider.HandleException(ex.InnerException, managerName);
            }
            else
            {
                // Exceptions that are not reflection wrappers, or are wrappers with no inner
                // exception, are logged and reported as they are.
                LogException(ex, managerName, null);
                ExceptionProvider.HandleException(ex, managerName);
            }
        }

        /// <summary>
        /// Handles and logs an Exception if an error occurs.
        /// </summary>
        /// <param name="ex">The Exception to log.</param>
        /// <param name="managerName">Name of the manager.</param>
        /// <param name="extendedProperties">The extended properties.</param>
        public static void HandleException(Exception ex, string managerName, ExtendedPropertyCollection extendedProperties)
        {
            // we want to log the inner most exception that derived from a TargetInvocationException because
            // TargetInvocationException eats actually inner exceptions coming from reflected method invocations.
            // ex is TargetInvocationException is a derived check
            if (ex is TargetInvocationException && ex.InnerException != null)
            {
                // Same unwrapping as the overload above, with the extended properties passed to
                // both the logger and the reporter.
                CopyExceptionData(ex, ex.InnerException);
                LogException(ex.InnerException, managerName, extendedProperties);
                ExceptionProvider.HandleException(ex.InnerException, managerName, extendedProperties);
            }
            else
            {
                LogException(ex, managerName, extendedProperties);
                ExceptionProvider.HandleException(ex, managerName, extendedProperties);
            }
        }

        /// <summary>
        /// Private method for logging an Exception and its extended properties if an error occurs.
        /// This overload must only be called from public logging methods in 
        /// order to avoid an unnecessary addition to the stack trace.
        /// </summary>
        /// <param name="ex">The Exception to log.</param>
        /// <param name="managerName">Name of the manager.</param>
        /// <param name="extendedProperties">The extended properties.</param>
        private static void LogException(Exception ex, string managerName, ExtendedPropertyCollection extendedProperties)
        {
            // Exception data and extended properties are loaded separately, so a null exception
            // still lets the properties be recorded.
            if (ex != null)
                VistaUtility.LoadExceptionData(ex);

            // Extended properties are optional, and a null collection just ends the method.
            if (extendedProperties == null)
                return;

            VistaUtility.LoadExtendedPropertyCollectionData(extendedProperties);
        }

        /// <summary>
        /// Preserves the stack trace of an Exception for rethrow. <see cref="PreserveStackTraceAndThrow"/>.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void PreserveStackTrace(Exception exception)
        {
            if (exception == null)
                return;
            try
            {
                // The exception is marked through a non-public runtime method, so the next throw
                // keeps the existing stack trace instead of resetting it. If the method cannot be
                // found or called, the failure is swallowed and the exception is left unchanged.
                MethodInfo preserveStackTrace
                    = typeof(Exception).GetMethod("InternalPreserveStackTrace",
                                                  BindingFlags.Instance | BindingFlags.NonPublic);
                preserveStackTrace.Invoke(exception, null);
            }
            catch
            { }
        }

        /// <summary>
        /// Preserves the stack trace of an Exception and throws it again.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void PreserveStackTraceAndThrow(Exception exception)
        {
            // A null exception returns without throwing, so callers must not rely on this call
            // always leaving the method.
            if (exception == null)
                return;

            // The stack trace must be preserved before the throw, because throwing the same object
            // resets its trace.
            PreserveStackTrace(exception);
            throw exception;
        }

        /// <summary>
        /// Copies the exception data from the source exception to the target exception.
        /// </summary>
        /// <param name="sourceException">The source exception.</param>
        /// <param name="targetException">The target exception.</param>
        public static void CopyExceptionData(Exception sourceException, Exception targetException)
        {
            // Nothing is copied if either exception is null or the source has no Data entries.
            if (sourceException == null)
                return;
            if (targetException == null)
                return;
            if (sourceException.Data.Count == 0)
                return;
            foreach (object key in sourceException.Data.Keys)
            {
                // Each key goes through SetExceptionData, so existing keys on the target are
                // replaced instead of causing a duplicate-key error.
                SetExceptionData(targetException, key, sourceException.Data[key]);
            }
        }

        /// <summary>
        /// Sets the exception data.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="dataKey">The data key.</param>
        /// <param name="dataValue">The data value.</param>
        public static void SetExceptionData(Exception ex, object dataKey, object dataValue)
        {
            if (ex == null)
                return;

            try
            {
                // The old entry is removed first, because adding a key that already exists throws
                // an exception.
                if (ex.Data.Contains(dataKey))
                {
                    ex.Data.Remove(dataKey);
                }
            }
            catch
            { }

            // Add failures, such as a null key or a value the Data dictionary rejects, are
            // swallowed, and the entry is left unset.
            try
            {
                ex.Data.Add(dataKey, dataValue);
            }
            catch
            { }
        }

        /// <summary>
        /// Descends the exception stack trying to find the genuine exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <returns>An exception.</returns>
        public static Exception GetRealException(Exception ex)
        {
            // Only reflection wrappers that have an inner exception are unwrapped. For example, a
            // wrapper around a wrapper around an I/O error returns the I/O error, while a wrapper
            // with no inner exception returns the wrapper itself.
            if (ex == null)
                return ex;
            Exception result = ex;
            while (result is TargetInvocationException && result.InnerException != null)
            {
                result = result.InnerException;
            }
            return result;
        }
    }
}
