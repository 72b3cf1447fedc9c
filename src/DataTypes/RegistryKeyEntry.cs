/*
 * Names one registry key by hive and sub-key path; that key's whole tree is dumped.
 */
using Microsoft.Win32;

namespace SupportPackage.DataTypes
{
    public class RegistryKeyEntry
    {
        public RegistryHive Hive { get; set; }
        public string SubKey { get; set; }
    }
}
