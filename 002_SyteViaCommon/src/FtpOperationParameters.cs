using System;

namespace SyteVia.Common;

public class FtpOperationParameters : FtpConnectionParameters
{
    private string _localPath;
    private string[] _fileExtensions;
    private bool _recursive;
    private bool _overwriteExisting;

    public FtpOperationParameters(){}

    public FtpOperationParameters(FtpConnectionParameters clone) : base(clone){}

    public FtpOperationParameters(string server, string userName, string password) : base(server, userName, password){}

    public FtpOperationParameters(string server, string userName, string password, string serverPath) : base(server, userName, password, serverPath) { }

    /// <summary>
    /// Passing "" for the extensions leaves FileExtensions unset, and both flags start false.
    /// </summary>
    public FtpOperationParameters(string server, string userName, string password, string serverPath, string localPath) 
        : this(server, userName, password, serverPath, localPath, "", false, false){ }

    public FtpOperationParameters(string server, string userName, string password, string serverPath, string localPath, string fileExtensions, bool recursive) 
        : this(server, userName, password, serverPath, localPath, fileExtensions, recursive, false) { }

    /// <summary>
    /// This constructor chains to the four-argument one, so the base class receives the server,
    /// login and server path before the local settings are assigned here.
    /// </summary>
    public FtpOperationParameters(string server, string userName, string password, string serverPath, string localPath, 
        string fileExtensions, bool recursive, bool overwriteExisting) : this(server, userName, password, serverPath)
    {
        LocalPath = localPath;
        Recursive = recursive;
        OverwriteExisting = overwriteExisting;

        // A null or empty list leaves FileExtensions untouched, so it keeps whatever it held
        // before, which is null for a new instance.
        if (!string.IsNullOrEmpty(fileExtensions))
        {
            // Dots and spaces are stripped before splitting, so ".txt, .csv" and "txt|csv" give the
            // same entries.
            string[] extensions = fileExtensions.Replace(".", "").Replace(" ", "").Split(new[] { ',', '|', ';' }, StringSplitOptions.RemoveEmptyEntries);
            FileExtensions = extensions;
        }
    }

    #region Events
    private FtpFileOperationCancelEventHandler _fileOperationStarting;
    private FtpFileOperationEventHandler _fileOperationComplete;
    private FtpFileOperationEventHandler _fileOperationSkipping;
    private FtpFileOperationErrorEventHandler _fileOperationError;

    public event FtpFileOperationCancelEventHandler FtpFileOperationStarting
    {
        add
        {
            // The add accessor retries until no other thread has replaced the delegate between the
            // read and the swap. CompareExchange returns the value it found, so the loop ends only
            // when that value is still the one the combined delegate was built from.
            FtpFileOperationCancelEventHandler original = _fileOperationStarting;
            FtpFileOperationCancelEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationCancelEventHandler modified =
                    (FtpFileOperationCancelEventHandler) Delegate.Combine(initial, value);
                original = System.Threading.Interlocked.CompareExchange(ref _fileOperationStarting, modified, initial);
            }
            while (original != initial);
        }

