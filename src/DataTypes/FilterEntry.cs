/*
 * Holds a file-name suffix to skip, a full directory path to skip, or both; the directory path has
 * environment variables expanded before comparing.
 */
using System;
using System.Xml.Serialization;

namespace SupportPackage.DataTypes
{
    public class FilterEntry
    {
        public string OmitFile { get; set; }

        public string OmitDirectory { get; set; }

        [XmlIgnore]
        public string SanitizedOmitDirectory
        {
            get
            {
                return Environment.ExpandEnvironmentVariables(OmitDirectory);
            }
        }

    }
}
