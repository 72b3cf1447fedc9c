/*
 * Builds the support archive and reports the outcome. Run starts AddAllData on a worker thread and
 * waits for it, then, unless silent, shows a success or failure box naming the archive. AddAllData
 * reads the setup XML, settles the archive path, removes any old archive and fills an encrypted
 * zip through AddData. AddData adds system info, registry dumps for the 32-bit view and, on 64-bit
 * Windows, the 64-bit view, then files and directories.
 */
using Ionic.Zip;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SupportPackage.Helpers;
using SupportPackage.DataTypes;

namespace SupportPackage
{
    static class MakePackage
    {
        /// <summary>
        /// These are the names of the generated entries at the archive's root.
        /// </summary>
        const string RegistryFile32 = "Registry32.ini";
        const string RegistryFile64 = "Registry64.ini";
        const string SystemInfoFile = "SystemInfo.txt";

        public static bool Run(CommandLineArguments arguments)
        {
            bool result = true;
            // AddAllData sets this to the archive it writes, so the message shows that path.
            string zipFile = arguments.OutputFile;

            // The lambda captures result and zipFile, so the worker's writes are seen here; Join
            // blocks until the worker ends, so both values are final before they are read.
            Thread t = new Thread(() =>
            {
                result = AddAllData(arguments.SetupFile, ref zipFile);
            });

            t.Start();
            t.Join();

            if (!arguments.Silent)
            {
                if (result)
                {
                    // The box is owned by a throwaway TopMost form, so it opens above other
                    // windows; the form is disposed once the box closes.
                    using (var msgBoxParent = new Form { TopMost = true })
                    {
                        // Doubled backslashes are shown single, e.g. "C:\\Temp\\p.zip" becomes
                        // "C:\Temp\p.zip".
                        MessageBox.Show(
                            msgBoxParent,
                            $"Exporting Service Package succeeded.\n\nService Package can be found here:\n{zipFile?.Replace(@"\\", @"\")}",
                            "Success",
                            MessageBoxButtons.OK);
                    }
                }
                else
                {
                    using (var msgBoxParent = new Form { TopMost = true })
                    {
                        // If the setup file could not be read, the path shown is still the
                        // command-line value.
                        MessageBox.Show(
                            msgBoxParent,
                            $"Exporting Service Package failed.\n\n{zipFile?.Replace(@"\\", @"\")}",
                            "Error",
                            MessageBoxButtons.OK);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false rather than throwing; any failure while reading setup, deleting or saving
        /// is logged as an error. Once the archive's path is known, outputFile is set to it.
        /// </summary>
        public static bool AddAllData(string setupFile, ref string outputFile)
        {
            try
            {
                var info = DataTypes.PackageInfo.Create(setupFile);
                if (!string.IsNullOrEmpty(outputFile))
                {
                    // Override zip file
                    info.ZipFile = outputFile;
                }
                // Sanitize zip file
                info.ZipFile = Environment.ExpandEnvironmentVariables(info.ZipFile);
                // The path is reported back even if a later step fails, so Run can name it in the
                // failure message.
                outputFile = info.ZipFile;

                // Delete if file exists
                if (File.Exists(info.ZipFile))
                {
                    File.Delete(info.ZipFile);
                }

                using (ZipFile zip = new ZipFile())
                {
                    // Needed, otherwise we get exceptions for bigger files
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

                    zip.Password = "<ZIP_PASSWORD>";
                    // These are set before AddData because DotNetZip applies Password and
                    // Encryption to entries as they are added, so every entry here is AES-256
                    // encrypted.
                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                    // The setup's integer is cast straight to the zlib level, e.g. 6 for the
                    // default.
                    zip.CompressionLevel = (Ionic.Zlib.CompressionLevel)info.CompressionLevel;

                    AddData(zip, info);

                    ConsoleOutput.Message("Zipping...", 0);
                    // Files are read from disk while saving, so a file that has vanished or is
                    // locked by now fails the whole export.
                    zip.Save(info.ZipFile); // Save the file
                    ConsoleOutput.Message("DONE", 0);
                }

            }
            catch (Exception ex)
            {
                ConsoleOutput.Error(ex.ToString());
                return false;
            }

            return true;
        }

        private static void AddData(ZipFile zip, DataTypes.PackageInfo info)
        {
            //
            // System Info
            //
            ConsoleOutput.Message("Adding System Info...", 0);
            zip.AddEntry(SystemInfoFile, SystemInfoHelper.Create());

            //
            // Registry info 32
            //
            ConsoleOutput.Message("Adding 32bit Registry Info...", 0);
            var reg32 = RegistryInfoHelper.Create(info, RegistryView.Registry32);
            // The dump is empty when no configured key exists in this view, and then no entry is
            // added.
            if (!string.IsNullOrEmpty(reg32))
            {
                zip.AddEntry(RegistryFile32, reg32);
            }

            //
            // Registry info 64
            //
            if (Environment.Is64BitOperatingSystem)
            {
                // The 64-bit view is read only on 64-bit Windows.
                ConsoleOutput.Message("Adding 64bit Registry Info...", 0);
                var reg64 = RegistryInfoHelper.Create(info, RegistryView.Registry64);
                if (!string.IsNullOrEmpty(reg64))
                {
                    zip.AddEntry(RegistryFile64, reg64);
                }
            }

            //
            // Add files
            //
            ConsoleOutput.Message("Adding Files...", 0);
            FileHelper.AddFiles(zip, info);

            //
            // Add directories
            //
            ConsoleOutput.Message("Adding Directories...", 0);
            FileHelper.AddDirectories(zip, info);
        }
    }
}
