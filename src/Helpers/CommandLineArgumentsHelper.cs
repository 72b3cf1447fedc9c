/*
 * Turns the raw argument array into CommandLineArguments by position: the setup file, then the
 * output file, then optional switches. It also echoes the arguments to the log.
 */
using SupportPackage.DataTypes;
using System;
using System.IO;
using System.Linq;

namespace SupportPackage.Helpers
{
    public class CommandLineArgumentsHelper
    {
        public static void WriteArguments(string[] args, TextWriter writer)
        {
            writer.WriteLine("SupportPackage.exe");
            writer.WriteLine("Arguments:");
            for (int i = 0; i < args.Length; i++)
            {
                // Each argument is logged with its index, e.g. "[0] setup.xml".
                writer.WriteLine(string.Format("[{0}] {1}", i, args[i]));
            }
            writer.WriteLine("");
        }

        public static CommandLineArguments ParseArguments(string[] args)
        {
            var cmdArguments = new CommandLineArguments();

            // With fewer than two arguments OutputFile stays null, which Program rejects.
            for (int i = 0; i < args.Length; i++)
            {
                if (i == 0)
                {
                    // Only the setup path is expanded here; the output path is expanded later,
                    // after it may have replaced the setup's ZipFile.
                    cmdArguments.SetupFile = Environment.ExpandEnvironmentVariables(args[0]);
                    continue;
                }

                if (i == 1)
                {
                    cmdArguments.OutputFile = args[1];
                    continue;
                }

                ParseArgument(ref cmdArguments, args[i]);
            }

            return cmdArguments;
        }

        static void ParseArgument(ref CommandLineArguments cmdArguments, string argument)
        {
            if (string.IsNullOrWhiteSpace(argument))
            {
                return;
            }

            char firstChar = argument.First();
            switch (firstChar)
            {
                case '-':
                case '/':
                    // Either prefix works and case is ignored, so "/S", "-s" and "-Silent" all set
                    // Silent; any other switch or text is skipped.
                    string arg = argument.Substring(1).ToLower();
                    if (arg == "s" || arg == "silent")
                    {
                        cmdArguments.Silent = true;
                    }
                    break;
            }
        }
    }
}
