/*
 * Builds the marker file path once from the install folder and reports whether that file exists;
 * nothing else about the file is checked.
 */
using System.IO;

namespace ComplianceGuardian4CommonPatch.Services
{
    public class ValidationService
    {
        private readonly string versionFilePath;
        
        public ValidationService(string installationPath)
        {
            versionFilePath = Path.Combine(installationPath, "Work", "patchFolder", "ComplianceGuardian4CommonPatch");
        }
        
        public bool Validate()
        {
            if (File.Exists(versionFilePath))
            {
                return true;
            }

            return false;
        }
    }
}
