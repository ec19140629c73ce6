/*
 * Raises a Retry event when a caught exception is judged retryable, so listeners can re-run the
 * failed operation. A derived class passes the failing delegate, its arguments and the exception
 * to an OnRetry or OnRetrySimple overload. Every overload ends in the eight-argument OnRetry,
 * which filters the exception through IsRetryException and merges the per-call delay and limit
 * with the instance-wide properties. It then checks an attempt count kept per delegate type in a
 * locked dictionary. What listeners record on the event args is copied to RetryFunctionCalled and
 * RetryFunctionReturnValue, and each later raise overwrites it.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace SyteVia.Common.Communication
{
    /// <summary>
    /// Base for communication classes. Retry settings and attempt counts live on each instance, so
    /// separate instances never share counts.
    /// </summary>
    public abstract class CommBase : IDisposable
    {
        /// <summary>
        /// Listeners decide whether and how to re-run the operation. With no listener attached,
        /// OnRetry returns null before any count is read or changed.
        /// </summary>
        public event RetryEventHandler Retry;

        protected string CurrentCulture
        {
            get
            {
                // Yields a culture name such as "en-US" for a US English UI.
                return CultureInfo.CurrentUICulture.Name;
            }
        }
        protected object SyncLock = new object();
        private object _retryFunctionReturnValue;
        public object RetryFunctionReturnValue
        {
            get
            {
                return _retryFunctionReturnValue;
            }
            private set
            {
                _retryFunctionReturnValue = value;
            }
        }

        private bool _retryFunctionCalled;
        public bool RetryFunctionCalled
        {
            get
            {
                return _retryFunctionCalled;
            }
            private set
            {
                _retryFunctionCalled = value;
            }
        }

        private bool _silentRetry;

        public bool SilentRetry
        {
            get
            {
                return _silentRetry;
            }
            set
            {
                _silentRetry = value;
            }
        }

        /// <summary>
        /// Instance-wide minimum delay: OnRetry passes on whichever of this and the per-call delay
        /// is longer.
        /// </summary>
        private TimeSpan _retryDelayTimeSpan = TimeSpan.Zero;
        public TimeSpan RetryDelayTimeSpan
        {
            get { return _retryDelayTimeSpan; }
            set { _retryDelayTimeSpan = value; }
        }
        /// <summary>
        /// Instance-wide cap on attempts. The default 0 leaves the per-call limit in force.
        /// </summary>
        private int _maxRetryCount;
        public int MaxRetryCount
        {
            get { return _maxRetryCount; }
            set { _maxRetryCount = value; }
        }


        private readonly object _retryDictionarySyncObj = new object();
        /// <summary>
        /// Maps a delegate type to its stored attempt count; an absent key reads as 0. It is read
        /// and written only under _retryDictionarySyncObj.
        /// </summary>
        private readonly Dictionary<Type, int> retryDictionary = new Dictionary<Type, int>();



        /// <summary>
        /// Virtual so derived classes can change which failures are retried; OnRetry returns null
        /// for any exception this rejects.
        /// </summary>
        public virtual bool IsRetryException(Exception ex)
        {
            try
            {
                // While a debugger is attached, every exception counts as retryable. Anything
                // thrown by the check itself is swallowed, so the normal rules apply instead.
                if (System.Diagnostics.Debugger.IsAttached)
                    return true;
            }
            catch { }

            ex = ExceptionUtility.GetRealException(ex);
            if ((ex is WebException))
            {
                var webexception = (WebException)ex;
                WebExceptionStatus status = webexception.Status;

                // Only these statuses qualify; any other WebException status, such as TrustFailure
                // or RequestCanceled, returns false.
                return (
                                             status == WebExceptionStatus.NameResolutionFailure ||
                                             status == WebExceptionStatus.ConnectFailure ||
                                             status == WebExceptionStatus.SendFailure ||
                                             status == WebExceptionStatus.ReceiveFailure ||
                                             status == WebExceptionStatus.Timeout ||
                                             status == WebExceptionStatus.ConnectionClosed ||
                                             status == WebExceptionStatus.KeepAliveFailure ||
                                             status == WebExceptionStatus.ProtocolError ||
                                             status == WebExceptionStatus.ServerProtocolViolation ||
                                             status == WebExceptionStatus.ProxyNameResolutionFailure
                                             );

            }
            else if ((ex is IOException &&
                     ex.InnerException != null &&
                        (ex.InnerException is SocketException)) ||
                     (ex is InvalidOperationException))
                return true;
            return false;
        }

        /// <summary>
        /// The shorter overloads fill the rest with no additional state, not silent, zero delay and
        /// a limit of 0.
        /// </summary>
        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex)
        {
            return OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, null, false, TimeSpan.Zero, 0);
        }

        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, bool silentRetry)
        {
            return OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, null, silentRetry, TimeSpan.Zero, 0);
        }

        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, TimeSpan retryDelayTimeSpan)
        {
            return OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, null, false, retryDelayTimeSpan, 0);
        }


        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState)
        {
            return OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, false, TimeSpan.Zero, 0);
        }

        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry)
        {
            return OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, TimeSpan.Zero, 0);
        }

        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, TimeSpan retryDelayTimeSpan)
        {
            return OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, false, retryDelayTimeSpan, 0);
        }

        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry, TimeSpan retryDelayTimeSpan)
        {
            return OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, retryDelayTimeSpan, 0);
        }


        /// <summary>
        /// Returns null when there is no listener, the exception is not retryable, or the limit is
        /// passed; otherwise it returns the args after every handler has run.
        /// </summary>
        protected RetryEventArgs OnRetry(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry, TimeSpan retryDelayTimeSpan, int maxRetryCount)
        {


            if (Retry == null)
                return null;

            ex = ExceptionUtility.GetRealException(ex);



            if (!IsRetryException(ex))
                return null;


            // Example: with RetryDelayTimeSpan at 5 seconds and 2 seconds passed in, 5 seconds is
            // used.
            retryDelayTimeSpan = RetryDelayTimeSpan > retryDelayTimeSpan ? RetryDelayTimeSpan : retryDelayTimeSpan;
            // Example: a per-call limit of 5 with MaxRetryCount 3 gives 3; a per-call 0 with
            // MaxRetryCount 3 gives 3; a per-call 5 with MaxRetryCount 0 stays 5.
            if (maxRetryCount > 0 && MaxRetryCount > 0)
                maxRetryCount = Math.Min(maxRetryCount, MaxRetryCount);
            else if (MaxRetryCount > 0)
                maxRetryCount = MaxRetryCount;

            // Counts are keyed by the delegate's type, not the delegate instance. Two operations
            // whose delegates share a type therefore share one count. The read, check and raise
            // share the count's lock, so two failing callbacks can't both pass at the limit.
            int currentRetryCount;
            lock (_retryDictionarySyncObj)
            {
                // GetRetryCount and IncrementRetryCount take this same lock again. The C# lock is
                // re-entrant on the same thread, so this does not deadlock.
                currentRetryCount = GetRetryCount(retryFunction.GetType());

                // The check is strict, so with a limit of 3 the stored counts 0, 1, 2 and 3 all
                // pass. The fourth notice carries a count above the limit, and listeners are
                // expected to decline it, as RetryManager.ValidateRetryCount does, and to log the
                // give-up. A limit of 0 never stops notification.
                if (maxRetryCount != 0 && currentRetryCount > maxRetryCount)
                    return null;

                IncrementRetryCount(retryFunction.GetType());
            }

            RetryEventArgs result;
            try
            {
                // On the first failure the stored count is 0, so the args carry attempt 1. The
                // retry is silent if either the per-call flag or SilentRetry is set.
                var rargs = new RetryEventArgs(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry || SilentRetry, retryDelayTimeSpan, maxRetryCount, currentRetryCount + 1);
                // Handlers run on the caller's thread. A handler that re-runs the operation and
                // fails again can re-enter OnRetry, which then sees the count already raised here.
                Retry(this, rargs);
                // These are copied only after all handlers return, so values set by a nested raise
                // are replaced by this outer one.
                RetryFunctionCalled = rargs.RetryFunctionCalled;
                RetryFunctionReturnValue = rargs.RetryFunctionReturnValue;
                result = rargs;
            }
            finally
            {
                // For synchronous operations the entry is removed once handlers return, even if
                // one throws, so a later failure starts again at 0. Asynchronous callers keep the
                // count across callbacks until they reset it through InitializeRetryCount.
                if (!isRetryFunctionAsync)
                    InitializeRetryCount(retryFunction.GetType());
            }
            return result;


        }

        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex)
        {

            return OnRetrySimple(retryFunction, isRetryFunctionAsync, arguments, ex, null, false, TimeSpan.Zero, 0);


        }

        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, bool silentRetry)
        {

            return OnRetrySimple(retryFunction, isRetryFunctionAsync, arguments, ex, null, silentRetry, TimeSpan.Zero, 0);


        }

        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, TimeSpan retryDelayTimeSpan)
        {

            return OnRetrySimple(retryFunction, isRetryFunctionAsync, arguments, ex, null, false, retryDelayTimeSpan, 0);


        }


        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState)
        {

            return OnRetrySimple(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, false, TimeSpan.Zero, 0);


        }

        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry)
        {

            return OnRetrySimple(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, TimeSpan.Zero, 0);


        }

        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, TimeSpan retryDelayTimeSpan)
        {

            return OnRetrySimple(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, false, retryDelayTimeSpan, 0);


        }

        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry, TimeSpan retryDelayTimeSpan)
        {

            return OnRetrySimple(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, retryDelayTimeSpan, 0);


        }

        protected bool OnRetrySimple(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry, TimeSpan retryDelayTimeSpan, int maxRetryCount)
        {

            // This gives true only when the event was raised and a listener reported that it
            // called the retry function.
            RetryEventArgs rargs = OnRetry(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, retryDelayTimeSpan, maxRetryCount);
            if (rargs == null)
                return false;
            if (!rargs.RetryFunctionCalled)
                return false;
            return true;
        }


        /// <summary>
        /// Public so that listeners or asynchronous callers can clear the count after success or
        /// give-up.
        /// </summary>
        public void InitializeRetryCount(RetryEventArgs rargs)
        {
            InitializeRetryCount(rargs.RetryFunction.GetType());
        }

        public void InitializeRetryCount(Type retryDelegateType)
        {
            lock (_retryDictionarySyncObj)
            {
                if (retryDictionary.ContainsKey(retryDelegateType))
                    retryDictionary.Remove(retryDelegateType);

            }
        }
        public void IncrementRetryCount(RetryEventArgs rargs)
        {
            IncrementRetryCount(rargs.RetryFunction.GetType());
        }

        public void IncrementRetryCount(Type retryDelegateType)
        {
            lock (_retryDictionarySyncObj)
            {
                if (!retryDictionary.ContainsKey(retryDelegateType))
                    retryDictionary.Add(retryDelegateType, 0);

                // A missing key is first added as 0, so the first increment stores 1.
                retryDictionary[retryDelegateType] = retryDictionary[retryDelegateType] + 1;

            }
        }

        public int GetRetryCount(RetryEventArgs rargs)
        {
            return GetRetryCount(rargs.RetryFunction.GetType());
        }

        public int GetRetryCount(Type retryDelegateType)
        {
            lock (_retryDictionarySyncObj)
            {

                // A type that never failed, or was reset, reads as 0.
                if (!retryDictionary.ContainsKey(retryDelegateType))
                    return 0; return retryDictionary[retryDelegateType];
            }
        }

        #region IDisposable Members
        private bool disposed;
        public void Dispose()
        {
            // Repeat calls return here. The flag is set in Dispose(bool), so an override must call
            // the base method or later calls will run it again.
            if (disposed)
                return;

            Dispose(true);
            GC.SuppressFinalize(this);
        }


        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
        }

        #endregion
    }
}
