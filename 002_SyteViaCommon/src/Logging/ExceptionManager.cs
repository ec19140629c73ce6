using System;
using SyteVia.DriverDetective.ExceptionLogging;
using SyteVia.DriverDetective.ExceptionLogging.Configuration;
using SyteVia.DriverDetective.ExceptionLogging.CustomExceptions;

namespace SyteVia.Common.Logging
{
    /// <summary>
    /// Reports each exception to the notification handlers at most once, tracking handled instances
    /// through the base class.
    /// </summary>
    public class ExceptionManager : ExceptionManagerBase
    {
        public ExceptionManager(
            ExceptionHandlerElement exceptionHandler,
            ExtendedPropertyCollection extendedProperties)
            : base(exceptionHandler, extendedProperties)
        {
        }

        private Exception HandleException(System.Web.Services.Protocols.SoapException ex)
        {
            if (!IsExceptionHandled(ex))
            {
                //Ensure the exception has not already been handled
                try
                {
                    // Don't forget to have your own notification methods
                    // handle any exceptions that they may throw.

                    DriverDetectiveException wrappedException = new DriverDetectiveException(ExceptionTypes.WebServiceError, ex.Message, ex);
                    try
                    {
                        NotifyHandlers(wrappedException);
                    }
                    finally
                    {
                        // The wrapper is marked handled too, so if it comes back through this
                        // manager it is not reported a second time, even when a handler throws.
                        SetExceptionHandled(wrappedException);
                    }
                }
                finally
                {
                    // Marked in the outer finally so the original is not reported again even if
                    // building or notifying the wrapper fails.
                    SetExceptionHandled(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Network failures are wrapped as LocalError, not WebServiceError, and only the original
        /// is marked handled.
        /// </summary>
        private Exception HandleException(System.Net.WebException ex)
        {
            if (!IsExceptionHandled(ex))
            {
                //Ensure the exception has not already been handled
                try
                {
                    // Don't forget to have your own notification methods
                    // handle any exceptions that they may throw.

                    NotifyHandlers(new DriverDetectiveException(ExceptionTypes.LocalError, ex.Message, ex));
                }
                finally
                {
                    SetExceptionHandled(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Already carries its own type, so it is reported without wrapping.
        /// </summary>
        private Exception HandleException(DriverDetectiveException ex)
        {
            if (!IsExceptionHandled(ex))
            {
                //Ensure the exception has not already been handled
                try
                {
                    // Don't forget to have your own notification methods
                    // handle any exceptions that they may throw.

                    NotifyHandlers(ex, ex.ExceptionType);
                }
                finally
                {
                    SetExceptionHandled(ex);
                }
            }

            return null;
        }

        private Exception HandleException(ArgumentException ex)
        {
            if (!IsExceptionHandled(ex))
            {
                //Ensure the exception has not already been handled
                try
                {
                    // Don't forget to have your own notification methods
                    // handle any exceptions that they may throw.
                    NotifyHandlers(ex, ExceptionTypes.LocalError);
                }
                finally
                {
                    SetExceptionHandled(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Overloads are picked by compile-time type, so any exception held in an Exception
        /// variable, including a SoapException or WebException, ends up here and is reported
        /// unwrapped as LocalError.
        /// </summary>
        private Exception HandleException(Exception ex)
        {
            if (!IsExceptionHandled(ex))
            {
                //Ensure the exception has not already been handled
                try
                {
                    // Don't forget to have your own notification methods
                    // handle any exceptions that they may throw.
                    NotifyHandlers(ex, ExceptionTypes.LocalError);
                }
                finally
                {
                    SetExceptionHandled(ex);
                }
            }

            return null;
        }
    }
}
