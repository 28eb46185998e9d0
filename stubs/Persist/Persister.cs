// Stand-in for the framework's project persister base (namespace RFC.IOCore) and its constants and per-project data (namespace RFC).

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace RFC.IOCore
{
    /// <summary>Helpers shared by the program's persister.</summary>
    public partial class Persister
    {
        /// <summary>
        /// Writes the CRC-32 of the compute file as decimal text to "computeFile.crc" and returns
        /// that file's path.
        /// </summary>
        public static string SaveComputeFileCRC(string computeFile)
        {
            uint crc = RFCPersistence.GetCRCFromFile(computeFile);
            string crcFile = computeFile + ".crc";
            File.WriteAllText(crcFile, crc.ToString(CultureInfo.InvariantCulture));
            return crcFile;
        }

        /// <summary>
        /// Writes the node groups of the project. The model defines no node groups, so the element
        /// is returned empty.
        /// </summary>
        public static XObjectElement SaveGroupInformation(XObjectElement xGroups, Project project, XDocumentWithMetadata xDoc)
        {
            return xGroups;
        }

        /// <summary>Reads the node groups written by SaveGroupInformation (none).</summary>
        public static void ReadGroupInformation(XObjectElement xGroups, Project project, XDocumentWithMetadata xDoc)
        {
        }
    }
}

namespace RFC
{
    /// <summary>A named group of nodes, as stored with the project's group definitions.</summary>
    public class GroupModel
    {
    }

    /// <summary>Labels and versions shared by the framework's writers and readers.</summary>
    public partial class RFCPersisterConstants
    {
    }

    /// <summary>Per-project data kept with the document during a session.</summary>
    public partial class PersistentProjectData
    {
        /// <summary>The project settings tab shown when the settings are opened.</summary>
        public string projectSettingsTabOnOpen { get; set; }
    }
}
