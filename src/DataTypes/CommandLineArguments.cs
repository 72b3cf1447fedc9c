/*
 * Holds the parsed command line: the setup path, the archive path, and whether the result dialogs
 * are skipped.
 */
namespace SupportPackage.DataTypes
{
    public struct CommandLineArguments
    {
        public string OutputFile { get; set; }
        public string SetupFile { get; set; }
        public bool Silent { get; set; }
    }
}
