/*
 * Applies the patch as two file operations under the install folder: it removes a handler file
 * below Control and writes a marker file below Work\patchFolder. The marker path must match the
 * one ValidationService checks, or later runs will not see the patch as installed. Each method
 * prints its error message and rethrows, so the caller still sees the failure.
 */
using System;
using System.IO;
using System.Text;

namespace ComplianceGuardian4CommonPatch.Services
{
    public class FileService
    {
        private readonly string installationPath;
        private string fileToDelete = "ControlUpload.ashx";
        private string versionFileName = "ComplianceGuardian4CommonPatch";
        
        public FileService(string installationPath)
        {
            this.installationPath = installationPath;
        }
        
        public void DeleteFile()
        {
            try
            {
                string fullFilePath = Path.Combine(installationPath, "Control", fileToDelete);
                // A file that is already gone is not an error, so running the patch again does no
                // harm.
                if (File.Exists(fullFilePath))
                {
                    File.Delete(fullFilePath);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred while applying the patch: {ex.Message}.");
                throw;
            }
        }
        
        public void CreateVersionFile()
        {
            try
            {
                string fullVersionFilePath = Path.Combine(installationPath, "Work", "patchFolder", versionFileName);
                // An existing marker is left untouched, whatever text it holds.
                if (!File.Exists(fullVersionFilePath))
                {
                    // File.Create does not create folders, so a missing Work\patchFolder throws
                    // here and is reported by the catch below.
                    using (var stream = File.Create(fullVersionFilePath))
                    {
                        // GetBytes does not emit the byte order mark even with the flag set, so
                        // the file holds only the UTF-8 text.
                        Byte[] info = new UTF8Encoding(true).GetBytes("Compliance Guardian common patch 4.0.0.25620");
                        
                        stream.Write(info, 0, info.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred while generating the patch version file: {ex.Message}.");
                throw;
            }
        }
    }
}
