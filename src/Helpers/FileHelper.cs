/*
 * Copies configured files and directory trees into a DotNetZip archive. AddFiles adds single
 * files. AddDirectories walks each configured directory recursively, dropping files whose names
 * end with a filter's OmitFile and subdirectories whose full path equals a filter's expanded
 * OmitDirectory. Errors while adding a file or entering a directory are logged as "Ignoring", and
 * the work goes on with the next item.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SupportPackage.Helpers
{
    using SupportPackage.DataTypes;

    public static class FileHelper
    {
        public static void AddFiles(ZipFile zip, PackageInfo info)
        {
            foreach (var entry in info.FileEntries)
            {
                var file = entry.SanitizedInputFile;

                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    ConsoleOutput.Warning($"{file} doesn't exist...", 1);
                    continue;
                }

                try
                {
                    ConsoleOutput.Message($"Adding {file}...", 1);
                    // OutputDirectory is the folder inside the archive; the entry keeps the file's
                    // own name there.
                    zip.AddFile(file, entry.OutputDirectory);
                }
                catch (Exception ex)
                {
                    // Any exception from the add, such as an entry name that is already in the
                    // archive, is logged and the loop continues.
                    ConsoleOutput.Error("Ignoring: " + ex.Message);
                }
            }
        }

        public static void AddDirectories(ZipFile zip, PackageInfo info)
        {
            foreach (var entry in info.DirectoryEntries)
            {
                try {
                    if (string.IsNullOrEmpty(entry.SanitizedInputDirectory) || !Directory.Exists(entry.SanitizedInputDirectory))
                    {
                        ConsoleOutput.Warning($"{entry.SanitizedInputDirectory} doesn't exist...", 1);
                        continue;
                    }

                    // A full path, as FileInfo.FullName is, so a relative InputDirectory cuts the
                    // right prefix off each file's path.
                    AddDirectories(zip, Path.GetFullPath(entry.SanitizedInputDirectory), entry.OutputDirectory, info.Filters);
                }
                catch (Exception ex)
                {
                    ConsoleOutput.Error("Ignoring: " + ex.Message);
                }
            }
        }

        static void AddDirectories(ZipFile zip, string inputDirectory, string outputDirectory, List<FilterEntry> filters)
        {
            ConsoleOutput.Message($"Adding {inputDirectory}...", 1);

            // Only this level's files are taken here; subdirectories are handled by the recursion
            // below, each with its own archive folder.
            var files = Directory.GetFiles(inputDirectory, "*.*", SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                try
                {
                    var fi = new FileInfo(file);
                    if (!ShouldOmitFile(fi.Name, filters))
                    {
                        // With inputDirectory "C:\Logs" and file "C:\Logs\a.txt", dir is "\a.txt"
                        // and depth is 6 - 5 - 1 = 0, so the file lands in outputDirectory itself.
                        // With a trailing backslash, depth is -1, which gives the same result.
                        var dir = fi.FullName.Substring(inputDirectory.Length);
                        var depth = dir.Length - fi.Name.Length - 1;
                        dir = outputDirectory + (depth > 0 ? dir.Substring(0, depth) : "");

                        zip.AddFile(fi.FullName, dir);
                    }
                }
                catch (Exception ex)
                {
                    ConsoleOutput.Error("Ignoring: " + ex.Message);
                }
            }

            foreach (var directory in Directory.GetDirectories(inputDirectory))
            {
                try
                {
                    var di = new DirectoryInfo(directory);
                    // When a directory is skipped, its whole subtree is left out.
                    if (ShouldOmitDirectory(di.FullName, filters))
                    {
                        continue;
                    }

                    // The archive folder grows by one name per level, e.g. "Logs" becomes
                    // "Logs\Old".
                    AddDirectories(zip, di.FullName, outputDirectory + "\\" + di.Name, filters);
                }

                catch (Exception ex)
                {
                    ConsoleOutput.Error("Ignoring: " + ex.Message);
                }
            }
        }

        private static bool ShouldOmitFile(string filename, List<FilterEntry> filters)
        {
            var omitFiles = filters.Where(x => !string.IsNullOrEmpty(x.OmitFile));

            // This is a case-sensitive suffix match: OmitFile ".tmp" drops "x.tmp" but keeps
            // "X.TMP".
            return omitFiles.Any(x => filename.EndsWith(x.OmitFile));
        }

        private static bool ShouldOmitDirectory(string dir, List<FilterEntry> filters)
        {
            var omitDirectories = filters.Where(x => !string.IsNullOrEmpty(x.OmitDirectory));
            
            // This is an exact, case-sensitive comparison with the expanded path, so a filter must
            // spell the full path the way DirectoryInfo.FullName gives it.
            return omitDirectories.Any(x => dir == x.SanitizedOmitDirectory);
        }
    }
}
