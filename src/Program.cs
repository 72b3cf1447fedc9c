/*
 * Entry point: opens a log in the temp folder, hands it to ConsoleOutput, checks the two required
 * arguments and runs the export, setting the exit code to 0 or -1.
 */
using System;
using System.IO;
using SupportPackage.Helpers;

namespace SupportPackage
{
    class Program
    {
        static void Main(string[] args)
        {
            // File.CreateText overwrites any log left by an earlier run; GetTempPath ends in a
            // separator, so plain concatenation gives a valid path.
            TextWriter tw = File.CreateText(Path.GetTempPath() + "SupportPackage.log");
            ConsoleOutput.Setup(tw);
            CommandLineArgumentsHelper.WriteArguments(args, tw);

            var cmdArguments = CommandLineArgumentsHelper.ParseArguments(args);

            if (cmdArguments.OutputFile == null)
            {
                ConsoleOutput.Error("Invalid number of arguments.");
                // The log gets both the "ERROR:" line from ConsoleOutput and this plain line.
                tw.WriteLine("Invalid number of arguments.");
                Environment.ExitCode = -1;
                tw.Close();
                return;
            }

            if (!File.Exists(cmdArguments.SetupFile))
            {
                ConsoleOutput.Error("Setup file doesn't exist.");
                tw.WriteLine("Setup file doesn't exist.");
                Environment.ExitCode = -1;
                tw.Close();
                return;
            }

            tw.WriteLine("Output to " + cmdArguments.OutputFile);

            if (!MakePackage.Run(cmdArguments))
            {
                tw.WriteLine("MakePackage error");
                // A failed export exits with -1, as the argument checks above do.
                Environment.ExitCode = -1;
            }
            else
            {
                Environment.ExitCode = 0;
            }
            tw.Close();
        }
    }
}
