/*
 * RetryManager decides whether a failed call wrapped in a RetryEventArgs is run again.
 * AutoRetryAndShowMessage drives the flow. It stops on Cancel or Handled, checks the retry limits
 * in ValidateRetryCount, then gets a confirmation, either silently or from a message box whose
 * buttons depend on IsWebServiceException. On Yes or Retry it raises the per-delegate-type count,
 * re-invokes the call and clears the count again. Counts live in a Type-keyed table guarded by
 * _padlock. Calls the user declines, or that exceed the limit, are passed to ExceptionUtility.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using SyteVia.Common.Client;
using SyteVia.Common.Properties;

#endregion

namespace SyteVia.Common.Communication
{
    /// <summary>
    /// RetryManager class retries failed web service request
    /// </summary>
    public class RetryManager : ClientBase
    {
        #region Constants

        /// <summary>
        /// Default maximum number of retries
        /// </summary>
        private const int DefaultMaxRetryCount = 3;

        #endregion

        #region Singleton Instance

        private static RetryManager _instance;

        /// <summary>
        /// Lazily creates one shared manager with empty distributor and product names on first
        /// read; later reads return that same object.
        /// </summary>
        public static RetryManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RetryManager("", "");
                }
                return _instance;
            }
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// Manager-wide settings combined with the per-call values on RetryEventArgs: a silent flag
        /// on either side skips the dialog, the larger delay wins, and positive limits are merged
        /// in ValidateRetryCount.
        /// </summary>
        private bool _silentRetry;
        private TimeSpan _retryDelayTimeSpan = TimeSpan.Zero;
        private int _maxRetryCount;
        private object _padlock = new object();

        /// <summary>
        /// Table of failed web service requests
        /// </summary>
        private Dictionary<Type, int> _retryTable = new Dictionary<Type, int>();
        private Dictionary<int, int> _retryTableInt = new Dictionary<int, int>();
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether failed web service requests are retried without asking the user
        /// </summary>
        /// <value><c>true</c> if we should seamlessly retry; otherwise, <c>false</c>.</value>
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
        /// Gets or sets the time delay between retries.
        /// </summary>
        /// <value>The time delay between retries.</value>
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
        /// Gets or sets the max retry count.
        /// </summary>
        /// <value>The max retry count.</value>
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
        /// Exposes the int-keyed table to subclasses; the retry count methods below use the
        /// separate Type-keyed table instead.
        /// </summary>
        protected Dictionary<int, int> RetryTable
        {
            get
            {
                return _retryTableInt;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Object for RetryManager Class
        /// </summary>
        public RetryManager(string distributorName, string productName)
            : base(distributorName, productName)
        {
        }

        #endregion

        #region Methods

        #region Clear Retry Table

        public virtual void ClearRetryTable()
        {
        }

        #endregion

        #region AutoRetryAndShowMessage

        /// <summary>
        /// Automatically retries previous failed web service request
        /// </summary>
        public virtual bool AutoRetryAndShowMessage(RetryEventArgs rargs)
        {
            // A cancelled or already handled event never triggers a retry or an error report, so a
            // second call with the same args returns false at once.
            if (rargs.Cancel)
            {
                return false;
            }

            if (rargs.Handled)
            {
                return false;
            }

            if (!ValidateRetryCount(rargs))
            {
                OnRetryNotSelected(rargs);
                return false;
            }

            try
            {
                var retval = GetRetryConfirmation(rargs);
                // Marks the args handled before the retry runs, and again in finally, so a
                // throwing dialog or retry still leaves them handled.
                rargs.Handled = true;
                if (retval == DialogResult.Yes || retval == DialogResult.Retry)
                {
                    // Uses the longer of the two delays; for example, a manager delay of 2s
                    // against an args delay of 0 makes RetryLastCall sleep 2s.
                    if (this.RetryDelayTimeSpan > rargs.RetryDelayTimeSpan)
                    {
                        rargs.RetryDelayTimeSpan = this.RetryDelayTimeSpan;
                    }

                    // The count stays raised only while RetryLastCall runs, so only a retry
                    // started from inside that call sees it in ValidateRetryCount; finally resets
                    // it even when the call throws.
                    IncrementRetryCount(rargs);
                    try
                    {
                        rargs.RetryLastCall();
                    }
                    finally
                    {
                        InitializeRetryCount(rargs);
                    }

                    // False when Cancel was set on the args, because RetryLastCall then returns
                    // before invoking anything.
                    return rargs.RetryFunctionCalled;
                }

                // Only an explicit No reports the exception; Cancel, or the Cancel button of the
                // Retry/Cancel dialog, just returns false.
                if (retval == DialogResult.No)
                {
                    OnRetryNotSelected(rargs);
                }
                return false;
            }
            finally
            {
                rargs.Handled = true;
            }
        }

        #endregion

        #region ValidateRetryCount

        protected virtual bool ValidateRetryCount(RetryEventArgs rargs)
        {
            // The limit is the smaller of the two positive caps, or whichever side is positive.
            // Manager 3 and args 5 gives 3; manager 0 and args 2 gives 2; manager 3 and args 0
            // stays 3; both 0 means no limit.
            int maxRetryCount = MaxRetryCount;

            if (maxRetryCount > 0 && rargs.MaxRetryCount > 0)
            {
                maxRetryCount = Math.Min(maxRetryCount, rargs.MaxRetryCount);
            }
            else if (rargs.MaxRetryCount > 0)
            {
                maxRetryCount = rargs.MaxRetryCount;
            }

            // The comparison is strictly greater, so with a limit of 3 a count of 3 still passes
            // and 4 fails. Async delegates skip the shared table and are limited only by
            // CurrentRetryCount.
            if (maxRetryCount > 0 && !rargs.IsRetryFunctionAsync && GetRetryCount(rargs) > maxRetryCount)
            {
                return false;
            }

            if (maxRetryCount > 0 && rargs.CurrentRetryCount > maxRetryCount)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Retry Confirmation

        /// <summary>
        /// Retry Confirmation method
        /// </summary>
        protected virtual DialogResult GetRetryConfirmation(RetryEventArgs rargs)
        {
            // A silent flag on the args wins without consulting the manager; the Exception
            // overload then checks the manager-wide flag.
            if (rargs.SilentRetry)
            {
                return DialogResult.Retry;
            }

            return GetRetryConfirmation(rargs.Exception);
        }

        protected virtual DialogResult GetRetryConfirmation(Exception ex)
        {
            DialogResult retval = DialogResult.None;

            if (SilentRetry)
            {
                return DialogResult.Retry;
            }

            // Web service errors get a Retry/Cancel dialog. Any other error gets Yes/No/Cancel
            // with the distributor name in the text, so No can lead to the error report.
            if (IsWebServiceException(ex))
            {
                retval = MessageBox.Show(
                                string.Format(Resources.CommErrorRetry, ex.Message,
                                              Environment.NewLine),
                                Resources.CommError,
                                MessageBoxButtons.RetryCancel,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                return retval;
            }

            retval = MessageBox.Show(
                    string.Format(Resources.CommErrorRetrySend, ex.Message,
                                  Environment.NewLine, DistributorName),
                    Resources.CommError,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            return retval;
        }

        #endregion

        #region IsWebServiceException

        /// <summary>
        /// Determines whether the specified exception was generated while try to use webservice.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the specified exception was generated while trying to use webservice; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsWebServiceException(Exception ex)
        {
            // Any non-WebException, including null, is never treated as a web service error.
            if (!(ex is WebException))
            {
                return false;
            }

            WebException webEx = (WebException)ex;

            // The entry may hold a Uri or a string. A string that cannot be parsed as an absolute
            // address, or a relative Uri, has no host, and the check falls through to the status
            // test.
            if (webEx.Data.Contains("URI"))
            {
                // The URI entry may hold a Uri or a string. A string that cannot be parsed as an
                // absolute address, or a relative Uri, yields no host, and the check falls through
                // to the status test.
                Uri uri = webEx.Data["URI"] as Uri;

                if (uri == null)
                {
                    try
                    {
                        string strUri = webEx.Data["URI"] as string;
                        if (!string.IsNullOrEmpty(strUri))
                        {
                            Uri.TryCreate(strUri, UriKind.Absolute, out uri);
                        }
                    }
                    catch
                    {
                    }
                }

                if (uri != null && uri.IsAbsoluteUri)
                {
                    // Upper-casing makes the lookup match the upper-case keys regardless of how
                    // the host was written.
                    string host = uri.Host.ToUpperInvariant();
                    if (host != null)
                    {
                        // The host table is shared static state, filled on first use with eight
                        // fixed names and reused afterwards.
                        if (global::WebServiceHostCache.Hosts == null)
                        {
                            var hosts = new Dictionary<string, int>(8);
                            hosts.Add("WEBSERVICES.UPDATECENTER.EXAMPLE", 0);
                            hosts.Add("TEST-WEBSERVICES.UPDATECENTER.EXAMPLE", 1);
                            hosts.Add("WWW.UPDATECENTER.EXAMPLE", 2);
                            hosts.Add("TEST-WWW.UPDATECENTER.EXAMPLE", 3);
                            hosts.Add("WWW.SECONDPORTAL.EXAMPLE", 4);
                            hosts.Add("TEST-PORTAL.UPDATECENTER.EXAMPLE", 5);
                            hosts.Add("API.UPDATECENTER.EXAMPLE", 6);
                            hosts.Add("TEST-API.UPDATECENTER.EXAMPLE", 7);
                            global::WebServiceHostCache.Hosts = hosts;
                        }

                        int hostCode;
                        if (global::WebServiceHostCache.Hosts.TryGetValue(host, out hostCode))
                        {
                            // Every code stored in the table returns true, so a host listed there
                            // counts as a web service error whatever the status.
                            switch (hostCode)
                            {
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                    return true;
                            }
                        }
                    }
                }
            }

            // Without a host match, only these connection-level statuses qualify; for example,
            // Timeout returns true, while ProtocolError from an unlisted host returns false.
            switch (webEx.Status)
            {
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.Timeout:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region On Retry Not Selected

        protected virtual void OnRetryNotSelected(RetryEventArgs rargs)
        {
            OnRetryNotSelected(rargs.Exception, rargs.SilentRetry);
        }

        protected virtual void OnRetryNotSelected(Exception ex, bool isSilentRetry)
        {
            try
            {
                // Silent handling on either side files the error under "Other" instead of
                // "Client"; errors thrown while handling are swallowed so the retry path can still
                // return false.
                if (isSilentRetry || SilentRetry)
                {
                    ExceptionUtility.HandleException(ex, "Other");
                    return;
                }

                ExceptionUtility.HandleException(ex, "Client");
            }
            catch
            {
            }
        }

        #endregion

        #region Retry Count Methods

        public void InitializeRetryCount(RetryEventArgs rargs)
        {
            InitializeRetryCount(rargs.RetryFunction.GetType());
        }

        /// <summary>
        /// Removing the entry resets the count to the 0 that GetRetryCount reports for unknown
        /// types.
        /// </summary>
        public void InitializeRetryCount(Type retryDelegateType)
        {
            lock (_padlock)
            {
                if (_retryTable.ContainsKey(retryDelegateType))
                {
                    _retryTable.Remove(retryDelegateType);
                }
            }
        }

        public void IncrementRetryCount(RetryEventArgs rargs)
        {
            IncrementRetryCount(rargs.RetryFunction.GetType());
        }

        public void IncrementRetryCount(Type retryDelegateType)
        {
            lock (_padlock)
            {
                // A missing entry is seeded with 0 and then incremented, so the first call stores
                // 1.
                if (!_retryTable.ContainsKey(retryDelegateType))
                {
                    _retryTable.Add(retryDelegateType, 0);
                }

                _retryTable[retryDelegateType] = _retryTable[retryDelegateType] + 1;
            }
        }

        public int GetRetryCount(RetryEventArgs rargs)
        {
            return GetRetryCount(rargs.RetryFunction.GetType());
        }

        public int GetRetryCount(Type retryDelegateType)
        {
            int retval = 0;

            lock (_padlock)
            {
                if (!_retryTable.ContainsKey(retryDelegateType))
                {
                    retval = 0;
                }
                else
                {
                    retval = _retryTable[retryDelegateType];
                }
            }

            return retval;
        }

        #endregion

        #endregion
    }
}
