using Ionic.Zip;
using Microsoft.Win32;
using SupportPackage.DataTypes;
using SupportPackage.Helpers;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SupportPackageTests
{
    public class HelperTests : TempFolderTest
    {
        [Fact]
        public void ParseArgumentsTakesSetupOutputAndSilentSwitch()
        {
            // Only the setup path has %HOME% expanded; the output path is kept as given. "-S" sets
            // Silent, so case is ignored, while a bare "s" or "-silently" does not.
            var arguments = CommandLineArgumentsHelper.ParseArguments(new[] { "%HOME%/setup.xml", "%HOME%/out.zip", "s", "-S" });

            Assert.Equal(Environment.GetEnvironmentVariable("HOME") + "/setup.xml", arguments.SetupFile);
            Assert.Equal("%HOME%/out.zip", arguments.OutputFile);
            Assert.True(arguments.Silent);

            Assert.False(CommandLineArgumentsHelper.ParseArguments(new[] { "a", "b", "s", "-silently", "" }).Silent);
        }

        [Fact]
        public void SystemInfoHasFourSectionsUnderBanners()
        {
            var lines = SystemInfoHelper.Create().Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            // Banner lines start with '-' but are not all dashes; the rule lines between them are.
            var titles = lines.Where(l => l.StartsWith("-") && !l.All(c => c == '-')).ToList();
            Assert.Equal(
                new[] { "System.Environment", "Microsoft.VisualBasic.Devices.ComputerInfo", "System.Globalization.CultureInfo", "System.Windows.Forms.InputLanguage" },
                titles.Select(l => l.Trim('-', ' ')));
            // Each title is padded with dashes to 80 characters, and a full 80-dash rule sits
            // directly above the first one.
            Assert.All(titles, l => Assert.Equal(80, l.Length));
            Assert.Equal(new string('-', 80), lines[Array.IndexOf(lines, titles[0]) - 1]);
        }

        [Fact]
        public void RegistryDumpsKeyAndSubkeyAndSkipsAMissingKey()
        {
            // A fresh GUID name keeps parallel runs and leftovers from earlier runs apart.
            var subKey = @"Software\SupportPackageTests-" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(subKey))
            using (var child = key.CreateSubKey("Child"))
            {
                key.SetValue("Name", "value");
                child.SetValue("Count", 42);
            }
            // Listed by GetSubKeyNames, but Mono's registry opens only lower-case names, so
            // OpenSubKey gives null as for a subkey that vanished or cannot be read.
            var unreadable = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                ".mono", "registry", "CurrentUser", subKey.ToLowerInvariant().Replace('\\', '/'), "Unreadable"));
            var info = new PackageInfo();
            info.RegistryKeyEntries.Add(new RegistryKeyEntry { Hive = RegistryHive.CurrentUser, SubKey = subKey });

            string text;
            try
            {
                // Inside try so the key and the folder are removed even when Create throws.
                text = RegistryInfoHelper.Create(info, RegistryView.Registry32);
            }
            finally
            {
                unreadable.Delete();
                Registry.CurrentUser.DeleteSubKeyTree(subKey);
            }

            // Mono's registry gives key names in lower case.
            var section = @"[hkey_current_user\" + subKey.ToLowerInvariant();
            // The "Unreadable" subkey gets no section and no error. The DWORD prints as "42", and
            // the text ends with a newline, which gives the trailing "".
            Assert.Equal(
                new[] { section + "]", "name = value", section + @"\child]", "count = 42", "" },
                text.ToLowerInvariant().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            // Once the key is deleted, a missing key yields an empty string rather than an
            // exception.
            Assert.Equal("", RegistryInfoHelper.Create(info, RegistryView.Registry32));
        }

        [Fact]
        public void AddFilesPlacesExistingFilesAndSkipsMissingOnes()
        {
            var info = new PackageInfo();
            // The entry name is OutputDirectory plus the file name, joined by '/'. The missing
            // file is skipped.
            info.FileEntries.Add(new FileEntry { InputFile = Write("a.txt", "a"), OutputDirectory = "Logs" });
            info.FileEntries.Add(new FileEntry { InputFile = Path.Combine(Folder, "missing.txt"), OutputDirectory = "Logs" });

            using (var zip = new ZipFile())
            {
                FileHelper.AddFiles(zip, info);

                Assert.Equal(new[] { "Logs/a.txt" }, zip.EntryFileNames);
            }
        }

        [Fact]
        public void AddDirectoriesKeepsSubfoldersAndAppliesFilters()
        {
            Write("in/keep.txt", "");
            Write("in/catalog", "");
            Write("in/sub/deep.txt", "");
            Write("in/sub/skip/hidden.txt", "");
            Write("in/SKIP/shown.txt", "");
            var info = new PackageInfo();
            info.DirectoryEntries.Add(new DirectoryEntry { InputDirectory = Path.Combine(Folder, "in"), OutputDirectory = "Out" });
            info.DirectoryEntries.Add(new DirectoryEntry { InputDirectory = Path.Combine(Folder, "missing"), OutputDirectory = "Gone" });
            // A relative input is resolved against the current directory, which is set to Folder
            // below.
            info.DirectoryEntries.Add(new DirectoryEntry { InputDirectory = Path.Combine("in", "sub"), OutputDirectory = "Relative" });
            // "log" also drops "catalog", so the filter is not limited to extensions.
            info.Filters.Add(new FilterEntry { OmitFile = "log" });
            // "in/SKIP" is still expected, so this match is case-sensitive. The relative entry
            // loses "skip" too, so relative inputs are compared as full paths.
            info.Filters.Add(new FilterEntry { OmitDirectory = Path.Combine(Folder, "in", "sub", "skip") });

            // The current directory is process-wide, so it is restored in finally for other tests.
            var currentDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Folder;
            using (var zip = new ZipFile())
            {
                try
                {
                    FileHelper.AddDirectories(zip, info);
                }
                finally
                {
                    Environment.CurrentDirectory = currentDirectory;
                }

                // Ordinal order puts "SKIP" before "keep"; entry order itself is not asserted.
                Assert.Equal(
                    new[] { "Out/SKIP/shown.txt", "Out/keep.txt", "Out/sub/deep.txt", "Relative/deep.txt" },
                    zip.EntryFileNames.OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void SavedSetupReadsBackTheSame()
        {
            // The %TEMP% placeholders are stored and read back unexpanded.
            var info = new PackageInfo { ZipFile = "%TEMP%\\package.zip", CompressionLevel = 9 };
            info.FileEntries.Add(new FileEntry { InputFile = "a.txt", OutputDirectory = "Files" });
            info.DirectoryEntries.Add(new DirectoryEntry { InputDirectory = "%TEMP%\\in", OutputDirectory = "Folder" });
            info.RegistryKeyEntries.Add(new RegistryKeyEntry { Hive = RegistryHive.LocalMachine, SubKey = @"Software\Vendor" });
            info.Filters.Add(new FilterEntry { OmitFile = ".log" });
            var path = Path.Combine(Folder, "setup.xml");

            info.Save(path);
            var read = PackageInfo.Create(path);

            Assert.Equal("%TEMP%\\package.zip", read.ZipFile);
            Assert.Equal(9, read.CompressionLevel);
            Assert.Equal("a.txt", read.FileEntries.Single().InputFile);
            Assert.Equal("%TEMP%\\in", read.DirectoryEntries.Single().InputDirectory);
            Assert.Equal(RegistryHive.LocalMachine, read.RegistryKeyEntries.Single().Hive);
            Assert.Equal(".log", read.Filters.Single().OmitFile);
            // Without a CompressionLevel element the level defaults to 6.
            Assert.Equal(6, PackageInfo.Create(Write("empty.xml", "<PackageInfo/>")).CompressionLevel);
        }
    }
}
