// Stand-in for the outside library namespace RFC (entity pieces, labels, boreholes, graph settings): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Level of a piece of an entity.</summary>
    public enum EntityLevel
    {
        Entity = 0,
        Face = 1,
        Edge = 2,
        Vertex = 3,
        FACE = Face,
        BODY = Entity,
    }

    /// <summary>A piece (face, edge, vertex or whole entity) of a node's geometry.</summary>
    public partial class EntityPiece
    {
        public EntityPiece(IGraphGeometryNode node, Entity entity, EntityLevel level)
            : this(node as GeometryNode, entity, level, -1)
        {
        }

        public EntityPiece(GeometryNode node, Entity entity, EntityLevel level, int index)
        {
            Node = node;
            Entity = entity;
            EntityLevel = level;
            Index = index;
        }

        /// <summary>The node the piece belongs to.</summary>
        public GeometryNode Node { get; private set; }

        /// <summary>The node as held by the graph.</summary>
        public GeometryNode ViewIndependentNode
        {
            get { return Node; }
        }

        public Entity Entity { get; private set; }

        public EntityLevel EntityLevel { get; private set; }

        /// <summary>Index of the piece within its entity; -1 when not given.</summary>
        public int Index { get; private set; }

        /// <summary>
        /// Unit normal of a face piece, from its first three vertices (the zero vector when it
        /// has fewer).
        /// </summary>
        public Vector3D GetNormal()
        {
            Point3D[] v = Entity?.Vertices;
            if (v == null || v.Length < 3)
            {
                return new Vector3D(0, 0, 0);
            }
            Vector3D a = new Vector3D(v[1].X - v[0].X, v[1].Y - v[0].Y, v[1].Z - v[0].Z);
            Vector3D b = new Vector3D(v[2].X - v[0].X, v[2].Y - v[0].Y, v[2].Z - v[0].Z);
            double x = a.Y * b.Z - a.Z * b.Y;
            double y = a.Z * b.X - a.X * b.Z;
            double z = a.X * b.Y - a.Y * b.X;
            double len = Math.Sqrt(x * x + y * y + z * z);
            return len > 0 ? new Vector3D(x / len, y / len, z / len) : new Vector3D(0, 0, 0);
        }
    }

    /// <summary>The pieces (faces, edges, vertices) of a node's geometry.</summary>
    public partial class SubEntityList
    {
        private readonly List<EntityPiece> _pieces = new List<EntityPiece>();

        public SubEntityList(GeometryNode owner, bool initializeLater)
        {
            Owner = owner;
            InitializeLater = initializeLater;
        }

        public GeometryNode Owner { get; private set; }

        public bool InitializeLater { get; private set; }

        /// <summary>Takes the pieces of a list read from a legacy file.</summary>
        public void BuildFromLegacy(SubEntityList other)
        {
            copyFrom(other);
        }

        /// <summary>Takes the pieces of a list read from a versioned document.</summary>
        public void BuildFromVersion(SubEntityList other, SerialHierarchicalDocumentWithMetadata doc)
        {
            copyFrom(other);
        }

        private void copyFrom(SubEntityList other)
        {
            _pieces.Clear();
            if (other == null)
            {
                return;
            }
            foreach (EntityPiece p in other._pieces)
            {
                _pieces.Add(new EntityPiece(Owner ?? p.Node, p.Entity, p.EntityLevel, p.Index));
            }
        }

        /// <summary>
        /// Reads the pieces of a legacy file: their count, already read by the caller and passed as
        /// map["FirstItem"], then for each piece its entity, entity level and index.
        /// </summary>
        public void fromSerialObject(BinaryReader reader, double version, Dictionary<string, object> map)
        {
            int count = (int)map["FirstItem"];
            LegacyEyeshotBinReader entityReader = new LegacyEyeshotBinReader(reader);
            for (int i = 0; i < count; i++)
            {
                Entity entity = entityReader.LoadElement();
                EntityLevel level = (EntityLevel)reader.ReadInt32();
                _pieces.Add(new EntityPiece(Owner, entity, level, reader.ReadInt32()));
            }
        }
    }

    /// <summary>A label attached to a geometry node.</summary>
    public partial class LabelModel : PropertyChangedRaiser
    {
        public string Text { get; set; } = "";

        /// <summary>Reads the label written in a legacy binary file: its text.</summary>
        public virtual void fromSerialObject(BinaryReader reader, double version, Dictionary<string, object> map)
        {
            Text = reader.ReadString();
        }
    }

    /// <summary>A label with a leader line and a borehole image.</summary>
    public partial class LeaderAndBoreholeImageModel : LabelModel
    {
    }

    /// <summary>Settings the graph uses for its geometry.</summary>
    public partial class GeometrySettings
    {
    }

    /// <summary>A plane used to guide sections and cuts.</summary>
    public partial class GuidePlane
    {
        public GuidePlane(Plane plane)
        {
            Plane = plane;
        }

        public Plane Plane { get; set; }
    }

    /// <summary>Checks the external volume pieces before a compute.</summary>
    public static partial class ExternalValidation
    {
        public enum Error
        {
            None,
            NoGeometry,
            NullEntity,
        }

        /// <summary>
        /// True when every piece has geometry; otherwise error and index tell the first failing
        /// piece.
        /// </summary>
        public static bool Check(IEnumerable<GeometryNode> leaves, ref Error error, ref int index)
        {
            error = Error.None;
            index = -1;
            if (leaves == null || !leaves.Any())
            {
                error = Error.NoGeometry;
                return false;
            }
            int i = 0;
            foreach (GeometryNode n in leaves)
            {
                if (n.CleanEntity == null)
                {
                    error = Error.NullEntity;
                    index = i;
                    return false;
                }
                i++;
            }
            return true;
        }

        public static string Interpret(Error error, int index)
        {
            switch (error)
            {
                case Error.NoGeometry:
                    return "There is no external geometry with a material.";
                case Error.NullEntity:
                    return "External piece " + (index + 1) + " has no geometry.";
                default:
                    return "";
            }
        }
    }
}
