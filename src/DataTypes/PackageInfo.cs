/*
 * Describes a package as XML: the archive path, the compression level and the lists of files,
 * directories, registry keys and filters to gather. Create reads such a description, and Save
 * writes it back indented.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SupportPackage.DataTypes
{
    public class PackageInfo
    {
        public string ZipFile { get; set; }
        /// <summary>
        /// Six when the XML gives no level; the value is later cast straight to DotNetZip's
        /// compression level.
        /// </summary>
        public int CompressionLevel { get; set; } = 6;
        public List<DirectoryEntry> DirectoryEntries { get; set; }
        public List<FileEntry> FileEntries { get; set; }
        public List<RegistryKeyEntry> RegistryKeyEntries { get; set; }
        public List<FilterEntry> Filters { get; set; }

        /// <summary>
        /// The lists start empty, so a setup file that omits one leaves the helpers' loops with
        /// nothing to do instead of a null list.
        /// </summary>
        public PackageInfo()
        {
            DirectoryEntries = new List<DirectoryEntry>();
            FileEntries = new List<FileEntry>();
            RegistryKeyEntries = new List<RegistryKeyEntry>();
            Filters = new List<FilterEntry>();
        }

        public static PackageInfo Create(string inputFileName)
        {
            using (XmlReader reader = XmlReader.Create(inputFileName))
            {
                var serializer = new XmlSerializer(typeof(PackageInfo));
                return serializer.Deserialize(reader) as PackageInfo;
            }
        }

        public void Save(string outputFileName)
        {
            var settings = new XmlWriterSettings()
            {
                Indent = true
            };
            using (XmlWriter writer = XmlWriter.Create(outputFileName, settings))
            {
                var serializer = new XmlSerializer(typeof(PackageInfo));
                serializer.Serialize(writer, this);
            }
        }
    }
}
