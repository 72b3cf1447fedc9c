/*
 * Dumps configured registry keys as INI-like text. Each key becomes a "[full key name]" line
 * followed by "name = value" lines, and then its subkeys are written depth-first. Create returns
 * one string for all entries in the given registry view, or an empty string if none could be
 * opened.
 */
using Microsoft.Win32;
using System.Security;
using System.Text;

namespace SupportPackage.Helpers
{
    using SupportPackage.DataTypes;

    public static class RegistryInfoHelper
    {
        public static string Create(PackageInfo info, RegistryView view)
        {
            var sb = new StringBuilder();

            foreach (var entry in info.RegistryKeyEntries)
            {
                // The view selects the 32-bit or 64-bit registry. OpenSubKey opens the key
                // read-only and returns null for a missing key, which only warns. An exception
                // from opening is not caught here and ends the export through AddAllData.
                using (var hive = RegistryKey.OpenBaseKey(entry.Hive, view))
                using (var key = hive.OpenSubKey(entry.SubKey))
                {
                    if (key != null)
                    {
                        ConsoleOutput.Message($"Adding {key.Name}...", 1);
                        AddRegistryInfo(key, sb);
                    }
                    else
                    {
                        ConsoleOutput.Warning($"{entry.Hive}\\{entry.SubKey} doesn't exist...", 1);
                    }
                }
            }

            return sb.ToString();
        }

        static void AddRegistryInfo(RegistryKey key, StringBuilder sb)
        {
            sb.AppendLine("[" + key.Name + "]");

            var valueNames = key.GetValueNames();
            foreach (var valueName in valueNames)
            {
                var value = key.GetValue(valueName);
                // The default value has an empty name, which gives a line like " = value".
                sb.AppendLine(valueName + " = " + value);
            }

            var subKeyNames = key.GetSubKeyNames();
            foreach (var subKeyName in subKeyNames)
            {
                // A subkey that vanished or cannot be opened only logs a warning, like a missing
                // configured key.
                try
                {
                    using (var subKey = key.OpenSubKey(subKeyName))
                    {
                        if (subKey != null)
                        {
                            // The recursion has no depth limit; each subkey is disposed once its
                            // subtree has been written.
                            AddRegistryInfo(subKey, sb);
                        }
                        else
                        {
                            ConsoleOutput.Warning($"{key.Name}\\{subKeyName} doesn't exist...", 1);
                        }
                    }
                }
                catch (SecurityException ex)
                {
                    ConsoleOutput.Warning($"{key.Name}\\{subKeyName}: {ex.Message}", 1);
                }
            }
        }
    }
}
