// Stand-in for the framework's persistence helpers used by the graph readers (namespace RFC).

using System;
using System.Collections.Generic;
using System.IO;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Stages of a project looked up by UID.</summary>
    public partial class StageList
    {
        private readonly Dictionary<string, Stage> _stages = new Dictionary<string, Stage>();

        public void Add(Stage stage)
        {
            _stages[stage.UID] = stage;
        }

        public bool Contains(string uid)
        {
            return uid != null && _stages.ContainsKey(uid);
        }

        /// <summary>The stage with this UID, or null.</summary>
        public Stage this[string uid]
        {
            get
            {
                return Contains(uid) ? _stages[uid] : null;
            }
        }
    }

    /// <summary>Graph nodes looked up by UID.</summary>
    public partial class IDNodeMap
    {
        private readonly Dictionary<string, CAD3DNode> _nodes = new Dictionary<string, CAD3DNode>();

        public void Add(CAD3DNode node)
        {
            _nodes[node.UID] = node;
        }

        public bool Contains(string uid)
        {
            return uid != null && _nodes.ContainsKey(uid);
        }

        /// <summary>The node with this UID, or null.</summary>
        public CAD3DNode this[string uid]
        {
            get
            {
                return Contains(uid) ? _nodes[uid] : null;
            }
        }
    }

    /// <summary>A path along which segments are laid out, given by a curve or a reference geometry node.</summary>
    public partial class SegmentPath
    {
        public SegmentPath(string name, ICurve curve, GeometryNode referenceGeometry, bool referenceIsPath, bool reversed, Vector3D referenceVector)
        {
            Name = name;
            Curve = curve;
            ReferenceGeometry = referenceGeometry;
            ReferenceIsPath = referenceIsPath;
            Reversed = reversed;
            ReferenceVector = referenceVector;
        }

        public string Name { get; private set; }
        public ICurve Curve { get; private set; }
        public GeometryNode ReferenceGeometry { get; private set; }
        public bool ReferenceIsPath { get; private set; }
        public bool Reversed { get; private set; }
        public Vector3D ReferenceVector { get; private set; }
    }

    /// <summary>
    /// The parameters a primitive was created from. They are stored as a count followed by that
    /// many doubles.
    /// </summary>
    public abstract partial class PrimitiveParameters
    {
        public List<double> Values { get; private set; } = new List<double>();

        /// <summary>Reads the stored values.</summary>
        public virtual void FromSerial(BinaryReader reader, double version)
        {
            int count = reader.ReadInt32();
            Values = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                Values.Add(reader.ReadDouble());
            }
        }
    }

    public class PrimitiveBoxParameters : PrimitiveParameters
    {
    }

    public class PrimitiveCylinderParameters : PrimitiveParameters
    {
    }

    public class PrimitiveConeParameters : PrimitiveParameters
    {
    }

    public class PrimitiveSphereParameters : PrimitiveParameters
    {
    }

    public class PrimitiveTorusParameters : PrimitiveParameters
    {
    }

    public class PrimitiveSpringParameters : PrimitiveParameters
    {
    }

    public class PrimitiveEllipsoidParameters : PrimitiveParameters
    {
    }

    public class PolylineParameters : PrimitiveParameters
    {
    }
}
