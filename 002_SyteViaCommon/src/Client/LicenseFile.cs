/*
 * Keeps a machine token and a user (registration) token for the current user, stored in a small
 * binary license file under the user application data folder. Construction loads the tokens at
 * once. If the file is missing or empty, they come from the product's HKLM registry key or a new
 * fingerprint-based token, and the file is written. Otherwise the file is read, values are
 * decrypted when needed, and the machine token is renewed if it no longer matches the machine
 * fingerprint. CreateLicenseFile writes three length-prefixed strings in the same order the reader
 * expects.
 */
using System;
using System.Security.Principal;
using SyteVia.DriverDetective.ExceptionLogging;
using SyteVia.Common.Security;
using System.IO;
using SyteVia.Common.Cryptography;
using Microsoft.Win32;
using System.Windows.Forms;

namespace SyteVia.Common.Client
{
    public sealed class LicenseFile: ClientConfigBase
    {
        /// <summary>
        /// Both tokens start empty and stay empty if reading fails before they are assigned.
        /// </summary>
        private string machineToken = "";
        private string userToken = "";


        /// <summary>
        /// Chains with the default license file name "dd.lic".
        /// </summary>
        public LicenseFile(string distributorName, string productName)
            : this(distributorName, productName, "dd" + ".lic")
        {
        }
        
        public LicenseFile(string distributorName, string productName, string fileName)
            : base(distributorName, productName, fileName)
        {
            // Runs the load-or-create logic during construction, so the tokens are set as soon as
            // the object exists; a failed file write is logged, not thrown.
            CheckSetRegistrationKey();
        }

        public string MachineToken
        {
            get
            {
                return machineToken;
            }
            private set
            {
                machineToken = value;
            }
        }

        /// <summary>
        /// Alias of MachineToken, but with a public setter, while MachineToken's own setter is
        /// private.
        /// </summary>
        public string UUID
        {
            get
            {
                return this.MachineToken;
            }
            set
            {
                this.MachineToken = value;
            }
        }

        public string UserToken
        {
            get
            {
                return userToken;
            }
            set
            {
                userToken = value;
            }
        }

        //Standardised Registration Key
        public string RegistrationKey
        {
            get
            {
                return UserToken;
            }
            // Private setter, so outside code changes this value only through UserToken.
            private set
            {
                UserToken = value;
            }
        }

        /// <summary>
        /// The license file lives under the per-user application data path, so each Windows user
        /// has a separate file.
        /// </summary>
        protected override string GetConfigFileDirectory()
        {
            return UserAppDataPath;
        }


