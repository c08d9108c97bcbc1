using System;
using System.Globalization;
using Microsoft.Win32;

namespace ASM970.Lib.RegistryAccess
{
    /// <summary>
    /// Reads setting values from the registry (HKEY_LOCAL_MACHINE).
    /// </summary>
    public class ClsRegAccess
    {
        /// <summary>
        /// Reads a number under HKEY_LOCAL_MACHINE\key.
        /// </summary>
        /// <param name="key">Key path under HKEY_LOCAL_MACHINE</param>
        /// <param name="valueName">Value name</param>
        /// <param name="defaultValue">Value returned when the value cannot be used</param>
        /// <param name="min">Smallest valid value</param>
        /// <param name="max">Largest valid value</param>
        /// <returns>
        /// The value; defaultValue when the key or value is missing, is not a number or is outside min..max
        /// </returns>
        public int getRegData(string key, string valueName, int defaultValue, int min, int max)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (regKey == null)
                {
                    return defaultValue;
                }

                string text = Convert.ToString(regKey.GetValue(valueName), CultureInfo.InvariantCulture);
                int value;
                if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    return defaultValue;
                }
                if (value < min || value > max)
                {
                    return defaultValue;
                }
                return value;
            }
        }
    }
}
