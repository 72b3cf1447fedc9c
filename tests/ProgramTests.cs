/*
 * Runs the built executable under mono and checks its exit code, standard error, log file and the
 * archive it writes. Run quotes the arguments, points TMPDIR and SP_TEST_FOLDER at the test's
 * folder, and returns the exit code with the error text. Each test writes its inputs with Write,
 * calls Run, then opens the archive and reads entries back with Read.
 */
using Ionic.Zip;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace SupportPackageTests
{
    /// <summary>
    /// Starts the built SupportPackage.exe under mono, as a user does.
    /// </summary>
    public class ProgramTests : TempFolderTest
    {
        (int ExitCode, string Error) Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SupportPackage.exe");
            // Each argument is wrapped in double quotes and joined with spaces, so an empty
            // argument still reaches the program as an empty string, as the /SILENT test relies
            // on.
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // Keeps SupportPackage.log in this test's folder.
            start.EnvironmentVariables["TMPDIR"] = Folder;
            // The setup files below name paths as %SP_TEST_FOLDER%, which the program is expected
            // to expand to this folder.
            start.EnvironmentVariables["SP_TEST_FOLDER"] = Folder;
            using (var process = Process.Start(start))
            {
                // Error is read asynchronously while output is drained synchronously, so neither
                // pipe can fill up and stall the child before it exits.
                var error = process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, error.Result);
            }
        }

        [Fact]
        public void BadArgumentsAreReportedAndLogged()
        {
            // One argument is too few; the log then lists each received argument with its index.
            Assert.Contains("ERROR: Invalid number of arguments.", Run("only.xml").Error);
            Assert.Contains("[0] only.xml", File.ReadAllText(Path.Combine(Folder, "SupportPackage.log")));

            Assert.Contains("ERROR: Setup file doesn't exist.", Run(Path.Combine(Folder, "missing.xml"), "out.zip").Error);
        }

        [Fact]
        public void PackageHoldsSystemInfoRegistryFilesAndFolders()
        {
            // A random key name keeps runs from colliding; the finally block removes the key even
            // when the run fails.
            var subKey = @"Software\SupportPackageTests-" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(subKey))
            {
                key.SetValue("Version", "1.2");
            }
            var a = Write("in/a.txt", "a");
            var b = Write("in/b.txt", "b");
            Write("in/folder/keep.txt", "keep");
            // Expected to be dropped by the .log filter, as skip/hidden.txt is by the folder
            // filter.
            Write("in/folder/trace.log", "omitted file");
            Write("in/folder/sub/deep.txt", "deep");
            Write("in/folder/skip/hidden.txt", "omitted folder");
            var setup = Write("setup.xml", $@"<PackageInfo>
  <FileEntries>
    <FileEntry><InputFile>{a}</InputFile><OutputDirectory>Files</OutputDirectory></FileEntry>
    <FileEntry><InputFile>{b}</InputFile><OutputDirectory>Files/More</OutputDirectory></FileEntry>
  </FileEntries>
  <DirectoryEntries>
    <DirectoryEntry><InputDirectory>{Folder}/in/folder</InputDirectory><OutputDirectory>Folder</OutputDirectory></DirectoryEntry>
  </DirectoryEntries>
  <RegistryKeyEntries>
    <RegistryKeyEntry><Hive>CurrentUser</Hive><SubKey>{subKey}</SubKey></RegistryKeyEntry>
  </RegistryKeyEntries>
  <Filters>
    <FilterEntry><OmitFile>.log</OmitFile></FilterEntry>
    <FilterEntry><OmitDirectory>%SP_TEST_FOLDER%/in/folder/skip</OmitDirectory></FilterEntry>
  </Filters>
</PackageInfo>");
            var output = Path.Combine(Folder, "out.zip");

            try
            {
                Assert.Equal(0, Run(setup, output, "-s").ExitCode);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(subKey);
            }

            using (var zip = ZipFile.Read(output))
            {
                // Ordinal order puts Files/More/b.txt before Files/a.txt because 'M' sorts before
                // 'a'; Registry64.ini is left out of the comparison so the list holds whether or
                // not it is written.
                Assert.Equal(
                    new[] { "Files/More/b.txt", "Files/a.txt", "Folder/keep.txt", "Folder/sub/deep.txt", "Registry32.ini", "SystemInfo.txt" },
                    zip.EntryFileNames.Where(n => n != "Registry64.ini").OrderBy(n => n, StringComparer.Ordinal));
                // Every entry must be AES-256 encrypted, which is why Read needs the password.
                Assert.All(zip, e => Assert.Equal(EncryptionAlgorithm.WinZipAes256, e.Encryption));
                Assert.Equal("deep", Read(zip, "Folder/sub/deep.txt"));
                Assert.Contains("Version = 1.2", Read(zip, "Registry32.ini"));
                Assert.Contains(" System.Environment ", Read(zip, "SystemInfo.txt"));
            }
        }

        [Fact]
        public void EmptyOutputTakesTheSetupsZipFileAndReplacesAnOldArchive()
        {
            var setup = Write("setup.xml", "<PackageInfo><ZipFile>%SP_TEST_FOLDER%/package.zip</ZipFile></PackageInfo>");
            // The old file is not a valid archive, so opening it afterwards shows the program
            // replaced it.
            var old = Write("package.zip", "not an archive");

            Assert.Equal(0, Run(setup, "", "/SILENT").ExitCode);

            using (var zip = ZipFile.Read(old))
            {
                Assert.Equal(new[] { "SystemInfo.txt" }, zip.EntryFileNames);
            }
        }

        [Fact]
        public void SetupWithAnotherRootElementFailsTheExport()
        {
            var result = Run(Write("setup.xml", "<Other/>"), Path.Combine(Folder, "out.zip"), "-s");

            // A wrong root element gives exit code 255, an error message and no archive.
            Assert.Equal(255, result.ExitCode);
            Assert.Contains("ERROR:", result.Error);
            Assert.False(File.Exists(Path.Combine(Folder, "out.zip")));
        }
    }
}
