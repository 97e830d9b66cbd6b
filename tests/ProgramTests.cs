/*
 * xUnit tests that run the built patch program as a separate mono process against a temporary
 * install tree and registry store, then check the files left behind and the console output. xUnit
 * creates a new instance for each test, so the constructor builds fresh random directories and
 * fills them by running a bash setup script. Every child process gets MONO_REGISTRY_PATH set to
 * the store, so Mono's registry emulation reads the keys from there. Each test changes the tree or
 * store as needed before running the patch.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ComplianceGuardian4CommonPatch.Tests
{
    public class ProgramTests
    {
        private readonly string installationPath;
        private readonly string storePath;
        private readonly string markerPath;
        
        public ProgramTests()
        {
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            installationPath = Path.Combine(root, "install");
            storePath = Path.Combine(root, "store");
            // The patch writes its version text to this file, and the setup script creates the
            // folder that holds it.
            markerPath = Path.Combine(installationPath, "Work", "patchFolder", "ComplianceGuardian4CommonPatch");
            // Four parent steps lead from the test output directory to the stubs folder, so this
            // depends on the build output layout.
            var stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "install.sh");
            Run("bash", $"\"{stub}\" \"{installationPath}\" \"{storePath}\"");
        }
        
        [Fact]
        public void AppliesThePatch()
        {
            var otherFile = Path.Combine(installationPath, "Control", "Other.aspx");
            File.WriteAllText(otherFile, "");
            
            var output = RunPatch();
            
            Assert.False(File.Exists(Path.Combine(installationPath, "Control", "ControlUpload.ashx")));
            Assert.True(File.Exists(otherFile));
            Assert.Equal("Compliance Guardian common patch 4.0.0.25620", File.ReadAllText(markerPath));
            Assert.Contains("Compliance Guardian common patch 4.0.0.25620 was installed successfully.", output);
        }
        
        [Fact]
        public void SkipsWhenAlreadyInstalled()
        {
            RunPatch();
            // The first run writes the marker, and the second must leave its write time unchanged,
            // which shows it was not rewritten.
            var written = File.GetLastWriteTimeUtc(markerPath);
            
            var output = RunPatch();
            
            Assert.Contains("Compliance Guardian common patch 4.0.0.25620 was already installed. Skipping installation process.", output);
            Assert.Equal("Compliance Guardian common patch 4.0.0.25620", File.ReadAllText(markerPath));
            Assert.Equal(written, File.GetLastWriteTimeUtc(markerPath));
        }
        
        [Fact]
        public void StopsWithoutTheRegistryKey()
        {
            // Removing the LocalMachine hive makes the registry lookup fail, so the patch must
            // stop before it touches any files.
            Directory.Delete(Path.Combine(storePath, "LocalMachine"), true);
            
            var output = RunPatch();
            
            Assert.Contains("Cannot retrieve the installation path.", output);
            Assert.True(File.Exists(Path.Combine(installationPath, "Control", "ControlUpload.ashx")));
            Assert.False(File.Exists(markerPath));
        }
        
        [Fact]
        public void ReportsTheErrorWithoutPatchFolder()
        {
            // A non-recursive delete needs patchFolder to be empty, which holds because no patch
            // run has written the marker yet.
            Directory.Delete(Path.GetDirectoryName(markerPath));
            
            var output = RunPatch();
            
            Assert.Contains("An error occurred while generating the patch version file:", output);
            Assert.Contains("An unexpected error occurred. Please contact RalmeNo Support for assistance.", output);
            Assert.Contains("Error message: System.IO.DirectoryNotFoundException", output);
            Assert.False(File.Exists(markerPath));
        }
        
        private string RunPatch()
        {
            return Run("mono", $"\"{typeof(Program).Assembly.Location}\"");
        }
        
        private string Run(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            startInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = storePath;
            using (var process = Process.Start(startInfo))
            {
                // Closing stdin at once means any read of input gets end of stream instead of
                // blocking the test.
                process.StandardInput.Close();
                // Reading all output before WaitForExit keeps a full pipe buffer from stalling
                // both processes.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
