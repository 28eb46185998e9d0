// Stand-in for the framework's writer of the model graph (namespace RFC): one serialized object per node.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using devDept.Eyeshot.Entities;
using RFC.IO;

namespace RFC
{
    /// <summary>
    /// Writes the model graph: a root object holding the graph header and one object per node,
    /// labelled with the node type. Framework node types are written here; derived writers add
    /// their own in WriteNode and walk the graph in WriteBody.
    /// </summary>
    public abstract partial class NodeWriter
    {
        /// <summary>Root label used when a reader is given none.</summary>
        public const string MODEL_GRAPH_FILE_ROOT_LABEL = "MODEL_GRAPH";

        /// <summary>Marker written in place of a missing property, label or entity.</summary>
        protected const string NullMarker = "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}";

        protected CAD3DProject project;
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shRootObject;
        protected SerialHierarchicalObjectElement _shCurrentNodeObject;

        public NodeWriter(Project project_)
        {
            project = project_ as CAD3DProject;
        }

        /// <summary>Opens the document and writes the graph header.</summary>
        protected abstract void WriteHeader(Stream geometry_stream);

        /// <summary>
        /// Writes the data of a framework node type into _shCurrentNodeObject. Returns false when the
        /// type is not a framework type.
        /// </summary>
        protected virtual bool WriteNode(string nodeType, CAD3DNode node)
        {
            throw new NotImplementedException();
        }

        /// <summary>Writes the common data and the plane of a section plane node.</summary>
        protected virtual void CreateSectionPlaneNode(SectionPlaneNode section_plane_node)
        {
            throw new NotImplementedException();
        }

        /// <summary>Writes every node; runs as a long action (sender is the background worker).</summary>
        protected abstract void WriteBody(object sender, DoWorkEventArgs e);
    }
}
