/*
 * Names one file to copy into the archive under OutputDirectory; %VAR% references in InputFile are
 * expanded when read, not when serialized.
 */
using System;
using System.Xml.Serialization;

namespace SupportPackage.DataTypes
{
    public class FileEntry
    {
        public string InputFile { get; set; }
        public string OutputDirectory { get; set; }
        
        [XmlIgnore]
        public string SanitizedInputFile
        {
            get
            {
                return Environment.ExpandEnvironmentVariables(InputFile);
            }
        }
    }
}
