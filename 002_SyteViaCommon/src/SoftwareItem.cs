/*
 * Holds one installed-software entry: its display text, the registry key it was read from and that
 * key's subkey name. Items sort by description through CompareTo, which is how
 * GetInstalledSoftware orders its list, and ToString returns the description so the item can be
 * shown directly in lists.
 */
using System;
using Microsoft.Win32;

namespace SyteVia.Common
{
	public class SoftwareItem : IComparable
	{
		private string description;
		private RegistryKey registryKey;
		private string key;

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
		public RegistryKey RegistryKey
		{
			get
			{
				return registryKey;
			}
			set
			{
				registryKey = value;
			}
		}
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}
		
		public SoftwareItem(string description, RegistryKey registryKey, string key)
		{
			Description = description;
			Key = key;
			RegistryKey = registryKey;
		}
		
		public override string ToString()
		{
			return Description;
		}

		public int CompareTo(object obj)
		{
			// If this instance and the parameter are the same object, return 0 to show equality.
			if (this == obj)
			{
				return 0;
			}
			else
			{
				// A null or non-SoftwareItem argument gets -1, so this item sorts before it.
				if (obj != null && obj is SoftwareItem)
				{
					return String.Compare(Description, ((SoftwareItem)obj).Description);
				}
				else
				{
					return -1;
				}
			}
		}
	}
}
