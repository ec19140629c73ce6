using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Principal;
using System.Text;

namespace SyteVia.Common
{
	/// <summary>
	/// File and folder helpers.
	/// </summary>
	public static class IOUtility
	{
		#region Fields

		private static readonly Dictionary<string, object> _PathSyncLocks = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

		#endregion

		#region Paths

		public static bool PathExists(string path)
		{
			return PathIsFile(path) || PathIsDirectory(path);
		}

		public static bool PathIsFile(string path)
		{
			return File.Exists(path);
		}

		public static bool PathIsDirectory(string path)
		{
			return Directory.Exists(path);
		}

		/// <summary>
		/// The one lock object for a full path, whatever its case, shared by every caller.
		/// </summary>
		public static object GetPathSyncLock(string path)
		{
			string key = Path.GetFullPath(path);
			lock (_PathSyncLocks)
			{
				object syncLock;
				if (!_PathSyncLocks.TryGetValue(key, out syncLock))
				{
					syncLock = new object();
					_PathSyncLocks.Add(key, syncLock);
				}
				return syncLock;
			}
		}

		/// <summary>
		/// Creates the folder with its missing parents; with pathIsFile the path names a file,
		/// and the folder that holds it is created.
		/// </summary>
		public static void CreateFolder(string path, bool pathIsFile)
		{
			Directory.CreateDirectory(pathIsFile ? Path.GetDirectoryName(path) : path);
		}

		/// <summary>
		/// The folder from the Windows shell, for a special folder that the framework does not give.
		/// </summary>
		public static string Win32GetSpecialFolderPath(Environment.SpecialFolder specialFolder)
		{
			StringBuilder path = new StringBuilder(260);
			SHGetFolderPath(IntPtr.Zero, (int)specialFolder, IntPtr.Zero, 0, path);
			return path.ToString();
		}

		#endregion

		#region Files

		public static bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public static bool FileExistsAndNotEmpty(string path)
		{
			return File.Exists(path) && new FileInfo(path).Length > 0;
		}

		/// <summary>
		/// The file opened for reading; others may read it meanwhile.
		/// </summary>
		public static FileStream FileGetStream(string path)
		{
			return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public static string ReadTextFromFile(string path, Encoding encoding)
		{
			return File.ReadAllText(path, encoding);
		}

		/// <summary>
		/// Deletes the file, read-only or hidden ones too; a missing file is no error.
		/// </summary>
		public static void FileDelete(string path)
		{
			if (File.Exists(path))
			{
				FileEnsureNormalAttributes(path);
				File.Delete(path);
			}
		}

		public static void FileEnsureNormalAttributes(string path)
		{
			File.SetAttributes(path, FileAttributes.Normal);
		}

		/// <summary>
		/// Null when the path names no file.
		/// </summary>
		public static FileInfo GetFileInfoFromPath(string path)
		{
			return File.Exists(path) ? new FileInfo(path) : null;
		}

		/// <summary>
		/// Gives every user full control of the file, so other accounts can rewrite it.
		/// </summary>
		public static void FileSetAccessControl(string path)
		{
			FileSecurity security = File.GetAccessControl(path);
			security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
			File.SetAccessControl(path, security);
		}

		/// <summary>
		/// The signing time of an Authenticode-signed executable, read from the signature's
		/// counter-signer; null for a file without a signature.
		/// </summary>
		public static DateTime? GetFileSigningTimestamp(string path)
		{
			byte[] pe = File.ReadAllBytes(path);
			if (pe.Length < 64 || pe[0] != 'M' || pe[1] != 'Z')
			{
				return null;
			}

			int header = BitConverter.ToInt32(pe, 60);
			bool isPE32Plus = BitConverter.ToUInt16(pe, header + 24) == 0x20b;
			int securityDirectory = header + 24 + (isPE32Plus ? 144 : 128);
			if (securityDirectory + 8 > pe.Length || BitConverter.ToInt32(pe, securityDirectory + 4) <= 8)
			{
				return null;
			}

			// The directory points at a WIN_CERTIFICATE: length, revision, type, then PKCS #7.
			int certificate = BitConverter.ToInt32(pe, securityDirectory);
			byte[] pkcs7 = new byte[BitConverter.ToInt32(pe, certificate) - 8];
			Array.Copy(pe, certificate + 8, pkcs7, 0, pkcs7.Length);

			SignedCms cms = new SignedCms();
			cms.Decode(pkcs7);
			foreach (SignerInfo signer in cms.SignerInfos)
			{
				foreach (SignerInfo counterSigner in signer.CounterSignerInfos)
				{
					foreach (CryptographicAttributeObject attribute in counterSigner.SignedAttributes)
					{
						if (attribute.Values[0] is Pkcs9SigningTime)
						{
							return ((Pkcs9SigningTime)attribute.Values[0]).SigningTime;
						}
					}
				}
			}

			return null;
		}

		#endregion
	}
}
