/*
 * Reads the install folder from a registry value, treats an existing marker file in that folder as
 * proof the patch is already applied, and otherwise deletes one handler file and writes the
 * marker. The order matters: the marker is created only after the deletion succeeds, so a failed
 * run leaves no marker and the next run tries again. Any exception reaches the catch here, is
 * printed in full, and the console waits for input before closing.
 */
using System;
using ComplianceGuardian4CommonPatch.Services;

namespace ComplianceGuardian4CommonPatch
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string version = "4.0.0.25620";

            Console.WriteLine($"Start processing Compliance Guardian common patch ({version}) …");
            
            try
            {
                var registryService = new RegistryService();
                string installationPath = registryService.GetInstallationPath(
                    "SOFTWARE\\RalmeNo\\ComplianceGuardian4", 
                    "InstallPath");
                
                // An empty result covers both a missing key and a missing value, since the
                // registry lookup returns an empty string for either.
                if (string.IsNullOrEmpty(installationPath))
                {
                    Console.WriteLine("Cannot retrieve the installation path.");
                    Console.WriteLine("Press any key to exit.");
                    Console.ReadLine();
                    // Environment.Exit ends the process here, so the finally block's ReadLine is
                    // not reached on this path.
                    Environment.Exit(0);
                    return;
                }
                
                Console.WriteLine($"Compliance Guardian installation path found: {installationPath}.");
                
                var validationService = new ValidationService(installationPath);
                Console.WriteLine("Checking Compliance Guardian 4 patch version …");
                
                // The check looks only at whether the marker file exists, not at what it contains.
                if (validationService.Validate())
                {
                    Console.WriteLine($"Compliance Guardian common patch {version} was already installed. Skipping installation process.");
                    Console.WriteLine("Press any key to exit.");
                    Console.ReadLine();
                    Environment.Exit(0);
                    return;
                }
                
                Console.WriteLine("Start applying patch …");
                
                var fileService = new FileService(installationPath);
                // If this throws, CreateVersionFile is skipped and no marker is written.
                fileService.DeleteFile();
                fileService.CreateVersionFile();
                
                Console.WriteLine($"Compliance Guardian common patch {version} was installed successfully.");
                Console.WriteLine("Press any key to exit.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("An unexpected error occurred. Please contact RalmeNo Support for assistance.");
                Console.WriteLine($"Error message: {ex}.");
            }
            finally
            {
                // Runs after both success and failure, so the window stays open until Enter is
                // pressed.
                Console.ReadLine();
            }
        }
    }
}
