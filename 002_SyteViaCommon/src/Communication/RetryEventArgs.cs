#region Using Directives

using System;
using System.Collections;
using SyteVia.Common.Client;
using SyteVia.Common.Properties;

#endregion

namespace SyteVia.Common.Communication
{
    /// <summary>
    /// Wrapper class for the arguments of the method that should be retried
    /// </summary>
    public class RetryEventArgs
    {
        /// <summary>
        /// Guards only RetryFunctionCalled and RetryFunctionReturnValue, which may be read from
        /// another thread while RetryLastCall runs. The other members are not locked.
        /// </summary>
        private object _padlock = new object();
        private Exception _exception;
        private Delegate _retryFunction;
        private object _returnValue = null;
        private bool _isReturnFunctionAsync = false;
        private ArrayList _arguments;
        private object _additionalState;
        private bool _retryFunctionCalled = false;
        private bool _silentRetry = false;
        private TimeSpan _retryDelayTimeSpan = TimeSpan.Zero;
        /// <summary>
        /// Zero or less means this call sets no cap of its own, and only the manager's
        /// MaxRetryCount applies.
        /// </summary>
        private int _maxRetryCount;
        private int _currentRetryCount;
        private bool _handled = false;
        private bool _cancel = false;

        /// <summary>
        /// Indicates whether AutoRetry was performed
        /// </summary>
        public bool RetryFunctionCalled
        {
            get
            {
                lock (_padlock)
                {
                    return _retryFunctionCalled;
                }
            }
            private set
            {
                lock (_padlock)
                {
                    _retryFunctionCalled = value;
                }
            }
        }

        /// <summary>
        /// Returns value of Retrying a method
        /// </summary>
        public object RetryFunctionReturnValue
        {
            get
            {
                lock (this._padlock)
                {
                    return _returnValue;
                }
            }
            private set
            {
                lock (this._padlock)
                {
                    _returnValue = value;
                }
            }
        }

        /// <summary>
        /// The function delegate that should be retried
        /// </summary>
        public Delegate RetryFunction
        {
            get
            {
                return this._retryFunction;
            }
            private set
            {
                this._retryFunction = value;
            }
        }

        /// <summary>
        /// Returns TRUE if function delegate is asynchronous, else FALSE
        /// </summary>
        public bool IsRetryFunctionAsync
        {
            get
            {
                return this._isReturnFunctionAsync;
            }
            private set
            {
                this._isReturnFunctionAsync = value;
            }
        }

        /// <summary>
        /// Exception from previous web service call
        /// </summary>
        public Exception Exception
        {
            get
            {
                return _exception;
            }
            private set
            {
                _exception = value;
            }
        }

        /// <summary>
        /// Gets a value associated with the event.
        /// For example can be used to track executed Task and to prevent triggering duplicate events
        /// </summary>
        public object AdditionalState
        {
            get
            {
                return _additionalState;
            }
            private set
            {
                _additionalState = value;
            }
        }

        /// <summary>
        /// Arguments of the re-trying function
        /// </summary>
        private ArrayList Arguments
        {
            get
            {
                return _arguments;
            }
            set
            {
                _arguments = value;
            }
        }

        /// <summary>
        /// Seamless retry without showing messages to asking user for confirmation
        /// </summary>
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
        /// Time delay between retry calls
        /// </summary>
        public TimeSpan RetryDelayTimeSpan
        {
            get
            {
                return _retryDelayTimeSpan;
            }
            set
            {
                _retryDelayTimeSpan = value;
            }
        }

        /// <summary>
        /// Maximum number of Retry attempts
        /// </summary>
        public int MaxRetryCount
        {
            get
            {
                return _maxRetryCount;
            }
            set
            {
                _maxRetryCount = value;
            }
        }

        /// <summary>
        /// Current Retry attempt number
        /// </summary>
        public int CurrentRetryCount
        {
            get
            {
                return _currentRetryCount;
            }
            set
            {
                _currentRetryCount = value;
            }
        }

