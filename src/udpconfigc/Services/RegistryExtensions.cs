using Microsoft.Win32;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Opens registry base keys in the 32-bit or 64-bit view, whatever the process itself is.
    /// </summary>
    public static class RegistryExtensions
    {
        public enum RegistryHiveType
        {
            X86,
            X64
        }

        public static RegistryKey OpenBaseKey(RegistryHive registryHive, RegistryHiveType registryType)
        {
            return RegistryKey.OpenBaseKey(registryHive, registryType == RegistryHiveType.X64 ? RegistryView.Registry64 : RegistryView.Registry32);
        }
    }
}
