/*
 * Names one directory to copy into the archive; %VAR% references in its input path are expanded
 * when read and kept out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace SupportPackage.DataTypes
{
    public class DirectoryEntry
    {
        public string InputDirectory { get; set; }
        public string OutputDirectory { get; set; }
        
        [XmlIgnore]
        public string SanitizedInputDirectory
        {
            get
            {
                return Environment.ExpandEnvironmentVariables(InputDirectory);
            }
        }
    }
}