        /// <summary>
        /// Fills both tokens: with no usable file it seeds them from the registry or a fresh token
        /// and writes the file; otherwise it reads the file and compares the machine token with the
        /// current fingerprint.
        /// </summary>
        private void CheckSetRegistrationKey()
        {
            if (!FileExistsAndNotEmpty)
            {
                string value = new FingerPrint().Value(false);

                // Read-only open of HKLM\Software\<product>; a null result, meaning no such key,
                // sends control to the else branch.
                RegistryKey productRegKey = Registry.LocalMachine.OpenSubKey(
                  string.Format(@"Software\{0}", ProductName));

                if (productRegKey != null)
                {
                    // Convert.ToString turns a missing value into an empty string, so an absent
                    // value and an empty one are handled alike.
                    string userKey = Convert.ToString(productRegKey.GetValue("RegistrationKey"));

                    if (userKey == string.Empty)
                    {
                        // With no registration key, a GUID string is stored; formatted GUIDs are
                        // 36 characters, the length the reader accepts as plain text.
                        UserToken = Guid.Empty.ToString();
                    }
                    else
                    {
                        UserToken = userKey;
                    }


                    string machineIdentifier =
                        Convert.ToString(productRegKey.GetValue("MachineIdentifier"));

                    if (machineIdentifier == string.Empty)
                    {
                        MachineToken = AddUniqueId(value);
                    }
                    else
                    {
                        MachineToken = machineIdentifier;
                    }
                }
                else
                {
                    MachineToken = AddUniqueId(value);
                    UserToken = Guid.Empty.ToString();
                }

                // Writes whichever tokens were chosen above, encrypted, to the new file.
                CreateLicenseFile();
            }
            else
            {
                FileInfo objFile = new FileInfo(FileFullName);

                try
                {
                    using (FileStream fs = objFile.OpenRead())
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            // Skips the header string; the order header, machine key, user key
                            // must match CreateLicenseFile.
                            br.ReadString();    //"DO NOT MODIFY"
                            string mKey = br.ReadString();      //Machine Key
                            string uKey = br.ReadString();      //User Key

                            // A 36-character value, the length of a formatted GUID, is taken as
                            // plain text; any other length is decrypted.
                            if (mKey.Length != 36)
                            {
                                MachineToken = Cryptographer.DecryptDefault(mKey);
                            }
                            else
                            {
                                MachineToken = mKey;
                            }

                            try
                            {
                                if (uKey.Length != 36)
                                {
                                    UserToken = Cryptographer.DecryptDefault(uKey);
                                }
                                else
                                {
                                    UserToken = uKey;
                                }
                            }
                            catch
                            {
                                // A bad user key is ignored and UserToken keeps its earlier value;
                                // a message appears only under a debugger.
                                if (System.Diagnostics.Debugger.IsAttached)
                                {
                                    MessageBox.Show("Error parsing registration key from license file.");
                                }
                            }
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // An ArgumentOutOfRangeException while reading rewrites the file from the
                    // tokens set so far and skips the fingerprint check.
                    CreateLicenseFile();
                    return;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as EndOfStreamException from ReadString on a
                    // truncated file, is logged, Delete is called and the fingerprint check is
                    // skipped.
                    ExceptionProvider.HandleException(ex, "Client");
                    this.Delete();
                    return;
                }

                string currentKey = new FingerPrint().Value(false);
                objFile.Refresh();
                // The machine token starts with the fingerprint it was built from (see
                // AddUniqueId), so its first eight characters are compared with the current
                // fingerprint value.
                string currKey = SafeValue.String(MachineToken).Substring(0, 8);

                if (currentKey != currKey)
                {
                    // On a mismatch the fingerprint computed with true is tried; only if that also
                    // differs is a new machine token built from it and the file rewritten.
                    string mid = new FingerPrint().Value(true);

                    if (mid != currKey)
                    {
                        MachineToken = AddUniqueId(mid);
                        CreateLicenseFile();
                    }
                }
            }
        }
     

        /// <summary>
        /// Appends the new GUID string from index 8 on, which is its first hyphen plus 27 more
        /// characters (28 in all), to the fingerprint; an 8-character fingerprint thus yields a
        /// 36-character token.
        /// </summary>
        private string AddUniqueId(string machineKey)
        {
            string uniqueId = Guid.NewGuid().ToString().Substring(8);
            return string.Format("{0}{1}", machineKey, uniqueId);
        }

