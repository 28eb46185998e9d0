// Stand-in for the framework's persistence helpers used by the legacy graph reader (namespace RFC).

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
    }

    /// <summary>Graph nodes looked up by UID.</summary>
    public partial class IDNodeMap
    {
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
