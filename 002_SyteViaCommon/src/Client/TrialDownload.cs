/*
 * Keeps a single trial flag as a DWORD named Data under a fixed current-user registry key,
 * creating the key with the flag cleared on first use. HasTrialDownload reports true while the
 * stored value is zero; FlipSwitch writes 1 or 0.
 */
using System;
using Microsoft.Win32;

namespace SyteVia.Common.Client
{
    public class TrialDownload
    {
        private string keyPath = @"Software\Microsoft\Internet Authority";
        private string keyValue = @"Data";
        private RegistryKey trialKey;

        public TrialDownload()
        {
            if (Registry.CurrentUser.OpenSubKey(keyPath) == null)
            {
                this.TrialKey = Registry.CurrentUser.CreateSubKey(keyPath);
                FlipSwitch(false);
            }
            else
            {
                this.TrialKey = Registry.CurrentUser.CreateSubKey(keyPath);
            }
        }

        RegistryKey TrialKey
        {
            get
            {
                return trialKey;
            }
            set { trialKey = value; }
        }


        public bool HasTrialDownload
        {
            get 
            {
                // A missing value converts to 0, so the trial is reported as available.
                int result = Convert.ToInt32(this.TrialKey.GetValue(keyValue));

                return !Convert.ToBoolean(result);
            }
        }

        public void FlipSwitch(bool disableTrial)
        {
            this.TrialKey.SetValue(
                keyValue, Convert.ToInt32(disableTrial), RegistryValueKind.DWord);
        }




    }
}
