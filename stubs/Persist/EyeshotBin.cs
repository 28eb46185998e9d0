// Stand-in for the framework's binary persistence of CAD entities (namespace RFC).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Reads entity types that the base reader does not know.</summary>
    public partial interface IEntityFactoryReader
    {
    }

    /// <summary>Writes entity types that the base writer does not know.</summary>
    public partial interface IEntityFactoryWriter
    {
    }

    /// <summary>
    /// The layout of one entity, shared by the readers and the writer: a type label ("null",
    /// "Mesh", "Solid", "LinearPath", "MultiLinearPath", "Point", "PointCloud", "FastPointCloud"),
    /// then for a non-null entity its material name and ARGB colour, then its shape: a mesh (and a
    /// solid, stored as its mesh) is a vertex count, the vertices (x, y, z), a triangle count and
    /// the triangles (three vertex indices); a linear path, a point and a point cloud are a vertex
    /// count and the vertices; a fast point cloud is that followed by the count and the values of
    /// its packed coordinates; a multi linear path is a path count and each path.
    /// </summary>
    internal static class EntityLayout
    {
        internal const string NullLabel = "null";

        internal static void Write(Entity entity, Action<string> writeString, Action<int> writeInt, Action<double> writeDouble)
        {
            if (entity == null)
            {
                writeString(NullLabel);
                return;
            }
            Mesh mesh = null;
            if (entity is Solid)
            {
                writeString("Solid");
                mesh = (entity as Solid).ConvertToMesh();
            }
            else if (entity is Mesh)
            {
                writeString("Mesh");
                mesh = entity as Mesh;
            }
            else if (entity is LinearPath)
            {
                writeString("LinearPath");
            }
            else if (entity is MultiLinearPath)
            {
                writeString("MultiLinearPath");
            }
            else if (entity is Point || entity is PointCloud || entity is FastPointCloud)
            {
                writeString(entity is Point ? "Point" : entity is PointCloud ? "PointCloud" : "FastPointCloud");
            }
            else
            {
                throw new NotSupportedException("Cannot store an entity of type " + entity.GetType().Name);
            }
            writeString(entity.MaterialName ?? "");
            writeInt(entity.Color.ToArgb());
            if (mesh != null)
            {
                WritePoints(mesh.Vertices, writeInt, writeDouble);
                IndexTriangle[] triangles = mesh.Triangles ?? new IndexTriangle[0];
                writeInt(triangles.Length);
                foreach (IndexTriangle t in triangles)
                {
                    writeInt(t.V1);
                    writeInt(t.V2);
                    writeInt(t.V3);
                }
            }
            else if (!(entity is MultiLinearPath))
            {
                WritePoints(entity.Vertices, writeInt, writeDouble);
                if (entity is FastPointCloud)
                {
                    float[] coordinates = (entity as FastPointCloud).PointArray ?? new float[0];
                    writeInt(coordinates.Length);
                    foreach (float c in coordinates)
                    {
                        writeDouble(c);
                    }
                }
            }
            else
            {
                List<LinearPath> paths = (entity as MultiLinearPath).Paths.ToList();
                writeInt(paths.Count);
                foreach (LinearPath path in paths)
                {
                    WritePoints(path.Vertices, writeInt, writeDouble);
                }
            }
        }

        internal static Entity Read(Func<string> readString, Func<int> readInt, Func<double> readDouble)
        {
            string label = readString();
            if (label == NullLabel)
            {
                return null;
            }
            string materialName = readString();
            System.Drawing.Color color = System.Drawing.Color.FromArgb(readInt());
            Entity entity;
            switch (label)
            {
                case "Mesh":
                case "Solid":
                    Mesh mesh = new Mesh();
                    mesh.Vertices = ReadPoints(readInt, readDouble);
                    IndexTriangle[] triangles = new IndexTriangle[readInt()];
                    for (int i = 0; i < triangles.Length; i++)
                    {
                        int v1 = readInt();
                        int v2 = readInt();
                        int v3 = readInt();
                        triangles[i] = new IndexTriangle(v1, v2, v3);
                    }
                    mesh.Triangles = triangles;
                    entity = label == "Solid" ? (Entity)mesh.ConvertToSolid() : mesh;
                    break;
                case "LinearPath":
                    entity = ReadPath(readInt, readDouble);
                    break;
                case "MultiLinearPath":
                    int count = readInt();
                    List<LinearPath> paths = new List<LinearPath>(count);
                    for (int i = 0; i < count; i++)
                    {
                        paths.Add(ReadPath(readInt, readDouble));
                    }
                    entity = new MultiLinearPath(paths);
                    break;
                case "Point":
                    entity = new Point { Vertices = ReadPoints(readInt, readDouble) };
                    break;
                case "PointCloud":
                    entity = new PointCloud { Vertices = ReadPoints(readInt, readDouble) };
                    break;
                case "FastPointCloud":
                    FastPointCloud cloud = new FastPointCloud { Vertices = ReadPoints(readInt, readDouble) };
                    cloud.PointArray = new float[readInt()];
                    for (int i = 0; i < cloud.PointArray.Length; i++)
                    {
                        cloud.PointArray[i] = (float)readDouble();
                    }
                    entity = cloud;
                    break;
                default:
                    throw new InvalidDataException("Unknown entity type " + label);
            }
            entity.MaterialName = materialName.Length == 0 ? null : materialName;
            entity.Color = color;
            return entity;
        }

        private static LinearPath ReadPath(Func<int> readInt, Func<double> readDouble)
        {
            Point3D[] points = ReadPoints(readInt, readDouble);
            LinearPath path = new LinearPath(points.Length);
            path.Vertices = points;
            return path;
        }

        private static void WritePoints(Point3D[] points, Action<int> writeInt, Action<double> writeDouble)
        {
            points = points ?? new Point3D[0];
            writeInt(points.Length);
            foreach (Point3D p in points)
            {
                writeDouble(p.X);
                writeDouble(p.Y);
                writeDouble(p.Z);
            }
        }

        private static Point3D[] ReadPoints(Func<int> readInt, Func<double> readDouble)
        {
            Point3D[] points = new Point3D[readInt()];
            for (int i = 0; i < points.Length; i++)
            {
                double x = readDouble();
                double y = readDouble();
                double z = readDouble();
                points[i] = new Point3D(x, y, z);
            }
            return points;
        }
    }

    /// <summary>Reads the entities written by EyeshotBinWriter from a serialized object.</summary>
    public partial class EyeshotBinReader
    {
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shObject;

        public EyeshotBinReader(SerialHierarchicalDocumentWithMetadata shDoc, SerialHierarchicalObjectElement shObject)
        {
            _shDoc = shDoc;
            _shObject = shObject;
        }

        /// <summary>Sets up the readers of entity types beyond the standard ones (none in the base).</summary>
        protected virtual void SetupFactories()
        {
        }

        /// <summary>Reads a count followed by that many entities.</summary>
        public Entity[] LoadElements()
        {
            SetupFactories();
            int count = _shObject.ReadInt32();
            Entity[] entities = new Entity[count];
            for (int i = 0; i < count; i++)
            {
                entities[i] = EntityLayout.Read(_shObject.ReadString, _shObject.ReadInt32, _shObject.ReadDouble);
            }
            return entities;
        }
    }

    /// <summary>Writes entities into a serialized object.</summary>
    public partial class EyeshotBinWriter
    {
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shObject;
        protected ICAD3DProject _cadProject;

        public EyeshotBinWriter(SerialHierarchicalDocumentWithMetadata shDoc, SerialHierarchicalObjectElement shObject, ICAD3DProject cadProject)
        {
            _shDoc = shDoc;
            _shObject = shObject;
            _cadProject = cadProject;
        }

        /// <summary>Sets up the writers of entity types beyond the standard ones (none in the base).</summary>
        protected virtual void SetupFactories()
        {
        }

        /// <summary>Writes the count of entities followed by each entity.</summary>
        public void WriteElements(Entity[] entities)
        {
            SetupFactories();
            _shObject.Write(entities.Length);
            foreach (Entity entity in entities)
            {
                EntityLayout.Write(entity, s => _shObject.Write(s), i => _shObject.Write(i), d => _shObject.Write(d));
            }
        }
    }

    /// <summary>Reads entities from the older plain binary geometry files (same entity layout).</summary>
    public class LegacyEyeshotBinReader
    {
        private readonly BinaryReader _reader;

        public LegacyEyeshotBinReader(BinaryReader reader)
        {
            _reader = reader;
        }

        /// <summary>Reads one entity.</summary>
        public Entity LoadElement()
        {
            return EntityLayout.Read(_reader.ReadString, _reader.ReadInt32, _reader.ReadDouble);
        }

        /// <summary>Reads a count followed by that many entities.</summary>
        public Entity[] LoadElements()
        {
            int count = _reader.ReadInt32();
            Entity[] entities = new Entity[count];
            for (int i = 0; i < count; i++)
            {
                entities[i] = LoadElement();
            }
            return entities;
        }
    }
}