        /// <summary>
        /// When false exception should be thrown if retry not performed
        /// </summary>
        public bool Handled
        {
            get
            {
                return _handled;
            }
            set
            {
                _handled = value;
            }
        }

        /// <summary>
        /// Indicates whether the retry operation should be cancelled
        /// </summary>
        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                _cancel = value;
            }
        }

        /// <summary>
        /// Each shorter constructor fills in defaults: no additional state, no silent retry, zero
        /// delay, a cap of 0 (no cap) and a current count of 0.
        /// </summary>
        public RetryEventArgs(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex)
            : this(retryFunction, isRetryFunctionAsync, arguments, ex, null)
        {
        }

        public RetryEventArgs(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState) : this(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, false)
        {
        }

        public RetryEventArgs(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry) : this(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, TimeSpan.Zero)
        {
        }

        public RetryEventArgs(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, TimeSpan retryDelayTimeSpan) : this(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, false, retryDelayTimeSpan)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RetryEventArgs" /> class.
        /// </summary>
        /// <param name="retryFunction">The function that should be retried.</param>
        /// <param name="isRetryFunctionAsync">if set to <c>true</c> retry function is asynchronous.</param>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="ex">The exception.</param>
        /// <param name="silentRetry">if set to <c>true</c> retry is performed silently.</param>
        /// <param name="additionalState">An object that can used to track additional state</param>
        /// <param name="retryDelayTimeSpan">Time delay between retries</param>
        public RetryEventArgs(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry, TimeSpan retryDelayTimeSpan) : this(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, retryDelayTimeSpan, 0)
        {
        }

        public RetryEventArgs(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry, TimeSpan retryDelayTimeSpan, int maxRetryCount) : this(retryFunction, isRetryFunctionAsync, arguments, ex, additionalState, silentRetry, retryDelayTimeSpan, maxRetryCount, 0)
        {
        }

        /// <summary>
        /// The stored Exception is the one ExceptionUtility.GetRealException returns, not always
        /// the one passed in. Message text and web-service checks use that result.
        /// </summary>
        public RetryEventArgs(Delegate retryFunction, bool isRetryFunctionAsync, ArrayList arguments, Exception ex, object additionalState, bool silentRetry, TimeSpan retryDelayTimeSpan, int maxRetryCount, int currentRetryCount)
        {
            this.RetryFunction = retryFunction;
            this.IsRetryFunctionAsync = isRetryFunctionAsync;
            // Null is allowed and means the function is invoked with no arguments. Otherwise the
            // list must match the delegate's parameters in count, order and type.
            this.Arguments = arguments;
            this.Exception = ExceptionUtility.GetRealException(ex);
            this.AdditionalState = additionalState;
            this.SilentRetry = silentRetry;
            this.RetryDelayTimeSpan = retryDelayTimeSpan;
            this.MaxRetryCount = maxRetryCount;
            this.CurrentRetryCount = currentRetryCount;
        }

        /// <summary>
        /// Retries the last call.
        /// </summary>
        public void RetryLastCall()
        {
            // A cancelled retry invokes nothing and leaves RetryFunctionCalled false, so callers
            // report that no retry took place.
            if (Cancel)
            {
                return;
            }

            // Set before the delay and the invocation, so it stays true even if the retried
            // function throws.
            this.RetryFunctionCalled = true;

            // A zero or negative delay skips the wait. Any positive delay blocks the calling
            // thread for the whole span, including the UI thread when called from a form.
            if (RetryDelayTimeSpan > TimeSpan.Zero)
            {
                System.Threading.Thread.Sleep(RetryDelayTimeSpan);
            }

            // DynamicInvoke wraps an exception thrown by the target in a
            // TargetInvocationException, so that wrapper is what reaches the caller.
            if (Arguments != null)
            {
                // For an asynchronous function this holds whatever the delegate returns when
                // started, not the final result of the operation.
                this.RetryFunctionReturnValue = RetryFunction.DynamicInvoke(Arguments.ToArray());
            }
            else
            {
                this.RetryFunctionReturnValue = RetryFunction.DynamicInvoke();
            }
        }        
    }
}
