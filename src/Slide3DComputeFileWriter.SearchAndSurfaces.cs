/*
 * Writes four sections of a text compute file through the shared writer fw: slope limits, focus
 * search, anisotropic surfaces and tension crack surfaces. Each section starts with a blank line
 * and a header. A section is skipped entirely when it has no nodes. Triangle meshes are written as
 * 1-based indices into the pts_idx lookup rather than as coordinates, after the project's global
 * offset is added to each vertex, so pts_idx must already hold every such vertex; a missing vertex
 * throws and stops the write. Projection, box, plane, curve and point geometry is written as
 * coordinates, and nesting in the output is shown by tab depth.
 */
using DesignStandards;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using EntityOperators;
using RFC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static RFC.CAD3DGraph;
using static RFC.SlopeLimitData;

namespace Slide3
{
    public partial class Slide3DComputeFileWriter
    {
        /// <summary>
        /// Writes the slope limits of the first stage to the compute file.
        /// </summary>
        private void write_slope_limits()
        {
            SlideProject project = this.project;
            // Only the first stage decides which slope limits are written; LINQ First throws
            // InvalidOperationException when the project has no stages.
            Stage firstStage = project.Stages.First();
            // Keeps only model leaves that have one of the five slope-limit roles, a non-null
            // property for the first stage, and a property other than the excavated material
            // object.
            List<GeometryNode> slopelimitlist = project.SlideModelGraph.getModelLeaves().Where(n =>
            {
                if (n.Role == CAD3DGraph.SLOPELIMIT_ROLE || n.Role == CAD3DGraph.SLOPELIMITAREA_ROLE ||
                    n.Role == CAD3DGraph.SLOPELIMITENTITY_ROLE || n.Role == CAD3DGraph.SLOPELIMITZSURFACE_ROLE ||
                    n.Role == CAD3DGraph.SLOPELIMITNPSURFACE_ROLE)
                {
                    // The stage membership test is evaluated before the indexer is read, and a
                    // null property also drops the node.
                    if (n.AppliedProperties.ProjectContainsStage(firstStage) && n.AppliedProperties[firstStage] != null)
                    {
                        return n.AppliedProperties[firstStage] != project.ExcavatedMaterialOb();
                    }
                }
                // Leaves with any other role end up here and are excluded.
                return false;
            }).ToList();

            // With no qualifying node, nothing at all is written, not even the header.
            if (slopelimitlist.Count == 0) { return; }
            fw.WriteLine("");
            fw.WriteLine("slope limits:");
            // This count is the length of the filtered list; the numbered entries below come from
            // a separate counter.
            fw.WriteLine("\tnumslopelimits: " + slopelimitlist.Count.ToString());
            // Running 1-based entry number. It advances only when the node is a
            // SlopeLimitGeometryNode, its clean entity is a Solid, Mesh or LinearPath, and its
            // current property is non-null.
            int slopelimitcount = 0;
            foreach (var node in slopelimitlist)
            {
                SlopeLimitData sd = null;
                if (node is SlopeLimitGeometryNode)
                {
                    sd = (node as SlopeLimitGeometryNode).current_property;
                    var entity = node.CleanEntity;
                    if (entity is Solid || entity is Mesh || entity is LinearPath)
                    {
                        if (sd != null)
                        {
                            slopelimitcount++;
                            fw.WriteLine("\t\tslope limit " + slopelimitcount.ToString());
                            string sltype = "";
                            // Any LimitType outside these three cases leaves sltype empty, so the
                            // line is written as "type: " with nothing after it.
                            switch (sd.LimitType)
                            {
                                case SlopeLimitType.INSIDE: sltype = "inside"; break;
                                case SlopeLimitType.OUTSIDE: sltype = "outside"; break;
                                case SlopeLimitType.INTERSECTION: sltype = "intersect"; break;
                            }
                            fw.WriteLine("\t\t\ttype: " + sltype);

                            // The role selects the geometry form. Projection is written as
                            // polyline vertex coordinates, area as box corner coordinates, and
                            // z-limited surface, non-projection surface and entity as indexed
                            // triangles. In the four mesh branches, only the geometry keyword is
                            // written when the clean entity is not a Mesh.
                            if (node.Role == SLOPELIMIT_ROLE)
                            {
                                fw.WriteLine("\t\t\tgeometry: projection");
                                // The surface built from the node must be a LinearPath, or the
                                // whole write is aborted. Its vertices are written as they come
                                // back, and this code adds no global offset to them.
                                var slopelimitline = SlopeLimitGeometryNode.construct_surface(node as SlopeLimitGeometryNode, true);
                                if (!(slopelimitline is LinearPath)) { throw new Exception("Error writing geometry."); }
                                fw.WriteLine("\t\t\tnum_vertices: " + (slopelimitline as LinearPath).Vertices.Count().ToString());
                                for (int i = 0; i < (slopelimitline as LinearPath).Vertices.Count(); i++)
                                {
                                    var pt = (slopelimitline as LinearPath).Vertices[i];
                                    // Vertices are numbered from 1. For example, a third vertex at
                                    // (10, 20, 5) is written as four tabs, then "3", a tab and "
                                    // 10, 20, 5".
                                    fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "\t " + pt.X.ToString() + ", " + pt.Y.ToString() + ", " + pt.Z.ToString());
                                }
                            }
                            else if (node.Role == SLOPELIMITZSURFACE_ROLE)
                            {
                                fw.WriteLine("\t\t\tgeometry: surface");
                                if (node.CleanEntity is Mesh)
                                {
                                    var slopelimitmesh = node.CleanEntity as Mesh;
                                    // Mesh vertices are local, so the global offset is added to
                                    // each corner below before looking it up in pts_idx.
                                    Mesh msh = Geometer.ConvertToMesh(slopelimitmesh);
                                    var zlsnode = node as SlopeLimitZLimitSurfaceNode;
                                    // The z range comes from the node's current property and is
                                    // written before the triangle count.
                                    fw.WriteLine("\t\t\tzmin: " + zlsnode.current_property.min_z.ToString());
                                    fw.WriteLine("\t\t\tzmax: " + zlsnode.current_property.max_z.ToString());
                                    fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
                                    for (int i = 0; i < msh.Triangles.Count(); i++)
                                    {
                                        var tri = msh.Triangles[i];
                                        // Adding GlobalOffset puts each corner in the same
                                        // coordinates as the keys of pts_idx.
                                        var pt1 = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                                        var pt2 = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                                        var pt3 = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;

                                        // Every corner of every triangle must already be in
                                        // pts_idx. The message names the slope limit so the user
                                        // can locate it.
                                        if (!pts_idx.ContainsKey(pt1) || !pts_idx.ContainsKey(pt2) || !pts_idx.ContainsKey(pt3))
                                            throw new Exception("Error writing geometry. Could not find the parent geometry of slope limit " + zlsnode.current_property.Name);

                                        // Indices are made 1-based. For example, pts_idx values 4,
                                        // 7 and 9 on the first triangle give "1  vertices:
                                        // [5,8,10]".
                                        fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[pt1] + 1).ToString() + "," + (pts_idx[pt2] + 1).ToString() + "," + (pts_idx[pt3] + 1).ToString() + "]");
                                    }
                                }
                            }
                            else if (node.Role == SLOPELIMITNPSURFACE_ROLE)
                            {
                                fw.WriteLine("\t\t\tgeometry: surface");
                                if (node.CleanEntity is Mesh)
                                {
                                    var slopelimitmesh = node.CleanEntity as Mesh;
                                    Mesh msh = Geometer.ConvertToMesh(slopelimitmesh);
                                    fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
                                    for (int i = 0; i < msh.Triangles.Count(); i++)
                                    {
                                        var tri = msh.Triangles[i];
                                        var pt1 = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                                        var pt2 = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                                        var pt3 = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
                                        if (!pts_idx.ContainsKey(pt1) || !pts_idx.ContainsKey(pt2) || !pts_idx.ContainsKey(pt3))
                                            throw new Exception("Error writing geometry. Could not find the parent geometry of slope limit " + (node as SlopeLimitNonProjectionSurfaceNode).current_property.Name);
                                        fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[pt1] + 1).ToString() + "," + (pts_idx[pt2] + 1).ToString() + "," + (pts_idx[pt3] + 1).ToString() + "]");
                                    }
                                }
                            }
                            else if (node.Role == SLOPELIMITAREA_ROLE)
                            {
                                fw.WriteLine("\t\t\tgeometry: box");
                                if (node.CleanEntity is Mesh)
                                {
                                    // Here the offset is applied to the whole entity rather than
                                    // per vertex. The corners are then reordered by
                                    // orderVerticesForEngineBox, and they are written in that
                                    // order with the array length as the vertex count.
                                    Mesh msh0 = node.GeomGraph.ApplyGlobalOffset(node.CleanEntity, true) as Mesh;
                                    var sorted_corepts = orderVerticesForEngineBox(msh0);
                                    fw.WriteLine("\t\t\tnum_vertices: " + sorted_corepts.Length.ToString());
                                    for (int i = 0; i < sorted_corepts.Length; i++)
                                    {
                                        var pt1 = sorted_corepts[i];
                                        fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "\t " + pt1.X.ToString() + ", " + pt1.Y.ToString() + ", " + pt1.Z.ToString());
                                    }
                                }
                            }
                            else if (node.Role == SLOPELIMITENTITY_ROLE)
                            {
                                // A volume slope limit is written as indexed triangles in the same
                                // way as the surface forms, but without a z range.
                                fw.WriteLine("\t\t\tgeometry: volume");
                                if (node.CleanEntity is Mesh)
                                {
                                    var slopelimitmesh = node.CleanEntity as Mesh;

                                    Mesh msh = Geometer.ConvertToMesh(slopelimitmesh);
                                    fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
                                    for (int i = 0; i < msh.Triangles.Count(); i++)
                                    {
                                        var tri = msh.Triangles[i];
                                        var pt1 = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                                        var pt2 = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                                        var pt3 = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
                                        if (!pts_idx.ContainsKey(pt1) || !pts_idx.ContainsKey(pt2) || !pts_idx.ContainsKey(pt3))
                                            throw new Exception("Error writing geometry. Could not find the parent geometry of slope limit " + (node as SlopeLimitEntityNode).current_property.Name);
                                        fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[pt1] + 1).ToString() + "," + (pts_idx[pt2] + 1).ToString() + "," + (pts_idx[pt3] + 1).ToString() + "]");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A trailing blank line closes the slope limit section.
            fw.WriteLine();
        }