        /// <summary>
        /// Overwrites the file with the header and both encrypted tokens. An IOException is
        /// retried, up to ten attempts 100 ms apart (about 0.9 s of waiting). The tenth failure, or
        /// any other exception, is logged and the method returns without throwing.
        /// </summary>
        public void CreateLicenseFile()
        {
                int retryCount = 1;
                bool tmpLicFileExists = false;
                FileInfo licInfo = null;

                while (true)
                {
                    try
                    {
                        if (File.Exists(FileFullName))
                        {
                            tmpLicFileExists = true;

                            try
                            {
                                // Attributes are cleared first because FileMode.Create fails on a
                                // read-only file; errors here are ignored because the next lines
                                // set Normal again.
                                IOUtility.FileEnsureNormalAttributes(FileFullName);
                            }
                            catch
                            {
                            }

                            licInfo = new FileInfo(FileFullName);
                            licInfo.Attributes = FileAttributes.Normal;
                            licInfo.Refresh();
                        }

                        // FileMode.Create truncates an existing file, so no old bytes remain after
                        // a shorter rewrite.
                        using (FileStream fw = new FileStream(FileFullName, FileMode.Create))
                        {
                            using (BinaryWriter bw = new BinaryWriter(fw))
                            {
                                bw.Write("DO NOT MODIFY");
                                bw.Write(Cryptographer.EncryptDefault(this.MachineToken));
                                bw.Write(Cryptographer.EncryptDefault(this.UserToken));
                            }
                        }

                        try
                        {
                            // Access-control errors are ignored; the content has already been
                            // written.
                            IOUtility.FileSetAccessControl(FileFullName);
                        }
                        catch
                        {
                        }

                        licInfo = new FileInfo(FileFullName);
                        // The file is left read-only after each successful write, and the next
                        // write clears this first.
                        licInfo.Attributes = FileAttributes.ReadOnly;

                        break;
                    }
                    catch (IOException ex)
                    {
                        // retryCount starts at 1 and counts attempts, so this branch runs on the
                        // tenth failed attempt.
                        if (retryCount == 10)
                        {
                            // Adds the attempt count, whether the file existed and its last known
                            // attributes to the exception before logging it.
                            ExceptionProvider.SetExceptionData(ex, "RetryCount", retryCount.ToString());
                            ExceptionProvider.SetExceptionData(ex, "LicFileExists", 
                                tmpLicFileExists.ToString());

                            if (licInfo != null)
                                ExceptionProvider.SetExceptionData(ex, "LicFileAttributes", licInfo.Attributes.ToString());

                            ExceptionProvider.HandleException(ex, "Client");
                            break;
                        }
                        else
                        {
                            retryCount++;
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionProvider.HandleException(ex, "Client");
                        break;
                    }
                }
        }


        /// <summary>
        /// Appends the current UTC time, truncated to the minute, as a FileTime number written as a
        /// length-prefixed string. It then sets the file's last-write time to that same value and
        /// marks the file read-only.
        /// </summary>
        private void WriteTimeCode()
        {
            
                FileInfo dateInfo = new FileInfo(FileFullName);
                BinaryWriter bwTime = null;
                DateTime utcNow = DateTime.UtcNow;
                DateTime lastWriteTime = DateTime.MinValue;

                try
                {
                    // Drops seconds and fractions: 14:37:52.6 becomes 14:37:00.
                    lastWriteTime = new DateTime(utcNow.Year,
                        utcNow.Month, utcNow.Day, utcNow.Hour,
                        utcNow.Minute, 0);

                    // OpenWrite does not truncate, and seeking to the end makes the write append
                    // after the existing strings.
                    bwTime = new BinaryWriter(dateInfo.OpenWrite());
                    bwTime.Seek(0, SeekOrigin.End);
                    bwTime.Write(lastWriteTime.ToFileTime().ToString());
                    bwTime.Close();
                }
                catch (Exception ex)
                {
                    ExceptionProvider.HandleException(ex, "Client");
                }
                finally
                {
                    // Closing again in finally covers a throw from Write; a second Close on the
                    // writer does nothing.
                    if (bwTime != null)
                        bwTime.Close();
                }

                //This is the line that sets the last write time to now
                try
                {
                    // A separate try, so the timestamp and read-only attribute are still attempted
                    // after a failed append.
                    dateInfo.LastWriteTime = lastWriteTime;
                    dateInfo.Attributes = FileAttributes.ReadOnly;
                }
                catch (Exception ex)
                {
                    ExceptionProvider.HandleException(ex, "Client");
                }
        }

        /// <summary>
        /// Passes this instance to the base class's generic save for LicenseFile.
        /// </summary>
        public override void Save()
        {
            Save<LicenseFile>(this);
        }
    }
}
