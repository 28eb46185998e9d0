// Stand-in for the framework's reader of the model graph (namespace RFC): rebuilds the nodes saved by NodeWriter.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using devDept.Eyeshot.Entities;
using RFC.IO;

namespace RFC
{
    /// <summary>Arguments of a geometry node read.</summary>
    public partial class GeometryNodesReadArgs
    {
        public int numNodes;
    }

    /// <summary>
    /// Reads the model graph written by NodeWriter: a root object holding the graph header and one
    /// object per node, labelled with the node type. Framework node types are rebuilt here;
    /// derived readers add their own types in ReadNode.
    /// </summary>
    public abstract partial class NodeReader
    {
        /// <summary>Marker written in place of a missing property, label or entity.</summary>
        protected const string NullMarker = "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}";

        /// <summary>Extra results of a read that a caller may ask for after ReadGeometryNodes.</summary>
        public class SupplementaryData
        {
            /// <summary>The messages logged during the read.</summary>
            public List<string> LogMessages = new List<string>();
        }

        protected Project project;
        protected ICAD3DProject cad_project;
        protected IStagedProject staged_project;
        protected StageList stages = new StageList();
        protected PropertyList propertyData = new PropertyList();
        protected IDNodeMap nodes = new IDNodeMap();

        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shRootObject;
        protected SerialHierarchicalObjectElement _shCurrentNodeObject;

        private readonly List<string> _logMessages = new List<string>();

        public NodeReader(Project project_)
        {
            project = project_;
        }

        /// <summary>Where the geometries of an archive are kept; null for a file with inline geometries.</summary>
        public ArchiveDatabase geometry_database { get; set; }

        /// <summary>When set, nodes are rebuilt without loading their entities.</summary>
        public bool OnlyLoadNodeMetaData { get; set; }

        /// <summary>Reads the graph from a file written by NodeWriter.SaveGeometryNodes(string).</summary>
        public bool ReadGeometryNodes(string geomFileName, out string log)
        {
            if (!File.Exists(geomFileName))
            {
                log = "Could not open geometry definition file \"" + geomFileName + "\"";
                return false;
            }
            using (FileStream stream = File.OpenRead(geomFileName))
            {
                return ReadGeometryNodes(stream, out log);
            }
        }

        /// <summary>Copies what the last read collected into data.</summary>
        public void getSupplementaryData(SupplementaryData data)
        {
            data.LogMessages.AddRange(_logMessages);
        }

        protected void addLogMessageIfNotAlreadyPresent(string message)
        {
            if (!_logMessages.Contains(message))
            {
                _logMessages.Add(message);
            }
        }

        /// <summary>Opens the document and its root object; a null label means the framework's default label.</summary>
        protected virtual void ReadHeader(Stream stream, string rootLabel, out string log)
        {
            if (rootLabel == null)
            {
                rootLabel = NodeWriter.MODEL_GRAPH_FILE_ROOT_LABEL;
            }
            log = null;
            _shDoc = new SerialHierarchicalDocumentWithMetadata();
            throw new NotImplementedException();
        }

        /// <summary>Reads the whole graph from the stream and links the nodes.</summary>
        public bool ReadGeometryNodes(Stream stream, out string log)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rebuilds one node of a framework type from _shCurrentNodeObject. Returns false when the
        /// type is not a framework type; skipNode is set for types that are deliberately dropped.
        /// </summary>
        protected virtual bool ReadNode(string nodeType, out CAD3DNode newn, out bool skipNode, out List<string> parents, out List<string> children, GeometryNodesReadArgs readArgs)
        {
            throw new NotImplementedException();
        }

        /// <summary>Restores the links that depend on boundary-condition settings after the graph is linked.</summary>
        protected abstract void UpdateBCConnections(ICAD3DProject project);

        /// <summary>Reads a section plane node.</summary>
        protected abstract CAD3DNode LoadSectionPlaneNode(out List<string> parents, out List<string> children);

        /// <summary>Creates the section node for the given section data.</summary>
        protected abstract CAD3DNode InstantiateSectionNode(string UID, string name, SingleSectionData singleSectionData);

        /// <summary>Creates the operation node that joins the given sections.</summary>
        protected abstract CAD3DNode InstantiateMultiSectionOperationNode(string UID, string name, IList<SingleSectionData> lstChildren);
    }
}