        /// <summary>
        /// Writes one block for each focus search leaf that is a FocusSearchGeometryNode, with the
        /// block's content chosen by the node's geometry type. Leaves with this role but of another
        /// node type are passed over silently.
        /// </summary>
        private void write_focus_search()
        {
            SlideProject project = this.project;
            Stage firstStage = project.Stages.First();
            List<GeometryNode> focusSearchList = project.SlideModelGraph.getModelLeaves().Where(n =>
            {
                if (n.Role == SlideModelGraph.FOCUSSEARCH_ROLE)
                {
                    return true;
                }
                return false;
            }).ToList();

            // No focus search leaves means no section header is written.
            if (focusSearchList.Count == 0) { return; }
            fw.WriteLine("");
            fw.WriteLine("focus search:");
            foreach (var node in focusSearchList)
            {
                if (node is FocusSearchGeometryNode fsn)
                {
                    FocusSearchSettings fss = fsn.settings;
                    // The type label comes from GetEnumFileLabel, and the geometry lines that
                    // follow depend on the same enum value.
                    fw.WriteLine("\ttype: " + fss.geometry_type.GetEnumFileLabel());

                    // A type whose entity has the wrong class writes only the type line and the
                    // closing blank line.
                    switch (fss.geometry_type)
                    {
                        case FocusSearchSettings.GeometryType.VOLUME:
                            if (fsn.CleanEntity is Mesh || fsn.CleanEntity is Solid)
                            {
                                // Volume and surface use the same indexed-triangle format; only
                                // the type label differs.
                                Mesh msh = Geometer.ConvertToMesh(fsn.CleanEntity, null, false, true);
                                fw.WriteLine("\tnumtriangles: " + msh.Triangles.Count().ToString());
                                for (int i = 0; i < msh.Triangles.Count(); i++)
                                {
                                    var tri = msh.Triangles[i];
                                    var pt1 = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                                    var pt2 = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                                    var pt3 = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
                                    // Unlike the slope limit branches, this failure message does
                                    // not name the offending node.
                                    if (!pts_idx.ContainsKey(pt1) || !pts_idx.ContainsKey(pt2) || !pts_idx.ContainsKey(pt3))
                                        throw new Exception("Error writing geometry.");
                                    fw.WriteLine("\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[pt1] + 1).ToString() + "," + (pts_idx[pt2] + 1).ToString() + "," + (pts_idx[pt3] + 1).ToString() + "]");
                                }
                            }
                            break;
                        case FocusSearchSettings.GeometryType.SURFACE:
                            if (fsn.CleanEntity is Mesh || fsn.CleanEntity is Solid)
                            {
                                Mesh msh = Geometer.ConvertToMesh(fsn.CleanEntity, null, false, true);
                                fw.WriteLine("\tnumtriangles: " + msh.Triangles.Count().ToString());
                                for (int i = 0; i < msh.Triangles.Count(); i++)
                                {
                                    var tri = msh.Triangles[i];
                                    var pt1 = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                                    var pt2 = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                                    var pt3 = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
                                    if (!pts_idx.ContainsKey(pt1) || !pts_idx.ContainsKey(pt2) || !pts_idx.ContainsKey(pt3)) { throw new Exception("Error writing geometry."); }

                                    fw.WriteLine("\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[pt1] + 1).ToString() + "," + (pts_idx[pt2] + 1).ToString() + "," + (pts_idx[pt3] + 1).ToString() + "]");
                                }
                            }
                            break;
                        case FocusSearchSettings.GeometryType.PLANE:
                            if (fsn.CleanEntity is Mesh || fsn.CleanEntity is Solid)
                            {
                                // The offset is applied to the entity before meshing, so the
                                // fitted plane's origin is in global coordinates.
                                var entwphysics = fsn.GeomGraph.ApplyGlobalOffset(fsn.CleanEntity, true);
                                Mesh msh = Geometer.ConvertToMesh(entwphysics, null, false, true);
                                // The point and normal stay at zero when no plane can be fitted
                                // to the mesh.
                                Vector3D normal = new Vector3D();
                                Point3D origin = new Point3D();
                                Plane pl = Custom.GetPlane(msh);
                                if (pl != null)
                                {
                                    // The normal is taken from the X, Y and Z components of the
                                    // plane's equation.
                                    normal.X = pl.Equation.X; normal.Y = pl.Equation.Y; normal.Z = pl.Equation.Z;
                                    origin = pl.Origin;
                                }
                                fw.WriteLine("\tPoint: " + origin.X.ToString() + ", " + origin.Y.ToString() + ", " + origin.Z.ToString());
                                fw.WriteLine("\tNormal: " + normal.X.ToString() + ", " + normal.Y.ToString() + ", " + normal.Z.ToString());
                                // The tangency flag is written as 1 or 0.
                                fw.WriteLine("\tIsTangent: " + (fss.IsTangent ? 1 : 0).ToString());
                            }
                            break;
                        case FocusSearchSettings.GeometryType.CURVE:
                            if (fsn.CleanEntity is MultiLinearPath)
                            {
                                // Only the first and last points of the path are written, so any
                                // intermediate points are dropped. Each point is written through
                                // its own string conversion rather than as separate X, Y, Z
                                // values.
                                var mlp = (fsn.GeomGraph.ApplyGlobalOffset(fsn.CleanEntity, true)) as MultiLinearPath;
                                fw.WriteLine("\tPoint1: " + mlp.Points[0]);
                                fw.WriteLine("\tPoint2: " + mlp.Points[mlp.Points.Count - 1]);
                            }
                            else if (fsn.CleanEntity is LinearPath)
                            {
                                var lp = (fsn.GeomGraph.ApplyGlobalOffset(fsn.CleanEntity, true)) as LinearPath;
                                fw.WriteLine("\tPoint1: " + lp.StartPoint);
                                fw.WriteLine("\tPoint2: " + lp.EndPoint);
                            }
                            break;
                        case FocusSearchSettings.GeometryType.POINT:
                            if (fsn.CleanEntity is FastPointCloud)
                            {
                                var fpc = (fsn.GeomGraph.ApplyGlobalOffset(fsn.CleanEntity, true)) as FastPointCloud;
                                // The first three entries of the point array are written as one
                                // point, so at least three are required and any further entries
                                // are not written.
                                if (fpc != null && fpc.PointArray != null && fpc.PointArray.Count() > 2)
                                {
                                    fw.WriteLine("\tPoint: " + fpc.PointArray[0].ToString() + ", " + fpc.PointArray[1].ToString() + ", " + fpc.PointArray[2].ToString());
                                }
                            }
                            break;

                    }

                    // A blank line follows each node's block, so consecutive focus searches are
                    // separated.
                    fw.WriteLine();
                }

            }

        }

