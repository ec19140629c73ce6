/*
 * Persists a client configuration object as a file, whose directory comes from a subclass and
 * whose file name defaults to a fixed name, and guards every load, save and delete with a lock
 * tied to that file path. Load tries four ways to read the file in turn (encrypted or plain, each
 * with the default encoding and then UTF-8), and attaches each failed attempt's message to the
 * next exception. If every attempt fails, Load records the file text on the exception, deletes the
 * file unless a debugger is attached, and rethrows. A static list marks which config types are
 * being loaded right now, so that a constructor asked to load from file skips loading while Load
 * or GetConfigFilePath is creating instances of that type. The path lock is always taken before
 * the type lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;
using SyteVia.Common.Types;
using SyteVia.DriverDetective.ExceptionLogging;

namespace SyteVia.Common.Client
{
    /// <summary>
    /// Client settings file manager that allows data to be persisted accross app executions.
    /// Serializes all access to all Load/Save/Delete calls per-filepath, to avoid race conditions.
    /// </summary>
    [XmlRootAttribute("config")]
    public abstract class ClientConfigBase : ClientBase
    {
        /// <summary>
        /// Used by the constructors whenever a null or empty file name is given.
        /// </summary>
        private const string DEFAULT_FILENAME = "unknown.dat";

        protected static object _InstanceSyncLock = new object();
        protected static bool _ConstructorIsLoading = false;
        protected static object _ConstructorLoadSyncLock = new object();

        /// <summary>
        /// Supplied by each subclass; FileDirectory calls it lazily whenever its cached value is
        /// empty, for example after DistributorName or ProductName change.
        /// </summary>
        protected abstract string GetConfigFileDirectory();

        /// <summary>
        /// The path lock makes concurrent Load, Save and Delete calls on the same file wait for
        /// each other; the encrypted or plain format is chosen by the instance's IsSavedEncrypted,
        /// which defaults to true.
        /// </summary>
        public static void Save<T>(T clientConfig)
            where T : ClientConfigBase
        {
            lock (IOUtility.GetPathSyncLock(clientConfig.FileFullName))
            {
                if (clientConfig.IsSavedEncrypted)
                    SerializationBase.SaveEncrypted<T>(clientConfig, clientConfig.FileFullName);
                else
                    SerializationBase.Save<T>(clientConfig, clientConfig.FileFullName);
            }
        }

        /// <summary>
        /// Returns null, without touching the type list, when the file is missing or empty; returns
        /// a config with IsLoaded set on success; throws after deleting the file when nothing can
        /// read it.
        /// </summary>
        public static T Load<T>(string clientConfigPath)
            where T : ClientConfigBase
        {
            T config = null;

            lock (IOUtility.GetPathSyncLock(clientConfigPath))
            {
                if (IOUtility.FileExistsAndNotEmpty(clientConfigPath))
                {
                    // The type lock stays held for the whole deserialization, so another thread's
                    // loading constructor for T waits here and then sees a consistent list.
                    lock (_TypeLocksSyncLock)
                    {
                        // Marks T as loading, so any T constructor run with loadFromFile during
                        // deserialization returns before calling Reload.
                        SetIsConstructorLoading(typeof(T));
                        try
                        {
                            // Holds the latest failure; each later attempt clears it on success,
                            // or stores the previous message as data on its own exception and
                            // replaces it.
                            Exception loadException = null;

                            // First, try to deserialize encrypted with the default encoding
                            try
                            {
                                config = SerializationBase.LoadEncrypted<T>(clientConfigPath, SerializationBase.DEFAULT_ENCODING);
                                loadException = null;
                            }
                            catch (Exception loadEncryptedExceptionDefault)
                            {
                                loadException = loadEncryptedExceptionDefault;
                            }

                            // Then encrypted with utf8, if the default encoding is another one
                            if (loadException != null && SerializationBase.DEFAULT_ENCODING != Encoding.UTF8)
                            {
                                try
                                {
                                    config = SerializationBase.LoadEncrypted<T>(clientConfigPath, Encoding.UTF8);
                                    loadException = null;
                                }
                                catch (Exception loadEncryptedExceptionUtf8)
                                {
                                    ExceptionProvider.SetExceptionData(loadEncryptedExceptionUtf8, "LoadEncryptedExceptionDefault", loadException.Message);
                                    loadException = loadEncryptedExceptionUtf8;
                                }
                            }

                            // Then unencrypted with the default encoding
                            if (loadException != null)
                            {
                                try
                                {
                                    config = SerializationBase.Load<T>(clientConfigPath, SerializationBase.DEFAULT_ENCODING);
                                    loadException = null;
                                }
                                catch (Exception loadExceptionDefault)
                                {
                                    ExceptionProvider.SetExceptionData(loadExceptionDefault, "LoadEncryptedExceptionUtf8", loadException.Message);
                                    loadException = loadExceptionDefault;
                                }
                            }

                            // Finally unencrypted with utf8, if the default encoding is another one
                            if (loadException != null && SerializationBase.DEFAULT_ENCODING != Encoding.UTF8)
                            {
                                try
                                {
                                    config = SerializationBase.Load<T>(clientConfigPath, Encoding.UTF8);
                                    loadException = null;
                                }
                                catch (Exception loadExceptionUtf8)
                                {
                                    ExceptionProvider.SetExceptionData(loadExceptionUtf8, "LoadExceptionDefault", loadException.Message);
                                    loadException = loadExceptionUtf8;
                                }
                            }

                            // Reached only when all attempts failed; loadException is then the
                            // last one, carrying the earlier messages as data.
                            if (loadException != null)
                            {
                                try
                                {
                                    // File text is stored under keys such as FileContents_ plus
                                    // the encoding's name; empty text is not recorded.
                                    string fileContents = IOUtility.ReadTextFromFile(clientConfigPath, SerializationBase.DEFAULT_ENCODING);
                                    if (!string.IsNullOrEmpty(fileContents))
                                        ExceptionProvider.SetExceptionData(loadException, string.Format("FileContents_{0}", SerializationBase.DEFAULT_ENCODING.ToString()), fileContents);

                                    if (SerializationBase.DEFAULT_ENCODING != Encoding.UTF8)
                                    {
                                        fileContents = IOUtility.ReadTextFromFile(clientConfigPath, Encoding.UTF8);
                                        if (!string.IsNullOrEmpty(fileContents))
                                            ExceptionProvider.SetExceptionData(loadException, string.Format("FileContents_{0}", Encoding.UTF8.ToString()), fileContents);
                                    }
                                }
                                catch
                                {
                                    // Ignore exception occuring from reading a binary file as text
                                }

                                // All the above attempts failed, delete file so a new one can be created
                                if (!Debugger.IsAttached)
                                {
                                    try { IOUtility.FileDelete(clientConfigPath); }
                                    catch { } // ignore delete errors
                                }

                                // Rethrows the last exception with its stack trace preserved; the
                                // finally block below still clears the loading mark for T.
                                ExceptionUtility.PreserveStackTraceAndThrow(loadException);
                            }
                        }
                        finally
                        {
                            // Runs even on throw; without it T would stay marked and its loading
                            // constructors would skip loading from then on.
                            SetIsConstructorNotLoading(typeof(T));
                        }
                    }

                    // Only names left empty by the file are filled. For example, a file in
                    // CommonAppDataPath\DistA\ProdB gets distributor DistA and product ProdB.
                    if (config != null && (string.IsNullOrEmpty(config.DistributorName) || string.IsNullOrEmpty(config.ProductName)))
                    {
                        // Set the current product and distributor from the path (if not already set in serialized XML data)
                        string distributorName;
                        string productName;
                        if (GetDistributorProductNamesFromPath(config, clientConfigPath, out distributorName, out productName))
                        {
                            if (!string.IsNullOrEmpty(distributorName) && string.IsNullOrEmpty(config.DistributorName))
                                config.DistributorName = distributorName;
                            if (!string.IsNullOrEmpty(productName) && string.IsNullOrEmpty(config.ProductName))
                                config.ProductName = productName;
                        }
                    }
                    // IsLoaded is set only when deserialization produced an object.
                    if (config != null)
                        config.IsLoaded = true;
                }
            }
            return config;
        }

        /// <summary>
        /// Builds a throwaway instance to learn the path; an empty path gives null instead of
        /// reading a file.
        /// </summary>
        public static T Load<T>(string distributorName, string productName)
            where T : ClientConfigBase
        {
            string path = GetConfigFilePath<T>(distributorName, productName);
            return string.IsNullOrEmpty(path) ? 
                null : 
                Load<T>(path);
        }

        /// <summary>
        /// Takes the same path lock as Load and Save, so deletion never overlaps a read or write of
        /// that file.
        /// </summary>
        public static void Delete(ClientConfigBase clientConfig)
        {
            lock (IOUtility.GetPathSyncLock(clientConfig.FileFullName))
                IOUtility.FileDelete(clientConfig.FileFullName);
        }

        /// <summary>
        /// CreateInstance decides whether an instance exists; if it returns null, nothing is
        /// deleted.
        /// </summary>
        public static void Delete<T>(string distributorName, string productName)
            where T : ClientConfigBase
        {
            T config = CreateInstance<T>(distributorName, productName);
            if (config != null)
                config.Delete();
        }

        /// <summary>
        /// Marks T as loading while the temporary instance is built, so its constructor does not
        /// read the file; only its FileFullName is kept, and an empty string is returned when no
        /// instance was created.
        /// </summary>
        public static string GetConfigFilePath<T>(string distributorName, string productName)
            where T : ClientConfigBase
        {
            string path;
            T o;
            lock (_TypeLocksSyncLock)
            {
                SetIsConstructorLoading(typeof(T));
                try
                {
                    o = CreateInstance<T>(distributorName, productName);

                    if (o != null)
                        path = o.FileFullName;
                    else
                        path = string.Empty;
                }
                finally
                {
                    SetIsConstructorNotLoading(typeof(T));
                }
            }
            return path;
        }

        public static bool GetDistributorProductNamesFromPath(ClientConfigBase config, out string distributorName, out string productName)
        {
            return GetDistributorProductNamesFromPath(config, config.FileFullName, out distributorName, out productName);
        }

        /// <summary>
        /// Reads the names from the folders between an app-data root and the file. With one folder
        /// both names take its value; with two or more, the first two are used and deeper folders
        /// are ignored.
        /// </summary>
        public static bool GetDistributorProductNamesFromPath(ClientConfigBase config, string path, out string distributorName, out string productName)
        {
            distributorName = "";
            productName = "";

            // Out values are already empty strings here, so callers get empty names on every false
            // return.
            if (config == null)
                return false;
            if (string.IsNullOrEmpty(path))
                return false;

            string commonAppDataPath = config.CommonAppDataPath;
            string userAppDataPath = config.UserAppDataPath;
            string directory = Path.GetDirectoryName(path);
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

            string[] parts = null;
            // The prefix match ignores case and checks the common root before the user root; a
            // path under neither leaves parts null and the method returns false.
            if (directory.StartsWith(commonAppDataPath, StringComparison.InvariantCultureIgnoreCase))
                parts = directory.Remove(0, commonAppDataPath.Length).Split(separators, StringSplitOptions.RemoveEmptyEntries);
            else if (directory.StartsWith(userAppDataPath, StringComparison.InvariantCultureIgnoreCase))
                parts = directory.Remove(0, userAppDataPath.Length).Split(separators, StringSplitOptions.RemoveEmptyEntries);

            if (parts != null)
            {
                if (parts.Length == 1)
                {
                    distributorName = parts[0];
                    productName = parts[0];
                }
                else if (parts.Length >= 2)
                {
                    distributorName = parts[0];
                    productName = parts[1];
                }
            }

            // True only when both names are non-empty; a single folder sets both, so it also
            // returns true.
            if (string.IsNullOrEmpty(distributorName))
                return false;
            return !string.IsNullOrEmpty(productName);
        }


        #region ConstructorLoads

        /// <summary>
        /// Guards the list below and also serializes whole loads in Load, GetConfigFilePath and the
        /// loading constructor; the helpers lock it again, which Monitor allows on the same thread.
        /// </summary>
        private static object _TypeLocksSyncLock = new object();
        private static List<Type> _TypesCurrentlyLoadingFromConstructors = new List<Type>();
        /// <summary>
        /// Adds a type at most once, and recreates the list if it is null.
        /// </summary>
        private static void SetIsConstructorLoading(Type type) { lock (_TypeLocksSyncLock) { if (IsConstructorLoading(type)) return; if (_TypesCurrentlyLoadingFromConstructors == null) _TypesCurrentlyLoadingFromConstructors = new List<Type>(); _TypesCurrentlyLoadingFromConstructors.Add(type); } }
        /// <summary>
        /// Removes the type only if present, so calling it twice is harmless.
        /// </summary>
        private static void SetIsConstructorNotLoading(Type type) { lock (_TypeLocksSyncLock) { if (IsConstructorLoading(type)) _TypesCurrentlyLoadingFromConstructors.Remove(type); } }
        /// <summary>
        /// A null or empty list means no type is loading.
        /// </summary>
        private static bool IsConstructorLoading(Type type) { lock (_TypeLocksSyncLock) { if (_TypesCurrentlyLoadingFromConstructors == null) return false; if (_TypesCurrentlyLoadingFromConstructors.Count == 0) return false; return _TypesCurrentlyLoadingFromConstructors.Contains(type); } }

        #endregion

        public ClientConfigBase(ICloneable clone)
            : base(clone)
        {
        }

        public ClientConfigBase(string distributorName, string productName)
            : this(distributorName, productName, "", false)
        {
        }

        public ClientConfigBase(string distributorName, string productName, string fileName)
            : this(distributorName, productName, fileName, false)
        {
        }

        /// <summary>
        /// With loadFromFile, fills this instance from its file through Reload, unless this type is
        /// already marked as loading.
        /// </summary>
        public ClientConfigBase(string distributorName, string productName, string fileName, bool loadFromFile)
            : base(distributorName, productName)
        {
            if (string.IsNullOrEmpty(fileName))
                fileName = DEFAULT_FILENAME;

            _FileName = fileName;

            if (loadFromFile)
            {
                Type type = GetType();
                // Early exit without taking any lock; the check is repeated after locking because
                // another thread may have marked the type while this one waited.
                if (IsConstructorLoading(type))
                    return;

                // The path lock is taken before the type lock, in the same order as Load.
                lock (IOUtility.GetPathSyncLock(FileFullName))
                lock (_TypeLocksSyncLock)
                {
                    if (IsConstructorLoading(type))
                        return;

                    SetIsConstructorLoading(type);
                    try
                    {
                        // Reload reaches the static Load on this thread, which takes the same path
                        // and type locks again; Monitor allows this because they are already held
                        // here.
                        Reload();
                    }
                    finally
                    {
                        SetIsConstructorNotLoading(type);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves distributor and product names empty, so the directory depends only on the
        /// subclass's GetConfigFileDirectory.
        /// </summary>
        protected ClientConfigBase(string fileName)
            : this("", "", fileName, false)
        {
        }

        protected ClientConfigBase()
            : this(DEFAULT_FILENAME)
        {
        }

        /// <summary>
        /// When a subclass returns true, Reload swallows load failures and keeps the current
        /// values.
        /// </summary>
        protected virtual bool SuppressLoadException
        {
            get { return false; }
        }

        /// <summary>
        /// True after a successful Load or Reload; also copied by CopyFrom.
        /// </summary>
        [XmlIgnore()]
        public bool IsLoaded { get; protected set; }

        /// <summary>
        /// Empty values, and values equal to the current one ignoring case, are ignored; a real
        /// change clears the cached directory and full path, so both are rebuilt from
        /// GetConfigFileDirectory on the next read.
        /// </summary>
        [XmlIgnore()]
        public override string DistributorName
        {
            get { return base.DistributorName; }
            set
            {
                if (!string.IsNullOrEmpty(value) && string.Compare(value, base.DistributorName, true) != 0)
                {
                    base.DistributorName = value;
                    _FileDirectory = "";
                    _FileFullName = "";
                }
            }
        }

        [XmlIgnore()]
        public override string ProductName
        {
            get { return base.ProductName; }
            set
            {
                if (!string.IsNullOrEmpty(value) && string.Compare(value, base.ProductName, true) != 0)
                {
                    base.ProductName = value;
                    _FileDirectory = "";
                    _FileFullName = "";
                }
            }
        }

        /// <summary>
        /// A changed name clears only the cached full path; the directory is kept.
        /// </summary>
        private string _FileName;
        [XmlIgnore()]
        public virtual string FileName
        {
            get { return _FileName; }
            protected set
            {
                if (!string.IsNullOrEmpty(value) && string.Compare(value, _FileName, true) != 0)
                {
                    _FileName = value;
                    _FileFullName = "";
                }
            }
        }

        private string _FileDirectory;
        [XmlIgnore()]
        public virtual string FileDirectory
        {
            // Lazy: an empty cache is filled from GetConfigFileDirectory through the setter, which
            // also clears the full path.
            get
            {
                if (string.IsNullOrEmpty(_FileDirectory))
                    FileDirectory = GetConfigFileDirectory();

                return _FileDirectory;
            }
            protected set
            {
                if (!string.IsNullOrEmpty(value) && string.Compare(value, _FileDirectory, true) != 0)
                {
                    _FileDirectory = value;
                    _FileFullName = "";
                }
            }
        }

        private string _FileFullName;
        [XmlIgnore()]
        public virtual string FileFullName
        {
            // Built as directory plus name only when the cache is empty and both parts are known;
            // otherwise the cached value, possibly empty, is returned.
            get
            {
                if (string.IsNullOrEmpty(_FileFullName) && !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(FileDirectory))
                {
                    FileFullName = Path.Combine(FileDirectory, FileName);
                }

                return _FileFullName;
            }
            // Splits the new path back into name and directory so the three fields stay
            // consistent; for example dir\sub\a.dat gives name a.dat and directory dir\sub.
            protected set
            {
                if (!string.IsNullOrEmpty(value) && string.Compare(value, _FileFullName, true) != 0)
                {
                    _FileName = Path.GetFileName(value);
                    _FileDirectory = Path.GetDirectoryName(value);
                    _FileFullName = value;
                }
            }
        }

        public bool FileExists
        {
            get { return IOUtility.FileExists(FileFullName); }
        }

        public bool FileExistsAndNotEmpty
        {
            get { return IOUtility.FileExistsAndNotEmpty(FileFullName); }
        }

        /// <summary>
        /// DateTime.MinValue when the file is missing or empty, which callers can treat as never
        /// written.
        /// </summary>
        public DateTime FileLastModifiedDate
        {
            get { return FileExistsAndNotEmpty ? IOUtility.GetFileInfoFromPath(FileFullName).LastWriteTime : DateTime.MinValue; }
        }

        public DateTime FileLastModifiedDateUtc
        {
            get { return FileExistsAndNotEmpty ? IOUtility.GetFileInfoFromPath(FileFullName).LastWriteTimeUtc : DateTime.MinValue; }
        }

        /// <summary>
        /// Subclasses return false to write plain files; Load still accepts either format.
        /// </summary>
        protected virtual bool IsSavedEncrypted { get { return true; } }

        private bool _IsSingletonInstance;
        [XmlIgnore()]
        public bool IsSingletonInstance
        {
            get { return _IsSingletonInstance; }
            protected set { _IsSingletonInstance = value; }
        }

        public void Delete()
        {
            Delete(this);
        }

        /// <summary>
        /// Finds a static Load(string) on the runtime type or its bases, closes it over that type
        /// if generic, and invokes it with FileFullName. A null result, from a missing or empty
        /// file, leaves this instance and IsLoaded unchanged.
        /// </summary>
        public virtual void Reload()
        {
            ClientConfigBase thisNew;

            try
            {
                Type type = GetType();

                // The single string parameter type selects Load(string path) rather than the
                // overload taking distributor and product names.
                MethodInfo mi = type.GetMethod(
                    "Load",
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy,
                    null,
                    new Type[] { typeof(string) },
                    null);

                if (mi.IsGenericMethod)
                    mi = mi.MakeGenericMethod(new Type[] { type });

                thisNew = (ClientConfigBase)mi.Invoke(null, new object[] { FileFullName });
                if (thisNew != null)
                {
                    // Copies the loaded object's data into this instance, so existing references
                    // to it see the file's values.
                    CopyFrom(thisNew);
                    IsLoaded = true;
                }
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps Load's exception; the inner one is rethrown with its stack
                // trace, after the wrapper's data has been copied onto it.
                if (!SuppressLoadException)
                {
                    if (ex.InnerException != null)
                    {
                        ExceptionUtility.CopyExceptionData(ex, ex.InnerException);
                        ExceptionUtility.PreserveStackTraceAndThrow(ex.InnerException);
                    }
                    throw;
                }
            }
            catch (Exception)
            {
                if (!SuppressLoadException)
                    throw;
            }
        }

        /// <summary>
        /// Writes to this instance's FileFullName, in the format chosen by its IsSavedEncrypted.
        /// </summary>
        public virtual void Save()
        {
            Save<ClientConfigBase>(this);
        }

        /// <summary>
        /// Copies the backing fields directly, bypassing the setters, so the source's name,
        /// directory and full path arrive as they are and no caches get cleared.
        /// </summary>
        public override void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            base.CopyFrom(o, parameters);

            if (o is ClientConfigBase)
            {
                ClientConfigBase source = (ClientConfigBase)o;
                this._FileName = source._FileName;
                this._FileDirectory = source._FileDirectory;
                this._FileFullName = source._FileFullName;
                this.IsLoaded = source.IsLoaded;
            }
        }

        public bool GetDistributorProductNamesFromPath(out string distributorName, out string productName)
        {
            return GetDistributorProductNamesFromPath(this, out distributorName, out productName);
        }

        #region XML

        /// <summary>
        /// Assigns the fields directly; a missing fileDirectory element leaves the field empty, to
        /// be filled from GetConfigFileDirectory on first read.
        /// </summary>
        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            switch (helper.LocalName)
            {
                case "fileName":
                    _FileName = helper.ReadElementAsString();
                    break;

                case "fileDirectory":
                    _FileDirectory = helper.ReadElementAsString();
                    break;

                default:
                    base.ReadXmlItem(helper);
                    break;
            }
        }

        /// <summary>
        /// Uses the getters, so an unset directory is resolved from GetConfigFileDirectory before
        /// it is written.
        /// </summary>
        protected override void WriteXmlElements(XmlWriterHelper helper)
        {
            base.WriteXmlElements(helper);

            helper.WriteElement("fileName", FileName);
            helper.WriteElement("fileDirectory", FileDirectory);
        }
        #endregion
    }
}
