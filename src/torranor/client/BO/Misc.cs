/*
 * Formats byte counts as B, KB or MB text and manages one value under the current user's Windows
 * Run registry key, which Windows reads to start programs at logon. The three auto-start methods
 * share RUN_LOCATION and find their entry by keyName.
 */
using Microsoft.Win32;

namespace torranor.client.BO
{
    public class Misc
    {
        #region Bytes formatter
        /// <summary>
        /// Steps by 1024 and stops at MB: 512 gives "512 B", 2048 gives "2.00 KB", 2 GiB gives
        /// "2048.00 MB"; perSecond appends "/s".
        /// </summary>
        static public string FormatData(double data, bool perSecond)
        {
            string result = "";
            string PerSec = "";
            if (perSecond)
            {
                PerSec = "/s";
            }

            if (data < 1024)
            {
                result = string.Format("{0:0} B", data) + PerSec;
            }
            else
            {
                if (data < 1024 * 1024) result = string.Format("{0:0.00} KB", data / 1024) + PerSec;
                else
                    result = string.Format("{0:0.00} MB", data / 1024 / 1024) + PerSec;
            }

            return result;

        }
        #endregion

        const string RUN_LOCATION = @"Software\Microsoft\Windows\CurrentVersion\Run";

        static public void SetAutoStart(string keyName, string assemblyLocation)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                rk.SetValue(keyName, assemblyLocation);
        }

        /// <summary>
        /// True only when the stored text equals assemblyLocation exactly (ordinal,
        /// case-sensitive); a missing key or value gives false.
        /// </summary>
        static public bool IsAutoStartEnabled(string keyName, string assemblyLocation)
        {
            string value;
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RUN_LOCATION))
            {
                if (rk == null) return false;
                value = (string)rk.GetValue(keyName);
            }
            if (value == null) return false;
            return (value == assemblyLocation);
        }

        static public void UnSetAutoStart(string keyName)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                rk.DeleteValue(keyName);
        }
    }
}
