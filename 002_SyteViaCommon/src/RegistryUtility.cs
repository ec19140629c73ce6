/*
 * Reads registry values in two ways: a typed read by full key path and value name, and a
 * case-insensitive check of whether an open key holds a named value.
 */
using System;
using Microsoft.Win32;

namespace SyteVia.Common
{
    /// <summary>
    /// Performs common registry operations
    /// </summary>
    public static class RegistryUtility
    {
        public static T GetKey<T>(string registryKey, string keyName)
        {
            // A missing key or value gives null, which casts to null for a reference type and
            // throws for a value type.
            return (T)Registry.GetValue(registryKey, keyName, null);
        }

        public static bool SubKeyContainsValue(RegistryKey registryKey, string valueName)
        {
            if (registryKey != null)
            {
                foreach (var subKeyName in registryKey.GetValueNames())
                {
                    if (String.Compare(subKeyName, valueName, true) == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
    }
}
