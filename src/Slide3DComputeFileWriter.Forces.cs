/*
 * Writes the forces section of the compute file from the load conditions that the first stage
 * applies to leaf load nodes. write_forces takes each LoadGeometryNode and asks one of three
 * helpers for its face meshes, edge endpoints or vertex points, each with a normal. It turns each
 * uniform, non-uniform or elevation load into an x,y,z vector per vertex, scaled along a load
 * direction, and buffers the text separately for faces, edges and vertices. Vertex numbers come
 * from the shared pts_idx map, whose keys are points with the global offset added, while load
 * lookups use points without the offset. Output goes through fw only when some entity count is
 * nonzero, and a blank line always follows.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;
using RFCCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Slide3
{
    public partial class Slide3DComputeFileWriter
    {
        private void write_forces()
        {
            // Only the first stage is read, so load conditions assigned to later stages never
            // reach this section.
            SlideProject dp_ = project;
            Stage stage = dp_.Stages.First();

            // These count entity pieces, not triangles or vertices. Each count is appended to its
            // header only after the loop, because it is not known until every node has been
            // visited.
            int faceCount = 0;
            int edgeCount = 0;
            int vertexCount = 0;

            // The header builders hold only fixed labels. The matching builders ending in 2
            // collect the per-entity lines that follow each header.
            StringBuilder forces_string = new StringBuilder("forces:");
            StringBuilder faceforce_string = new StringBuilder("\tnumfaceforces: ");
            StringBuilder edgeforce_string = new StringBuilder("\tnumedgeforces: ");
            StringBuilder vertexforce_string = new StringBuilder("\tnumpointforces: ");

            StringBuilder faceforce_string2 = new StringBuilder("");
            StringBuilder edgeforce_string2 = new StringBuilder("");
            StringBuilder vertexforce_string2 = new StringBuilder("");

            // This overwrites the loadNodes field with every leaf of the model graph that is a
            // LoadGeometryNode. Other leaf types are ignored here.
            loadNodes = dp_.SlideModelGraph.getLeaves(false).OfType<LoadGeometryNode>().ToList<LoadGeometryNode>();

            foreach (LoadGeometryNode gn in loadNodes)
            {
                // The condition is looked up by stage and read through an `as` cast.
                SlideLoadConditions cond = gn.AppliedProperties[stage] as SlideLoadConditions;
                // The interpolated non-uniform values are copied for every node, whatever its load
                // type. The keys are points without the global offset, so every lookup below
                // subtracts or omits the offset before querying.
                Dictionary<Point3D, double> pts_load_dict = new Dictionary<Point3D, double>(cond.NonUniformLoad.interpolated, new PointEqualityComparer(0.0001));
                
                // Nodes with any other load type produce no output and add nothing to the counts.
                if (cond.LoadTypeIndex == LoadConditions.LoadType.uniform || cond.LoadTypeIndex == LoadConditions.LoadType.non_uniform || cond.LoadTypeIndex == LoadConditions.LoadType.elevation)
                {
                    List<List<Point3D>> pts;
                    List<List<IndexTriangle>> tri;
                    List<Vector3D> normals;

                    // Variables for Elevation
                    Vector3D gravity = (project.AnalysisSetting.GravityDirection.Clone() as Vector3D);
                    // Negate changes the vector in place, so the gravity setting is cloned first
                    // to leave the project's value unchanged. The reversed vector is passed to
                    // both elevation helpers.
                    gravity.Negate();
                    // The origin is only a default; it is used only by elevation loads, which
                    // replace it below.
                    Point3D elevAxis = new Point3D(0, 0, 0);
                    if (cond.LoadTypeIndex == LoadConditions.LoadType.elevation)
                    {
                        ElevationLoad eload = cond.Load as ElevationLoad;
                        // elevAxis is the reference point of the elevation load. Each vertex's
                        // magnitude is later computed relative to it along the reversed gravity
                        // direction.
                        elevAxis = LoadGeometryNode.getMaximumElevationPtOnLoadPoints(gravity, eload.Points);
                    }

                    // loadPointsDict maps each user load point to its magnitude. bcinterp starts
                    // empty and gets those points only for face loads, the only case that calls
                    // it.
                    Dictionary<Point3D, double> loadPointsDict = new Dictionary<Point3D, double>();
                    BCInterpolator bcinterp = new BCInterpolator();

                    // If non-uniform load, calculate interpolated loads on load points; used later for filling in vertices that didn't have loads assigned to them
                    if (cond.Load is NonUniformLoad)
                    {
                        ObservableCollection<LoadPoint> loadpts = new ObservableCollection<LoadPoint>();
                        // An empty collection is left when the load is a NonUniformLoad but the
                        // type index is neither non_uniform nor elevation. In that case
                        // loadPointsDict stays empty.
                        if (cond.LoadTypeIndex == LoadConditions.LoadType.non_uniform)
                        {
                            loadpts = (cond.Load as NonUniformLoad).Points;
                        }
                        else if(cond.LoadTypeIndex == LoadConditions.LoadType.elevation)
                        {
                            ElevationLoad eload = cond.Load as ElevationLoad;
                            elevAxis = LoadGeometryNode.getMaximumElevationPtOnLoadPoints(gravity, eload.Points);
                            loadpts = eload.Points;
                        }
                        
                        foreach (LoadPoint lp in loadpts)
                        {
                            // Where two load points compare equal, the first magnitude is kept and
                            // the later one is dropped.
                            if (!loadPointsDict.ContainsKey(lp.Point))
                                loadPointsDict.Add(lp.Point, lp.Magnitude);
                        }
                        
                        // Edge and vertex loads never interpolate, so only faces need an
                        // interpolator built from these points.
                        if (gn.AppliedOn == EntityLevel.Face)
                        {
                            bcinterp = new BCInterpolator(loadPointsDict);
                        }
                        
                    }

                    // The applied entity level picks which helper supplies geometry and which text
                    // buffer receives the lines.
                    switch (gn.AppliedOn)
                    {
                        case EntityLevel.Face:
                            // pts, tri and normals are parallel lists with one entry per face
                            // piece. Index tid selects the same face in all three.
                            if (getFaceGeometryAndNormals(gn, out pts, out tri, out normals))
                            {
                                if (tri.Count() > 0)
                                {
                                    // numfaceforces counts face pieces. Each piece then gets its
                                    // own numtriangles line and one line per triangle.
                                    faceCount += tri.Count();
                                    for (int tid = 0; tid < tri.Count(); ++tid)
                                    {
                                        faceforce_string2.Append("\t\tnumtriangles: " + tri[tid].Count() + "\n");
                                        // One direction per face piece comes from the face's
                                        // normal and the condition. Every triangle of that face
                                        // uses it.
                                        Vector3D head_dir = LoadGeometryNode.getLoadDirection(cond, normals[tid], true);

                                        for (int i = 0; i < tri[tid].Count(); ++i)
                                        {
                                            // Mesh points are shifted by GlobalOffset so they
                                            // match the keys of pts_idx.
                                            Point3D p1 = pts[tid][tri[tid][i].V1] + project.GeomGraph.GlobalOffset;
                                            Point3D p2 = pts[tid][tri[tid][i].V2] + project.GeomGraph.GlobalOffset;
                                            Point3D p3 = pts[tid][tri[tid][i].V3] + project.GeomGraph.GlobalOffset;
                                            // A triangle with any corner missing from pts_idx
                                            // writes no line at all.
                                            if (pts_idx.ContainsKey(p1) && pts_idx.ContainsKey(p2) && pts_idx.ContainsKey(p3))
                                            {
                                                // pts_idx holds 0-based positions; the output
                                                // numbers vertices from 1. A point at position 0 is
                                                // written as 1.
                                                int v1 = pts_idx[p1] + 1;
                                                int v2 = pts_idx[p2] + 1;
                                                int v3 = pts_idx[p3] + 1;
                                                List<Point3D> temp = new List<Point3D> { p1, p2, p3 };
                                                List<int> tempI = new List<int> { v1, v2, v3 };

                                                // Each line reads like "3 vertices: [4,9,7]  m1:
                                                // x,y,z m2: x,y,z m3: x,y,z stage2: 0 design: 1",
                                                // with one vector per corner in the same order as
                                                // the vertex numbers.
                                                faceforce_string2.Append("\t\t\t" + (i + 1) + " vertices: [" + tempI[0] + "," + tempI[1] + "," + tempI[2] + "] ");
                                                double xload = 0.0; double yload = 0.0; double zload = 0.0;

                                                // Write out load values based on load type (uniform, non-uniform, elevation)
                                                switch (cond.LoadTypeIndex)
                                                {
                                                    // A uniform load gives all three corners the same
                                                    // vector. For example, magnitude 10 with direction
                                                    // (0,0,-1) writes 0,0,-10 for m1, m2 and m3.
                                                    case LoadConditions.LoadType.uniform:
                                                        UniformLoad uload = cond.Load as UniformLoad;
                                                        // For applied to faces, the number of load values is n_triangles * 3; so loop over these values
                                                        for (int j = 0; j < tempI.Count(); ++j)               
                                                        {
                                                            // Calculate x and y projected load values
                                                            xload = uload.Magnitude * head_dir.X;
                                                            yload = uload.Magnitude * head_dir.Y;
                                                            zload = uload.Magnitude * head_dir.Z;
                                                            faceforce_string2.Append(" m" + (j + 1) + ": " + xload + "," + yload + "," + zload);
                                                        }
                                                        break;
                                                    // Each corner tries the stored interpolated value
                                                    // first, then TIN interpolation over the load
                                                    // points. A corner found in neither writes 0,0,0.
                                                    case LoadConditions.LoadType.non_uniform:
                                                        NonUniformLoad nuload = cond.Load as NonUniformLoad; 
                                                        for (int j = 0; j < tempI.Count(); ++j)
                                                        {
                                                            //* Check if load point exists in non-uniform load dictionary
                                                            Point3D pt = temp[j] - project.GeomGraph.GlobalOffset;
                                                            // The values are reset per corner so a corner
                                                            // without a load does not repeat the previous
                                                            // corner's vector.
                                                            xload = 0.0; yload = 0.0; zload = 0.0;
                                                            double loadVal = 0.0;
                                                            if (pts_load_dict.ContainsKey(pt))
                                                            // Projected value of the load based on the direction normal
                                                            {
                                                                loadVal = pts_load_dict[pt];
                                                                xload = loadVal * head_dir.X;
                                                                yload = loadVal * head_dir.Y;
                                                                zload = loadVal * head_dir.Z;
                                                            }
                                                            else if (bcinterp.Interpolate_TINTriangulation(pt, out loadVal))
                                                            {
                                                                // Interpolate_TINTriangulation returns false when it
                                                                // cannot produce a value. The zero vector set above
                                                                // is then written.
                                                                xload = loadVal * head_dir.X;
                                                                yload = loadVal * head_dir.Y;
                                                                zload = loadVal * head_dir.Z;
                                                            }

                                                            faceforce_string2.Append(" m" + (j + 1) + ": " + xload + "," + yload + "," + zload);
                                                        }
                                                        break;
                                                    case LoadConditions.LoadType.elevation:
                                                        // Elevation magnitude is computed separately at each
                                                        // corner, using the point without the global offset.
                                                        ElevationLoad eload = cond.Load as ElevationLoad;
                                                        for (int j = 0; j < tempI.Count(); ++j)
                                                        {
                                                            Point3D pt = temp[j] - project.GeomGraph.GlobalOffset;
                                                            double magnitude_ = LoadGeometryNode.getElevationMagnitude(eload.TopElevationMagnitude, eload.DeltaElevationPerUnitLength, gravity, elevAxis, pt);
                                                            xload = magnitude_ * head_dir.X;
                                                            yload = magnitude_ * head_dir.Y;
                                                            zload = magnitude_ * head_dir.Z;
                                                            faceforce_string2.Append(" m" + (j + 1) + ": " + xload + "," + yload + "," + zload);
                                                        }
                                                        break;
                                                }

                                                // After the vectors, each line ends with a 0/1 flag
                                                // from IsLoadExcessPP and the LoadAction enum
                                                // written as its integer value.
                                                faceforce_string2.Append(" stage2: " + (cond.IsLoadExcessPP ? 1 : 0));
                                                faceforce_string2.Append(" design: " + (int)cond.LoadAction); 
                                                faceforce_string2.Append("\n");
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case EntityLevel.Edge:
                            // pts[nid] holds the vertex list of edge piece nid, and normals[nid]
                            // holds its normal.
                            if (getEdgeGeometryAndNormals(gn, out pts, out normals))
                            {
                                if (normals.Any())
                                {
                                   
                                    // numedgeforces counts edge pieces, including pieces later
                                    // skipped because an endpoint is not in pts_idx.
                                    edgeCount += normals.Count();
                                    for (int nid = 0; nid < normals.Count(); ++nid)
                                   {
                                        Vector3D head_dir = LoadGeometryNode.getLoadDirection(cond, normals[nid], true);

                                        // Only the first two vertices of the edge entity are used
                                        // as its endpoints. Both are shifted into pts_idx
                                        // coordinates.
                                        Point3D pt1 = pts[nid][0] + project.GeomGraph.GlobalOffset;
                                        Point3D pt2 = pts[nid][1] + project.GeomGraph.GlobalOffset;

                                        if (pts_idx.ContainsKey(pt1) && pts_idx.ContainsKey(pt2))
                                        {
                                            // + 1 because DesignX uses 1-based indexing; project data uses 0-based indexing
                                            int v1 = pts_idx[pt1] + 1;
                                            int v2 = pts_idx[pt2] + 1;

                                            List<int> temp = new List<int> { v1, v2 };
                                            List<Point3D> tempPts = new List<Point3D> { pt1, pt2 };

                                            // The line layout is the same as for faces, but with
                                            // two vertex numbers and two vectors, m1 and m2.
                                            edgeforce_string2.Append("\t\t\t" + (nid + 1) + " vertices: [" + temp[0] + "," + temp[1] + "] ");
                                            double xload = 0.0; double yload = 0.0; double zload = 0.0;
                                            switch (cond.LoadTypeIndex)
                                            {
                                                // Both ends of the edge receive the same vector.
                                                case LoadConditions.LoadType.uniform:
                                                    UniformLoad uload = cond.Load as UniformLoad;
                                                    // For edges, the number of vertices is 2; so iterate over both vertices
                                                    for (int i = 0; i < temp.Count(); ++i)
                                                    {
                                                        // Calculate x and y projected load values
                                                        xload = uload.Magnitude * head_dir.X;
                                                        yload = uload.Magnitude * head_dir.Y;
                                                        zload = uload.Magnitude * head_dir.Z;
                                                        edgeforce_string2.Append(" m" + (i + 1) + ": " + xload + "," + yload + "," + zload);
                                                    }
                                                    break;
                                                case LoadConditions.LoadType.non_uniform:
                                                    Point3D ep1 = pt1; Point3D ep2 = pt2;
                                                    // Each end of the edge takes the load stored for its
                                                    // vertex, as faces and vertices do. An end with none
                                                    // takes the first or second load point's magnitude,
                                                    // so the load needs at least two points.
                                                    double edgeStart, edgeEnd;
                                                    // These lookups use the unshifted edge vertices,
                                                    // which is the coordinate frame of pts_load_dict's
                                                    // keys.
                                                    if (!pts_load_dict.TryGetValue(pts[nid][0], out edgeStart)) edgeStart = (cond.Load as NonUniformLoad).Points[0].Magnitude;
                                                    if (!pts_load_dict.TryGetValue(pts[nid][1], out edgeEnd)) edgeEnd = (cond.Load as NonUniformLoad).Points[1].Magnitude;
                                                    for (int i = 0; i < temp.Count(); ++i)
                                                    {
                                                        //* Calculate load on each vertex for an edge that has two endpoints. Use ratio to edge length
                                                        Point3D currentPoint = tempPts[i];
                                                        double loadVal;
                                                        // When the endpoints nearly coincide, both ends take
                                                        // edgeStart. This avoids dividing by a near-zero
                                                        // length below.
                                                        if (ep2.DistanceTo(ep1) < 1.490116119385e-08)
                                                        {
                                                            loadVal = edgeStart;
                                                        }
                                                        else
                                                        {
                                                            // The value is a linear blend by distance from ep1.
                                                            // With edgeStart 2, edgeEnd 6 and length 4, the
                                                            // first end (distance 0) gets 2 and the second
                                                            // (distance 4) gets 2 + 4*4/4 = 6.
                                                            loadVal = edgeStart + (currentPoint.DistanceTo(ep1) * (edgeEnd - edgeStart)) / ep2.DistanceTo(ep1);
                                                        }
                                                        xload = loadVal * head_dir.X;
                                                        yload = loadVal * head_dir.Y;
                                                        zload = loadVal * head_dir.Z;
                                                        edgeforce_string2.Append(" m" + (i + 1) + ": " + xload + "," + yload + "," + zload);
                                                    }
                                                    break;
                                                case LoadConditions.LoadType.elevation:
                                                    ElevationLoad eload = cond.Load as ElevationLoad;
                                                    for (int i = 0; i < temp.Count(); ++i)
                                                    {
                                                        // The offset is removed before computing the
                                                        // elevation magnitude, matching the face case.
                                                        Point3D currentPoint = tempPts[i] - project.GeomGraph.GlobalOffset;
                                                        double magnitude_ = LoadGeometryNode.getElevationMagnitude(eload.TopElevationMagnitude, eload.DeltaElevationPerUnitLength, gravity, elevAxis, currentPoint);
                                                        xload = magnitude_ * head_dir.X;
                                                        yload = magnitude_ * head_dir.Y;
                                                        zload = magnitude_ * head_dir.Z;
                                                        edgeforce_string2.Append(" m" + (i + 1) + ": " + xload + "," + yload + "," + zload);
                                                    }
                                                    break;
                                            }

                                            edgeforce_string2.Append(" stage2: " + (cond.IsLoadExcessPP ? 1 : 0));
                                            edgeforce_string2.Append(" design: " + (int)cond.LoadAction);
                                            edgeforce_string2.Append("\n");
                                        }
                                    }
                                }
                            }
                            break;
                        case EntityLevel.Vertex:

                            List<Point3D> vtx; 

                            if (getVertexGeometryAndNormals(gn, out vtx, out normals))
                            {
                                if (normals.Any())
                                {
                                    // numpointforces counts vertex pieces, including those whose
                                    // point is not in pts_idx.
                                    vertexCount += normals.Count();
                                    for (int nid = 0; nid < normals.Count(); ++nid)
                                    {
                                        Vector3D head_dir = LoadGeometryNode.getLoadDirection(cond, normals[nid], true);

                                        // The point is shifted for the pts_idx lookup. The
                                        // unshifted vtx[nid] is kept for load lookups.
                                        Point3D pt = vtx[nid] + project.GeomGraph.GlobalOffset;
                                        if (pts_idx.ContainsKey(pt))
                                        {
                                            int v = pts_idx[pt] + 1;
                                            vertexforce_string2.Append("\t\t\t" + (nid + 1) + " vertices: [" + v + "] ");

                                            double xload = 0.0; double yload = 0.0; double zload = 0.0;
                                            switch (cond.LoadTypeIndex)
                                            {
                                                case LoadConditions.LoadType.uniform:
                                                    UniformLoad uload = cond.Load as UniformLoad;
                                                    xload = uload.Magnitude * head_dir.X;
                                                    yload = uload.Magnitude * head_dir.Y;
                                                    zload = uload.Magnitude * head_dir.Z;
                                                    // A vertex load writes a single vector, m1.
                                                    vertexforce_string2.Append(" m1: " + xload + "," + yload + "," + zload);
                                                    break;
                                                case LoadConditions.LoadType.non_uniform:
                                                    NonUniformLoad nuload = cond.Load as NonUniformLoad;
                                                    xload = 0.0; yload = 0.0; zload = 0.0;
                                                    // A vertex has no interpolation fallback. If it is
                                                    // missing from the stored values, 0,0,0 is written.
                                                    if (pts_load_dict.ContainsKey(vtx[nid]))
                                                    {
                                                        xload = pts_load_dict[vtx[nid]] * head_dir.X;
                                                        yload = pts_load_dict[vtx[nid]] * head_dir.Y;
                                                        zload = pts_load_dict[vtx[nid]] * head_dir.Z;
                                                    }
                                                    vertexforce_string2.Append(" m1: " + xload + "," + yload + "," + zload);
                                                    break;
                                                case LoadConditions.LoadType.elevation:
                                                    ElevationLoad eload = cond.Load as ElevationLoad;
                                                    if (eload == null || pt == null)
                                                        continue;
                                                    Point3D p = pt - project.GeomGraph.GlobalOffset;
                                                    // p is the unshifted point, so elevation uses the
                                                    // same frame as faces and edges.
                                                    double magnitude_ = LoadGeometryNode.getElevationMagnitude(eload.TopElevationMagnitude, eload.DeltaElevationPerUnitLength, gravity, elevAxis, p);
                                                    xload = magnitude_ * head_dir.X;
                                                    yload = magnitude_ * head_dir.Y;
                                                    zload = magnitude_ * head_dir.Z;
                                                    vertexforce_string2.Append(" m1: " + xload + "," + yload + "," + zload);
                                                    break;
                                            }

                                            // The trailer matches the face and edge lines: the
                                            // excess flag, then the design action as an integer.
                                            vertexforce_string2.Append(" stage2: " + (cond.IsLoadExcessPP ? 1 : 0));
                                            vertexforce_string2.Append(" design: " + (int)cond.LoadAction);
                                            vertexforce_string2.Append("\n");

                                        }
                                    }
                                }
                            };
                            
                            break;
                        default:
                            break;
                    }
                }
            }

            // When no load produced an entity piece, no forces header is written. Only the blank
            // line below appears.
            if (faceCount > 0 || edgeCount > 0 || vertexCount > 0)
            {
                fw.WriteLine(forces_string);
                if (faceCount > 0)
                {
                    // The header line carries the final count, for example "\tnumfaceforces: 2".
                    fw.WriteLine(faceforce_string.ToString() + faceCount);
                    // The body already ends with "\n", and WriteLine adds another, so a blank line
                    // follows each block.
                    fw.WriteLine(faceforce_string2);
                }
                if (edgeCount > 0)
                {
                    fw.WriteLine(edgeforce_string.ToString() + edgeCount);
                    fw.WriteLine(edgeforce_string2);
                }
                if (vertexCount > 0)
                {
                    fw.WriteLine(vertexforce_string.ToString() + vertexCount);
                    fw.WriteLine(vertexforce_string2);
                }
            }

            // This separating line is written in every case, even when the section is empty.
            fw.WriteLine();
            return;
        }

        /// <summary>
        /// Collects, for each face piece of an end node, the mesh vertices, the triangles indexing
        /// into those vertices, and one normal. The three lists are kept index-aligned for
        /// write_forces.
        /// </summary>
        private bool getFaceGeometryAndNormals(BoundaryApplicationGeometryNode gn, out List<List<Point3D>> pts, out List<List<IndexTriangle>> tri, out List<Vector3D> normals)
        {
            pts = new List<List<Point3D>>();
            tri = new List<List<IndexTriangle>>();
            normals = new List<Vector3D>();

            // Only end nodes yield geometry. Otherwise the caller gets false and empty lists and
            // writes nothing for the node.
            if (!gn.IsEndNode())
                return false;

            // SubEntityPieceIdx holds indices into the parent applicator's piece list. This
            // requires the parent to be a PropertyApplicatorNode.
            List<EntityPiece> sePieces = (gn.ParentOperation as PropertyApplicatorNode).SubEntityPieces;

            foreach (int i in gn.SubEntityPieceIdx)
            {
                EntityPiece se = sePieces[i];
                // Pieces at other levels are skipped, so a node that mixes levels contributes only
                // its faces here.
                if (se.EntityLevel == EntityLevel.Face)
                {
                    // A face that yields no mesh is skipped entirely, so no entry is added to pts,
                    // tri or normals for it.
                    Mesh mesh = Geometer.ConvertToMesh(se.Entity);
                    if (mesh != null)
                    {
                        List<Point3D> tempP = new List<Point3D>();
                        // The vertices and triangles are copied into plain lists, so write_forces
                        // indexes them as pts[tid][V1] and tri[tid][i].
                        foreach (Point3D p in mesh.Vertices)
                        {
                            tempP.Add(p);
                        }

                        List<IndexTriangle> tempTri = new List<IndexTriangle>();
                        foreach (IndexTriangle t in mesh.Triangles)
                        {
                            tempTri.Add(t);
                        }

                        pts.Add(tempP);
                        tri.Add(tempTri);
                        // A single normal per face piece is recorded. Every triangle of that face
                        // is loaded along the direction derived from it.
                        normals.Add(se.GetNormal());
                    }
                }
            }

            // Both lists are appended together inside the same branch, so the comparison holds
            // whenever the loop completes.
            return tri.Count == normals.Count;
        }

        /// <summary>
        /// Gathers the vertex list and normal of each edge piece, keeping pts and normals
        /// index-aligned. write_forces reads the first two vertices of each entry as the edge's
        /// endpoints.
        /// </summary>
        private bool getEdgeGeometryAndNormals(BoundaryApplicationGeometryNode gn, out List<List<Point3D>> pts, out List<Vector3D> normals)
        {
            normals = new List<Vector3D>();
            pts = new List<List<Point3D>>();

            List<EntityPiece> sePieces = (gn.ParentOperation as PropertyApplicatorNode).SubEntityPieces;            

            foreach (int i in gn.SubEntityPieceIdx)
            {
                EntityPiece se = sePieces[i];
                // Pieces without an entity or vertex array are skipped, so they add no entry and
                // do not count toward numedgeforces.
                if (se.EntityLevel == EntityLevel.Edge && se.Entity != null && se.Entity.Vertices != null)
                {
                    List<Point3D> tempP = new List<Point3D>();
                    foreach (Point3D p in se.Entity.Vertices)
                    {
                        tempP.Add(p);
                    }

                    pts.Add(tempP);
                    normals.Add(se.GetNormal());
                }
            }

            // This always returns true. The caller relies on normals.Any() to decide whether the
            // node produced anything.
            return true;
        }

        /// <summary>
        /// Gathers one point and one normal per vertex piece, index-aligned, for point loads in
        /// write_forces.
        /// </summary>
        private bool getVertexGeometryAndNormals(BoundaryApplicationGeometryNode gn, out List<Point3D> pts, out List<Vector3D> normals)
        {
            normals = new List<Vector3D>();
            pts = new List<Point3D>();

            List<EntityPiece> sePieces = (gn.ParentOperation as PropertyApplicatorNode).SubEntityPieces;

            foreach (int i in gn.SubEntityPieceIdx)
            {
                EntityPiece se = sePieces[i];
                if (se.EntityLevel == EntityLevel.Vertex && se.Entity != null && se.Entity.Vertices != null)
                {
                    // Only the first vertex of the piece's entity is taken as the load point.
                    pts.Add(se.Entity.Vertices[0]);
                    normals.Add(se.GetNormal());
                }
            }

            return true;
        }
    }
}