        /// <summary>
        /// Writes each node in allAnisotropicSurfaces as an identifier followed by indexed
        /// triangles. numanisotropic is the full collection count, including nodes skipped later
        /// because their type is different or their property is null.
        /// </summary>
        private void write_anisotropic_surfaces()
        {
            var firstStage = project.Stages.First();
            if (allAnisotropicSurfaces.Count == 0) { return; }
            fw.WriteLine("");
            fw.WriteLine("anisotropic surfaces:");
            fw.WriteLine("\tnumanisotropic: " + allAnisotropicSurfaces.Count.ToString());
            foreach (var node in allAnisotropicSurfaces)
            {
                AnisotropicSurfaceData asd = null;
                if (node is AnisotropicSurfaceGeometryNode)
                {
                    // Both supported node types supply the same kind of property, and a null from
                    // either skips the node.
                    asd = (node as AnisotropicSurfaceGeometryNode).current_property;
                }
                else if (node is AnisotropicSurfaceByLocationNode)
                {
                    asd = (node as AnisotropicSurfaceByLocationNode).current_property;
                }
                if (asd != null)
                {
                    // The identifier comes from GetGeometryNodeIdentifier.
                    fw.WriteLine("\t\tanisotropic: " + GetGeometryNodeIdentifier(node));
                    var entity = node.CleanEntity;
                    // Only Solid or Mesh entities get triangle data; other entities leave just the
                    // identifier line.
                    if (entity is Solid || entity is Mesh)
                    {
                        Mesh msh = Geometer.ConvertToMesh(entity);
                        fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
                        for (int i = 0; i < msh.Triangles.Count(); i++)
                        {
                            var tri = msh.Triangles[i];
                            var pt1 = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                            var pt2 = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                            var pt3 = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;

                            // As in the other mesh writers, an unknown corner aborts the write.
                            if (!pts_idx.ContainsKey(pt1) || !pts_idx.ContainsKey(pt2) || !pts_idx.ContainsKey(pt3))
                                throw new Exception("Error writing geometry.");

                            // Entries here are indented four tabs, one level deeper than the
                            // identifier line.
                            fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[pt1] + 1).ToString() + "," + (pts_idx[pt2] + 1).ToString() + "," + (pts_idx[pt3] + 1).ToString() + "]");
                        }
                    }
                }
            }
            fw.WriteLine();
        }

        /// <summary>
        /// Writes each node in allTensionCrackSurfaces as an identifier, a water level type, one
        /// fill parameter and indexed triangles. The count line includes nodes skipped later for a
        /// null property or an unsupported node type.
        /// </summary>
        private void write_tension_crack_surfaces()
        {
            var firstStage = project.Stages.First();
            if (allTensionCrackSurfaces.Count == 0) { return; }
            fw.WriteLine("");
            fw.WriteLine("tension crack surfaces:");
            fw.WriteLine("\tnumtensioncracks: " + allTensionCrackSurfaces.Count.ToString());
            foreach (var node in allTensionCrackSurfaces)
            {
                TensionCrackData tcd = null;
                if (node is TensionCrackGeometryNode)
                {
                    tcd = (node as TensionCrackGeometryNode).current_property;
                }
                else if (node is TensionCrackByLocationNode)
                {
                    tcd = (node as TensionCrackByLocationNode).current_property;
                }
                if (tcd != null)
                {
                    fw.WriteLine("\t\ttensioncrack: " + GetGeometryNodeIdentifier(node));
                    // The water level type is written as its integer enum value.
                    fw.WriteLine("\t\ttype: " + ((int)tcd.WaterLevelType).ToString());
                    // Exactly one fill parameter follows, matching the type; any other enum value
                    // writes no parameter.
                    switch (tcd.WaterLevelType)
                    {
                        case TensionCrackData.TensionCrackWaterLevel.PERCENT_FILLED:
                            fw.WriteLine("\t\tfill_pct: " + tcd.PercentFilled.ToString()); break;
                        case TensionCrackData.TensionCrackWaterLevel.FILLED_TO_DEPTH:
                            fw.WriteLine("\t\tfill_depth: " + tcd.Depth.ToString()); break;
                        case TensionCrackData.TensionCrackWaterLevel.FILLED_BELOW_ELEVATION:
                            fw.WriteLine("\t\tfill_elev: " + tcd.Elevation.ToString()); break;
                    }

                    Mesh msh;
                    var entity = node.CleanEntity;
                    // Only Solid or Mesh entities get triangle data.
                    if (entity is Solid || entity is Mesh)
                    {
                        msh = Geometer.ConvertToMesh(entity);
                        fw.WriteLine("\t\tnumtriangles: " + msh.Triangles.Count().ToString());
                        for (int i = 0; i < msh.Triangles.Count(); i++)
                        {
                            var tri = msh.Triangles[i];
                            var pt1 = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                            var pt2 = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                            var pt3 = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;

                            if (!pts_idx.ContainsKey(pt1) || !pts_idx.ContainsKey(pt2) || !pts_idx.ContainsKey(pt3))
                                throw new Exception("Error writing geometry.");

                            // Triangle lines here use three tabs, one level deeper than the
                            // tension crack's own fields.
                            fw.WriteLine("\t\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[pt1] + 1).ToString() + "," + (pts_idx[pt2] + 1).ToString() + "," + (pts_idx[pt3] + 1).ToString() + "]");
                        }
                    }
                }
            }
            // A trailing blank line closes the tension crack section.
            fw.WriteLine();
        }
    }
}
