/*
 * Both entry points record the same two keys, OSVersion and IsElevated, with values read at the
 * time of the call. The elevation check turns any failure into false, so gathering log data does
 * not itself throw while an exception is being logged.
 */
using System;
using SyteVia.DriverDetective.ExceptionLogging;

namespace SyteVia.Common
{
    /// <summary>
    /// Records the facts of the running system that an exception log needs: the OS version and
    /// whether the process runs elevated.
    /// </summary>
    public static class VistaUtility
    {
        /// <summary>
        /// Both keys are passed to SetExceptionData on every call, unlike the collection form,
        /// which checks for each key first.
        /// </summary>
        public static void LoadExceptionData(Exception ex)
        {
            ExceptionProvider.SetExceptionData(ex, "OSVersion", Environment.OSVersion.VersionString);
            ExceptionProvider.SetExceptionData(ex, "IsElevated", IsElevated().ToString());
        }

        /// <summary>
        /// Keys already present are left as they are, so values set earlier win and Add is never
        /// called for a key the collection holds.
        /// </summary>
        public static void LoadExtendedPropertyCollectionData(ExtendedPropertyCollection extendedProperties)
        {
            if (!extendedProperties.Contains("OSVersion"))
            {
                extendedProperties.Add("OSVersion", Environment.OSVersion.VersionString);
            }
            if (!extendedProperties.Contains("IsElevated"))
            {
                extendedProperties.Add("IsElevated", IsElevated().ToString());
            }
        }

        /// <summary>
        /// Any exception from the administrator check counts as not elevated.
        /// </summary>
        private static bool IsElevated()
        {
            try
            {
                return WindowsUtility.IsRunningAsAdministrator();
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
