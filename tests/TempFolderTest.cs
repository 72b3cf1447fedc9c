/*
 * Gives each test a fresh folder under the temp path, created in the constructor and deleted with
 * its contents in Dispose, which xUnit calls after each test on that test's own instance. Write
 * creates any missing parent folders and returns the full path for use in setup XML, and Read
 * extracts a password-protected entry into memory.
 */
using Ionic.Zip;
using System;
using System.IO;

namespace SupportPackageTests
{
    /// <summary>
    /// Gives each test its own temporary folder, removed after the test.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        // The password set in MakePackage.cs.
        protected const string Password = "<ZIP_PASSWORD>";

        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "SupportPackageTests", Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(Folder);
        }

        protected string Write(string relativePath, string text)
        {
            var path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        protected static string Read(ZipFile zip, string entryName)
        {
            using (var stream = new MemoryStream())
            {
                zip[entryName].ExtractWithPassword(stream, Password);
                // Extraction leaves the position at the end, so it is rewound before the reader
                // starts at the first byte.
                stream.Position = 0;
                return new StreamReader(stream).ReadToEnd();
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
