using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SupportPackage
{
	public class PackageInfo
	{
		/// <summary>
		/// Lists start empty so an entry kind missing from the XML, or never added, is an empty
		/// list rather than null.
		/// </summary>
		public PackageInfo()
		{
			DirectoryEntries = new List<DirectoryEntry>();
			FileEntries = new List<FileEntry>();
			RegistryKeyEntries = new List<RegistryKeyEntry>();
			Filters = new List<FilterEntry>();
		}

		public string ZipFile { get; set; }
		public List<DirectoryEntry> DirectoryEntries { get; set; }
		public List<FileEntry> FileEntries { get; set; }
		public List<RegistryKeyEntry> RegistryKeyEntries { get; set; }
		public List<FilterEntry> Filters { get; set; }


		/// <summary>
		/// Returns null if the root element deserializes to something other than PackageInfo;
		/// malformed XML throws InvalidOperationException.
		/// </summary>
		public static PackageInfo Create(string inputFileName)
		{
			// Use XmlSerializer class and methods to construct PackageInfo object.
			using (XmlReader xmlReader = XmlReader.Create(inputFileName))
			{
				// Create an XmlSerializer for the PackageInfo type.
				XmlSerializer packageInfoSerializer = new XmlSerializer(typeof(PackageInfo));

				// Deserialize the source document into a PackageInfo instance.
				return (packageInfoSerializer.Deserialize(xmlReader) as PackageInfo);
			}
		}

		public void Save(string outputFileName)
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();

			// Set XmlWriterSettings.Indent to true.
			// XML element tags and child elements are indented for a better visual structure.
			xmlWriterSettings.Indent = true;

			// Use XmlSerializer class and methods to persist PackageInfo data.
			using (XmlWriter xmlWriter = XmlWriter.Create(outputFileName, xmlWriterSettings))
			{
				// Create an XmlSerializer object for type PackageInfo.
				XmlSerializer packageInfoSerializer = new XmlSerializer(typeof(PackageInfo));

				// Serialize the package information to an XML element, 
				// using an XML writer object.
				packageInfoSerializer.Serialize(xmlWriter, this);
			}
		}

	}


	public class DirectoryEntry
	{
		public string InputDirectory { get; set; }
		public string OutputDirectory { get; set; }

		/// <summary>
		/// XmlIgnore keeps this computed value out of the saved XML, so the file keeps the raw path
		/// with its %VARIABLE% tokens and is expanded again on each machine that loads it.
		/// </summary>
		[XmlIgnore]
		public string SanitizedInputDirectory
		{
			get
			{
				// Throws ArgumentNullException when InputDirectory is null, which happens if the
				// XML element was absent.
				return Environment.ExpandEnvironmentVariables(InputDirectory);
			}
		}
	}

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

	public class RegistryKeyEntry
	{
		/// <summary>
		/// Serialized by enum member name, such as LocalMachine.
		/// </summary>
		public RegistryHive Hive { get; set; }
		public string SubKey { get; set; }
	}

	public class FilterEntry
	{
		/// <summary>
		/// OmitFile is never expanded, unlike OmitDirectory.
		/// </summary>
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
