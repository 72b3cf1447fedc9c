/*
 * Prints progress lines to the console and, once Setup has been given a writer, copies each
 * printed line to that writer as well. Warnings and errors carry a prefix and a colour, and errors
 * go to standard error instead of standard output.
 */
using System;
using System.IO;

namespace SupportPackage
{
    public static class ConsoleOutput
    {
        private static TextWriter textWriter = null;

        public static void Setup(TextWriter writer)
        {
            textWriter = writer;
        }

        public static void Message(string message, int indent)
        {
            var line = message;

            // An indent of 2 turns "Adding x" into "** Adding x"; zero or a negative indent adds
            // nothing.
            if (indent > 0)
            {
                line = new string('*', indent) + " " + line;
            }
            Console.WriteLine(line);
            if (textWriter != null)
                textWriter.WriteLine(line);
        }

        public static void Warning(string message, int indent)
        {
            Console.ForegroundColor = ConsoleColor.Magenta;
            var line = $"Warning: {message}";

            if (indent > 0)
            {
                line = new string('*', indent) + " " + line;
            }
            Console.WriteLine(line);
            // The colour is reset right after the console write, so the next line prints in the
            // default colour; the copy sent to the writer has no colour.
            Console.ResetColor();
            if (textWriter != null)
                textWriter.WriteLine(line);
        }

        public static void Error(string message)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            var line = $"ERROR: {message}";
            Console.Error.WriteLine(line);
            Console.ResetColor();
            if (textWriter != null)
                textWriter.WriteLine(line);
        }
    }
}
