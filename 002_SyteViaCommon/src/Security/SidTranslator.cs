using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ComponentModel;

namespace SyteVia.Common.Security
{
	/// <summary>
	/// This class facilitates converting string domain\user Windows account names to SIDs
	/// </summary>
	public class SidTranslator
	{
		#region Import Win32 APIs
		/// <summary>
		/// CharSet.Auto with LPTStr marshals these strings as Unicode on Windows NT-based systems,
		/// so the buffer counts below are in characters, except cbSid, which is in bytes.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		static extern bool LookupAccountSid(
			[In, MarshalAs(UnmanagedType.LPTStr)] string lpSystemName
			, IntPtr Sid
			, [Out, MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpName
			, ref int cchName
			, StringBuilder ReferencedDomainName
			,ref int cchReferencedDomainName
			, out int peUse);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern bool LookupAccountName(
			[In, MarshalAs(UnmanagedType.LPTStr)] string systemName,		// can be null
			[In, MarshalAs(UnmanagedType.LPTStr)] string accountName,
			IntPtr sid,
			ref int cbSid,
			StringBuilder referencedDomainName,
			ref int cbReferencedDomainName,
			out int use);
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		internal static extern bool ConvertSidToStringSid(
			IntPtr Sid,
			out IntPtr StringSid);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		internal static extern bool ConvertStringSidToSid(
			[In, MarshalAs(UnmanagedType.LPTStr)] string StringSid,
			ref IntPtr ptrSid);

		#endregion

		/// <summary>
		/// Converts a well-known SID type to the language-specific domain and user name string
		/// </summary>
		/// <param name="sidType">The SID Type to convert</param>
		/// <returns>The corresponding SID as a string</returns>
		public static string GetSid(WellKnownSidType sidType)
		{
			// The null domain SID means only well-known types that need no domain SID succeed
			// here; the others throw.
			return new SecurityIdentifier(sidType, null).Value;
		}

		/// <summary>
		/// Converts the DOMAIN\UserName string to a SID string
		/// </summary>
		/// <param name="name">The DOMAIN\UserName string to convert</param>
		/// <returns>The corresponding SID as a string</returns>
		public static string GetSid(string name)
		{
			// The SID buffer is unmanaged memory from AllocHGlobal and must be freed on every path
			// once allocated.
			IntPtr ptrSid;
			int cbSid, cchReferencedDomainName;
			System.Text.StringBuilder referencedDomainName;
			int err;
			int use;
			string strSid;
			IntPtr ptrStringSid;

			ptrSid = IntPtr.Zero;
			cbSid = 0;
			cchReferencedDomainName = 0;
			referencedDomainName = new System.Text.StringBuilder();
			err = 0;
			strSid = "";

			// first call to LookupAccountName will get the SID/buffer size 
			// so we can call again with the properly sized buffer
			LookupAccountName(null, name, ptrSid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out use);

			// A first call with zero sizes is expected to fail; the error it sets tells whether it
			// only reported the needed buffer sizes.
			err = Marshal.GetLastWin32Error();

			// 122 means the sizes in cbSid and cchReferencedDomainName were filled in; any other
			// error, such as an unknown account, is thrown here and nothing has been allocated
			// yet.
			if (122 == err) // ERROR_INSUFFICIENT_BUFFER?
			{
				// The capacity comes from the count the first call returned, which includes the
				// terminating null.
				referencedDomainName = new System.Text.StringBuilder(cchReferencedDomainName);

				// allocate the unmanged buffer
				ptrSid = Marshal.AllocHGlobal(cbSid);

				// call with the properly sized buffer
				if (LookupAccountName(null, name, ptrSid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out use))
				{
					// convert the ptr to a string form
					if (ConvertSidToStringSid(ptrSid, out ptrStringSid))
					{
						// The system allocates the string SID with LocalAlloc, which FreeHGlobal
						// releases once it is copied into managed memory, as it does the native SID.
						strSid = Marshal.PtrToStringAuto(ptrStringSid);
						Marshal.FreeHGlobal(ptrStringSid);
						Marshal.FreeHGlobal(ptrSid);
						return strSid;
					}
					else
					{
						// The error code is read before FreeHGlobal so that a later call cannot
						// overwrite it.
						err = Marshal.GetLastWin32Error();
						Marshal.FreeHGlobal(ptrSid);
						throw new Exception(new Win32Exception(err).Message);
					}
				}
				else
				{
					err = Marshal.GetLastWin32Error();
					Marshal.FreeHGlobal(ptrSid);
					throw new Exception(new Win32Exception(err).Message);
				}
			}
			else
			{
				// Only the message of the Win32 error is kept; the error code itself is not
				// carried by the thrown exception.
				throw new Exception(new Win32Exception(err).Message);
			}
		}

		/// <summary>
		/// Converts a well-known SID type to the language-specific domain and user name string
		/// </summary>
		/// <param name="sidType">The SID Type to convert</param>
		/// <returns>The domain username combo for the corresponding SID</returns>
		public static string GetName(WellKnownSidType sidType)
		{
			// Goes through the string SID form and back so that the lookup is done by
			// GetName(string).
			return GetName(GetSid(sidType));
		}

		/// <summary>
		/// Converts the SID string to the corresponding domain username combination.
		/// </summary>
		/// <param name="sid">The SID to convert</param>
		/// <returns>The domain username combo for the corresponding SID</returns>
		public static string GetName(string sid)
		{
			IntPtr ptrSid;
			int cbSid, cchReferencedDomainName;
			System.Text.StringBuilder referencedDomainName;
			int err;
			bool returnValue;

			ptrSid = IntPtr.Zero;
			cbSid = 0;
			cchReferencedDomainName = 0;
			referencedDomainName = new System.Text.StringBuilder();
			err = 0;
			System.Text.StringBuilder Name = new System.Text.StringBuilder();
			int eUse;
			// On success ptrSid points to a SID allocated by the system, and it is released below
			// with FreeHGlobal.
			returnValue = ConvertStringSidToSid(sid, ref ptrSid);
			if (!returnValue)
			{
				err = Marshal.GetLastWin32Error();
				Marshal.FreeHGlobal(ptrSid);
				throw new Exception(new Win32Exception(err).Message);
			}

			// This sizing call is expected to fail with zero-length buffers; its return value is
			// overwritten and only cbSid and cchReferencedDomainName are used, now holding
			// character counts for the name and domain.
			returnValue = LookupAccountSid(null, ptrSid, Name, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out eUse);
			referencedDomainName = new StringBuilder(cchReferencedDomainName);
			Name = new StringBuilder(cbSid);
			// Only the result of this second call decides success.
			returnValue = LookupAccountSid(null, ptrSid, Name, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out eUse);

			if (!returnValue)
			{
				err = Marshal.GetLastWin32Error();
				Marshal.FreeHGlobal(ptrSid);
				throw new Exception(new Win32Exception(err).Message);
			}

			Marshal.FreeHGlobal(ptrSid);
			// Result takes the form DOMAIN\name; with a domain of BUILTIN and a name of
			// Administrators this gives BUILTIN\Administrators.
			return referencedDomainName.ToString() + "\\" + Name.ToString();
		}

	}
}
