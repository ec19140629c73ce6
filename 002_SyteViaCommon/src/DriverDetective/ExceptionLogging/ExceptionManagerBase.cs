using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using SyteVia.DriverDetective.ExceptionLogging.Configuration;
using SyteVia.DriverDetective.ExceptionLogging.CustomExceptions;

namespace SyteVia.DriverDetective.ExceptionLogging
{
    /// <summary>
    /// Base of the exception managers that a configured handler names: HandleException passes
    /// the exception to the subclass's HandleException overload that best fits its type, and
    /// NotifyHandlers reports it through the handler's notification provider.
    /// </summary>
    public abstract class ExceptionManagerBase
    {
        #region Fields

        private static readonly ConditionalWeakTable<Exception, object> _HandledExceptions = new ConditionalWeakTable<Exception, object>();

        #endregion

        #region Constructors

        protected ExceptionManagerBase(ExceptionHandlerElement exceptionHandler, ExtendedPropertyCollection extendedProperties)
        {
            this.ExceptionHandler = exceptionHandler;
            this.ExtendedProperties = extendedProperties;
        }

        #endregion

        #region Properties

        public ExceptionHandlerElement ExceptionHandler { get; private set; }

        public ExtendedPropertyCollection ExtendedProperties { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Calls the non-public HandleException(T) of the subclass for the nearest T that the
        /// exception's type derives from.
        /// </summary>
        public void HandleException(Exception ex)
        {
            for (Type type = ex.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = this.GetType().GetMethod("HandleException", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { type }, null);
                if (method != null)
                {
                    method.Invoke(this, new object[] { ex });
                    return;
                }
            }
        }

        protected bool IsExceptionHandled(Exception ex)
        {
            object handled;
            return _HandledExceptions.TryGetValue(ex, out handled);
        }

        protected void SetExceptionHandled(Exception ex)
        {
            if (!this.IsExceptionHandled(ex))
            {
                _HandledExceptions.Add(ex, null);
            }
        }

        /// <summary>
        /// A DriverDetectiveException is reported with its own type, any other as a local error.
        /// </summary>
        protected void NotifyHandlers(Exception ex)
        {
            DriverDetectiveException driverDetectiveException = ex as DriverDetectiveException;
            this.NotifyHandlers(ex, (driverDetectiveException == null) ? ExceptionTypes.LocalError : driverDetectiveException.ExceptionType);
        }

        protected void NotifyHandlers(Exception ex, ExceptionTypes exceptionType)
        {
            INotificationProvider provider = (INotificationProvider)Activator.CreateInstance(Type.GetType(this.ExceptionHandler.NotificationProvider, true));
            provider.Notify(ex, exceptionType, this.ExtendedProperties);
        }

        #endregion
    }
}
