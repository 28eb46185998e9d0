using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;

namespace Slide3
{
    /// <summary>
    /// Encapsulates a result that is a special 3D node.  But written a special slide way
    /// </summary>
    public class SurfaceSafetyMapNode : PrimitiveGeomNode, ISpecialPrimitiveGeomNode
    {
        /// <summary>
        /// Constructs a new SurfaceSafetyMapNode
        /// </summary>
        public SurfaceSafetyMapNode(string uid, string name, SafetyMapResults results, Entity origEnt, Entity cleanEnt, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEnt, cleanEnt, null, graph, false, initializeLater)
        {
            Role = CAD3DGraph.RESULT_ROLE;
            FileLabel = "SurfaceSafetyMapNode";

            // The map is built only when no clean entity is passed in. Otherwise the given entity
            // is used as is.
            if (cleanEnt == null)
            {
                RefreshMap(results);
            }
        }

        /// <summary>
        /// Rebuilds the map mesh from the results.
        /// </summary>
        public void RefreshMap(SafetyMapResults results)
        {
            // Meshes the point geometry of the results, then removes the global offset before the
            // mesh becomes the clean entity.
            var tri2D = UtilityEx.Triangulate(results.pointGeometry, Mesh.natureType.Smooth);
            tri2D = (Mesh)GeomGraph.RemoveGlobalOffset(tri2D, true);
            setCleanEntity(tri2D, false, true);
            // The original entity is refreshed from the new clean one so that both stay
            // consistent.
            updateOriginalEntityFromClean(false);
        }

        /// <summary>
        /// Generate projection source point for intersection algorithm  
        /// </summary>
        public List<Point3D> BuildProjectionList(Mesh mesh)
        {
            var projecList = new List<Point3D>();

            // Calc centroids, find max Z
            var meshTmp = mesh;
            // Throws on a mesh with no vertices, because Max and Min need at least one element.
            var max     = meshTmp.Vertices.Max(x => x.Z);
            var min     = meshTmp.Vertices.Min(x => x.Z);

            //surface and safety will be on the same z txis  
            //so project safet x,y to z+1 
            //otherwise cant detect which surface is up while they have the same z 

            // add the surface center as intersection searching target
            var offsetZ = 1.0;
            foreach (var tri in meshTmp.Triangles)
            {
                // One projection point per triangle, at its centroid. The vertices are only read;
                // the mesh is not changed.
                var p = (meshTmp.Vertices[tri.V1] + meshTmp.Vertices[tri.V2] + meshTmp.Vertices[tri.V3]) / 3.0;
                // Every point is lifted to the top of the mesh, so all projection points share one
                // Z above the surface.
                p.Z = max + offsetZ;
                projecList.Add(p);
            }

            return projecList;
        }
    }
}