        // This is the same retry loop as add. Delegate.Remove takes out the last matching handler,
        // and removing a handler that was never added leaves the field as it was.
        remove
        {
            FtpFileOperationCancelEventHandler original = _fileOperationStarting;
            FtpFileOperationCancelEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationCancelEventHandler modified =
                    (FtpFileOperationCancelEventHandler)Delegate.Remove(initial, value);
                original = System.Threading.Interlocked.CompareExchange(ref _fileOperationStarting, modified, initial);
            }
            while (original != initial);
        }
    }

    public event FtpFileOperationEventHandler FtpFileOperationComplete
    {
        add
        {
            FtpFileOperationEventHandler original = _fileOperationComplete;
            FtpFileOperationEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationEventHandler modified =
                    (FtpFileOperationEventHandler)Delegate.Combine(initial, value);
                original = System.Threading.Interlocked.CompareExchange(
                    ref _fileOperationComplete, modified, initial);
            }
            while (original != initial);
        }

        remove
        {
            FtpFileOperationEventHandler original = _fileOperationComplete;
            FtpFileOperationEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationEventHandler modified =
                    (FtpFileOperationEventHandler) Delegate.Remove(initial, value);
                original = System.Threading.Interlocked.CompareExchange(
                    ref _fileOperationComplete, modified, initial);
            }
            while (original != initial);
        }
    }

    public event FtpFileOperationEventHandler FtpFileOperationSkipping
    {
        add
        {
            FtpFileOperationEventHandler original = _fileOperationSkipping;
            FtpFileOperationEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationEventHandler modified =
                    (FtpFileOperationEventHandler)Delegate.Combine(initial, value);
                original = System.Threading.Interlocked.CompareExchange(
                    ref _fileOperationSkipping, modified, initial);
            }
            while (original != initial);
        }

        remove
        {
            FtpFileOperationEventHandler original = _fileOperationSkipping;
            FtpFileOperationEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationEventHandler modified =
                    (FtpFileOperationEventHandler)Delegate.Remove(initial, value);
                original = System.Threading.Interlocked.CompareExchange(
                    ref _fileOperationSkipping, modified, initial);
            }
            while (original != initial);
        }
    }

    public event FtpFileOperationErrorEventHandler FtpFileOperationError
    {
        add
        {
            FtpFileOperationErrorEventHandler original = _fileOperationError;
            FtpFileOperationErrorEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationErrorEventHandler modified =
                    (FtpFileOperationErrorEventHandler)Delegate.Combine(initial, value);
                original = System.Threading.Interlocked.CompareExchange(
                    ref _fileOperationError, modified, initial);
            }
            while (original != initial);
        }

        remove
        {
            FtpFileOperationErrorEventHandler original = _fileOperationError;
            FtpFileOperationErrorEventHandler initial;

            do
            {
                initial = original;
                FtpFileOperationErrorEventHandler modified =
                    (FtpFileOperationErrorEventHandler)Delegate.Remove(initial, value);
                original = System.Threading.Interlocked.CompareExchange(
                    ref _fileOperationError, modified, initial);
            }
            while (original != initial);
        }
    }

    /// <summary>
    /// Exceptions thrown by subscribers are swallowed so that a faulty handler cannot break the
    /// transfer. Each handler is called on its own, so one that throws does not keep the handlers
    /// after it from running, and anything it set on e before throwing still counts.
    /// </summary>
    internal void OnFileOperationStarting(FtpFileOperationCancelEventArgs e)
    {
        // The field is read once for the null test and again for the call. Another thread removing
        // the last handler in between would make the call throw a NullReferenceException.
        if (_fileOperationStarting != null)
        {
            foreach (FtpFileOperationCancelEventHandler handler in _fileOperationStarting.GetInvocationList())
            {
                try 
                { 
                    handler(this, e); 
                }
                catch{}
            }
        }
    }

    /// <summary>
    /// Like the starting event, a handler that throws is ignored and the handlers after it are
    /// still called.
    /// </summary>
    internal void OnFileOperationComplete(FtpFileOperationEventArgs e)
    {
        if (_fileOperationComplete != null)
        {
            foreach (FtpFileOperationEventHandler handler in _fileOperationComplete.GetInvocationList())
            {
                try
                {
                    handler(this, e);
                }
                catch{}
            }
        }
    }

    /// <summary>
    /// Like the starting event, a handler that throws is ignored and the handlers after it are
    /// still called.
    /// </summary>
    internal void OnFileOperationSkipping(FtpFileOperationEventArgs e)
    {
        if (_fileOperationSkipping != null)
        {
            foreach (FtpFileOperationEventHandler handler in _fileOperationSkipping.GetInvocationList())
            {
                try
                {
                    handler(this, e);
                }
                catch{}
            }
        }
    }

    /// <summary>
    /// A handler that throws here is swallowed as well, so an error report cannot itself raise a
    /// second error into the transfer.
    /// </summary>
    internal void OnFileOperationError(FtpFileOperationErrorEventArgs e)
    {
        if (_fileOperationError != null)
        {
            foreach (FtpFileOperationErrorEventHandler handler in _fileOperationError.GetInvocationList())
            {
                try
                {
                    handler(this, e);
                }
                catch {}
            }
        }
    }
    #endregion

    ///<summary>Path on the local machine to transfer file/files to.</summary>  
    public string LocalPath
    {
        get{return _localPath;}
        set{_localPath = value;}
    }

    ///<summary>File extensions to limit the transfers, set this to "" to copy all files and extensions.</summary>
    public string[] FileExtensions
    {
        // The array is returned by reference, so callers that change its elements change the
        // filter of this instance.
        get{return _fileExtensions;}
        set{_fileExtensions = value;}
    }

    ///<summary>Get or set a value that indicates whether to perform the operation recursively on 
    ///   all folders within the current folder, or just on their own files and folders.</summary>
    public bool Recursive
    {
        get{return _recursive;}
        set{_recursive = value;}
    }

    ///<summary>Get or set a value that indicates whether to overwrite files that already exist.</summary>
    public bool OverwriteExisting
    {
        get{return _overwriteExisting;}
        set{_overwriteExisting = value;}
    }
}
