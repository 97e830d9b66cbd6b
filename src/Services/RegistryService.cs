/*
 * Reads one value from a key under HKEY_LOCAL_MACHINE and returns it as text. It returns an empty
 * string when the key or the value is absent, and wraps any exception from the lookup, such as
 * denied access, in a new exception after printing a hint.
 */
using System;
using Microsoft.Win32;

namespace ComplianceGuardian4CommonPatch.Services
{
    public class RegistryService
    {
        public string GetInstallationPath(string registryKeyPath, string valueName)
        {
            string installationPath = string.Empty;
            
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKeyPath))
                {
                    if (key != null)
                    {
                        object value = key.GetValue(valueName);
                        // Non-string values are turned into text with ToString.
                        installationPath = value == null ? string.Empty : value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot read the installation path. Please make sure that you install the patch on the Compliance Guardian Manager server.");
                
                throw new Exception("An error occurred while reading the installation path from the registry.", ex);
            }
            
            return installationPath;
        }
    }
}
