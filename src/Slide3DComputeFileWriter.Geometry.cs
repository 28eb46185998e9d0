/*
 * Writes the geometry sections of a compute input text file through the shared writer fw: the
 * global vertex table, material cells, water surfaces, weak layers and user-defined slip surfaces.
 * Every mesh triangle is written as three 1-based indices into pts_idx, a shared map from
 * offset-applied points to zero-based vertex numbers. pts_idx must already hold every needed
 * vertex, with project.GeomGraph.GlobalOffset added, before these methods run; any missing vertex
 * makes them throw. Material and surface properties are taken for the first stage of the project,
 * read through a cast to StagedProject. The two small helpers at the end turn multiplanar data
 * into a material label and a persistence value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using RFC;
using RFC.StageFactors;
using devDept.Eyeshot;

namespace Slide3
{
  public partial class Slide3DComputeFileWriter
  {
    /// <summary>
    /// Writes one block per weak layer whose current property exists and is not suppressed: its
    /// geometry identifier, its soil number and, when its clean entity is a Solid or Mesh, its
    /// triangles as vertex indices.
    /// </summary>
    void write_weak_layer_surfaces()
    {
      // With no weak layers, nothing is written, not even the section header.
      if (allWeakLayerSurfaces.Count == 0)
        return;

      fw.WriteLine("");
      fw.WriteLine("weak layer surfaces:");
      // The count covers only layers whose current property is present and not suppressed. It has
      // to match the number of "weaklayer" entries the loop below writes.
      fw.WriteLine("\tnumweaklayers: " + allWeakLayerSurfaces.Where(item =>
      {
        WeakLayerSurfaceData props = null;
        // The property comes from whichever of the two weak-layer node types the item is; any
        // other node type leaves it null, so the item is neither counted nor written.
        if ((item as WeakLayerSurfaceGeometryNode) != null)
          props = (item as WeakLayerSurfaceGeometryNode).current_property;
        else if ((item as WeakLayerSurfaceByLocationNode) != null)
          props = (item as WeakLayerSurfaceByLocationNode).current_property;
        return props != null && props.Suppress == false;
      }).Count().ToString());

      foreach (var item in allWeakLayerSurfaces)
      {
        WeakLayerSurfaceData weak_layer_props = null;
        if ((item as WeakLayerSurfaceGeometryNode) != null)
          weak_layer_props = (item as WeakLayerSurfaceGeometryNode).current_property;
        else if ((item as WeakLayerSurfaceByLocationNode) != null)
          weak_layer_props = (item as WeakLayerSurfaceByLocationNode).current_property;


        // Same filter as the count above, so the number of written "weaklayer" entries equals
        // numweaklayers.
        if (weak_layer_props == null || weak_layer_props.Suppress == true)
          continue;

        fw.WriteLine("\t\tweaklayer: " + GetGeometryNodeIdentifier(item).ToString());

        fw.WriteLine("\t\tmatid: " + GetSoilNumber(weak_layer_props.MaterialID));

        // A layer whose entity is neither Solid nor Mesh still gets its identifier and matid
        // lines, but no numtriangles line or triangle list.
        if (item.CleanEntity is Solid || item.CleanEntity is Mesh)
        {
          // Triangle corners index into this mesh's own Vertices list, so they are mapped to
          // global numbers through pts_idx below.
          Mesh msh = Geometer.ConvertToMesh(item.CleanEntity);
          
          fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
          for (int i = 0; i < msh.Triangles.Count(); i++)
          {
            var tri = msh.Triangles[i];
            // The global offset is added before the lookup because pts_idx keys are stored in
            // offset-applied coordinates; the point must equal a stored key exactly.
            var A = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
            var B = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
            var C = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
            // Any corner missing from pts_idx aborts the whole write with an exception, since no
            // index exists to write for it.
            if (pts_idx.ContainsKey(A) == false || pts_idx.ContainsKey(B) == false || pts_idx.ContainsKey(C) == false)
            {
              throw new Exception("Error writing geometry.");
            }

            // Both the triangle number and the vertex numbers are 1-based; e.g. the first triangle
            // with corners stored at 4, 9 and 12 is written as "1  vertices: [5,10,13]".
            fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[A] + 1).ToString() + "," + (pts_idx[B] + 1).ToString() + "," + (pts_idx[C] + 1).ToString() + "]");
          }
        }
      }
      fw.WriteLine();
    }

    /// <summary>
    /// Writes nothing when automatic search is on with a non-multiplanar surface type, or when the
    /// taper generation method is used. Otherwise it writes the groups in a fixed order: spheres,
    /// ellipsoids and wedges from surface-role leaves, multiplanar leaves, then conglomerate, NURBS
    /// and general surfaces from userDefinedSurfaceNodes.
    /// </summary>
    void write_user_defined_surfaces()
    {
      if (project.SurfOptions.IsAutomaticSearching && project.SurfOptions.surfaceType != SurfaceOptions.SurfaceType.MULTIPLANAR)
      {
        // do not write
      }
      else if (project.SurfOptions.SurfaceGenerationMethod == SurfaceOptions.eSurfaceGenerationMethod.SURFACE_GEN_TAPER)
      {
        // do not write these surfaces, they are bundled with each other under the "taper" setting of the search
      }
      else
      {
        // Stages.First() throws if the project has no stages; every property lookup below uses
        // this first stage.
        var stagedProject = project as StagedProject;
        var firstStage = stagedProject.Stages.First();

        // Keeps surface-role leaves whose property for the first stage is present and is not the
        // excavated-material object.
        List<GeometryNode> composite_surfaces = project.SlideModelGraph
          .getModelLeaves()
          .Where(n => n.Role == CAD3DGraph.SURFACE_ROLE
          && ((BaseStageDictionary<PropertyData>)n.AppliedProperties).ProjectContainsStage(firstStage)
          && n.AppliedProperties[firstStage] != null
          && n.AppliedProperties[firstStage] != this.project.ExcavatedMaterialOb()).ToList();

        // Same filter as above, but for leaves with the multiplanar role.
        List<GeometryNode> multiplanar_surfaces = project.SlideModelGraph
          .getModelLeaves()
          .Where(n => n.Role == CAD3DGraph.MULTIPLANAR_ROLE
          && ((BaseStageDictionary<PropertyData>)n.AppliedProperties).ProjectContainsStage(firstStage)
          && n.AppliedProperties[firstStage] != null
          && n.AppliedProperties[firstStage] != this.project.ExcavatedMaterialOb()).ToList();

        // firstTimeSpherical is reused as a "header not yet written" flag for every group; it is
        // reset to true before each loop so each heading appears at most once and only when a
        // member is found.
        bool firstTimeSpherical = true;
        if (composite_surfaces.Count != 0 || multiplanar_surfaces.Count != 0)
        {
          fw.WriteLine("");
          firstTimeSpherical = true;
          foreach (var item in composite_surfaces)
          {
            
            SurfaceNode mysurf = item as SurfaceNode;
            if (mysurf != null)
            {
              if (mysurf.surface_props is UserDefinedSurfaceData)
              {
                // Only spheres are written here; the sphere line carries the centre shifted by the
                // global offset, the radius and the node UID.
                if ((mysurf.surface_props as UserDefinedSurfaceData)?.UDsurfType == SurfaceOptions.SurfaceType.SPHERE)
                {
                  if (firstTimeSpherical)
                  {
                    fw.WriteLine("spherical surfaces:");
                    firstTimeSpherical = false;
                  }

                  UserDefinedSphereData mydata = mysurf.surface_props as UserDefinedSphereData;
                  Point3D centerpt = mydata.Center + this.project.GeomGraph.GlobalOffset;
                  fw.WriteLine("\tx: " + centerpt.X.ToString() + " y: " + centerpt.Y.ToString() + " z: " + centerpt.Z.ToString() + " r: " + mydata.radius.ToString() + " id: " + mysurf.UID);
                }
              }
            }
          }

          fw.WriteLine("");
          firstTimeSpherical = true;
          foreach (var item in composite_surfaces)
          {
            SurfaceNode mysurf = item as SurfaceNode;
            if (mysurf != null)
            {
              if (mysurf.surface_props is UserDefinedSurfaceData)
              {
                // Second pass over the same list, picking only ellipsoids.
                if ((mysurf.surface_props as UserDefinedSurfaceData)?.UDsurfType == SurfaceOptions.SurfaceType.ELLIPSOID)
                {
                  if (firstTimeSpherical)
                  {
                    fw.WriteLine("ellipsoidal surfaces:");
                    firstTimeSpherical = false;
                  }

                  UserDefinedEllipsoidData mydata = mysurf.surface_props as UserDefinedEllipsoidData;
                  Point3D centerpt = mydata.Center + this.project.GeomGraph.GlobalOffset;
                  // The line carries three axis lengths, three angles, the symmetry angle and only
                  // the X and Y components of rotaxis.
                  fw.WriteLine("\tx: " + centerpt.X.ToString() + " y: " + centerpt.Y.ToString() + " z: " + centerpt.Z.ToString() + " r1: " + mydata.axis1.ToString() + " r2: " + mydata.axis2.ToString() + " r3: " + mydata.axis3.ToString() + " tx: " + mydata.angle1.ToString() + " ty: " + mydata.angle2.ToString() +
                  " tz: " + mydata.angle3.ToString() + " ta: " + mydata.symangle.ToString() + " ax: " + mydata.rotaxis.X.ToString() + " ay: " + mydata.rotaxis.Y.ToString() + " id: " + mysurf.UID);
                }
              }
            }
          }

          // The blank line is written only if at least one ellipsoid header was printed.
          if (firstTimeSpherical == false)
            fw.WriteLine("");
          firstTimeSpherical = true;

          foreach (var item in composite_surfaces)
          {
            SurfaceNode mysurf = item as SurfaceNode;
            if (mysurf != null)
            {
              if (mysurf.surface_props is MultiPlanarModel)
              {
                // Unlike the other groups, this heading is written again for every
                // MultiPlanarModel found, not once.
                fw.WriteLine("wedge surfaces:");

                MultiPlanarModel model = (mysurf.surface_props as MultiPlanarModel);

                // The body of each wedge block is written by WriteMultiPlanarUserDefined, followed
                // by a blank line.
                WriteMultiPlanarUserDefined(fw, model);
                fw.WriteLine();
              }
            }
          }

          fw.WriteLine();
          firstTimeSpherical = true;

          foreach (var item in multiplanar_surfaces)
          {
            MultiplanarSurfaceGeometryNode multiplanar_node = item as MultiplanarSurfaceGeometryNode;
            if (multiplanar_node != null)
            {
              // The heading is printed for the first node of this type, before its property is
              // checked, so it can appear even when no data line follows.
              if (firstTimeSpherical)
              {
                fw.WriteLine("multiplanar surfaces:");
                firstTimeSpherical = false;
              }

              Vector3D normal = new Vector3D();
              // The normal comes from the first three plane-equation coefficients of the entity
              // with the global offset applied; with no clean entity or no plane found, the zero
              // vector is written.
              Plane plane = item.CleanEntity != null ? EntityOperators.Custom.GetPlane(item.GeomGraph.ApplyGlobalOffset(item.CleanEntity, true)) : null;


              if (plane != null)
              {
                normal.X = plane.Equation.X;
                normal.Y = plane.Equation.Y;
                normal.Z = plane.Equation.Z;
              }

              // Only nodes whose applied property is MultiplanarSurfaceData produce a data line,
              // with the offset, soil number, offset-applied centre, normal and UID.
              var myprop = this.project?.SlideModelGraph?.AppliedProperty(multiplanar_node) as MultiplanarSurfaceData;
              if (myprop != null)
              {
                Point3D centerpt = item.Center + this.project.GeomGraph.GlobalOffset;
                fw.WriteLine("\toffset: " + myprop.Offset + " matid: " +
                  GetSoilNumber(myprop.MaterialID) +
                  " x: " + centerpt.X + " y: " + centerpt.Y + " z: " + centerpt.Z + " nx: " + normal.X + " ny: " + normal.Y + " nz: " + normal.Z + " id: " + item.UID);
              }
            }
          }
          fw.WriteLine("");
        }


        


        firstTimeSpherical = true;
        // Conglomerate pass: only nodes whose parameters are UserDefinedInfPlanesData with the
        // MULTIPLANAR_CONGLOMERATE type are written.
        foreach (var nn in userDefinedSurfaceNodes)
        {
          UserDefinedSurfaceGeometryNode myud = nn as UserDefinedSurfaceGeometryNode;
          if(myud!=null)
          {
            UserDefinedInfPlanesData myinfdata = myud.surface_params as UserDefinedInfPlanesData;
            if (myinfdata != null)
            {
              if (myinfdata.UDsurfType == SurfaceOptions.SurfaceType.MULTIPLANAR_CONGLOMERATE)
              {
                if (firstTimeSpherical)
                {
                  fw.WriteLine("multiplanar conglomerate surface:");
                  firstTimeSpherical = false;
                }

                fw.WriteLine("\tmp_id: " + nn.UID);
                Point3D centerpt = myinfdata.Center + this.project.GeomGraph.GlobalOffset;
                fw.WriteLine("\txc: " + centerpt.X.ToString() + " yc: " + centerpt.Y.ToString() + " zc: " + centerpt.Z.ToString());

                fw.WriteLine("\tmp_numplanes: " + myinfdata.numplanes.ToString());

                // The loop is bounded by numplanes, not by the array lengths, so planeA to planeD
                // must each hold at least numplanes entries.
                for (int ii = 0; ii < myinfdata.numplanes; ii++)
                {
                  fw.WriteLine("\tplane_A: " + myinfdata.planeA[ii].ToString() + " plane_B: " + myinfdata.planeB[ii].ToString() + " plane_C: " + myinfdata.planeC[ii].ToString() + " plane_D: " + myinfdata.planeD[ii].ToString());
                }
                fw.WriteLine("");
              }
            }
          }
        }

        firstTimeSpherical = true;
        // NURBS pass: only UserDefinedNurbsData with the NURB type is written, one key per line.
        foreach (var nn in userDefinedSurfaceNodes)
        {
          UserDefinedSurfaceGeometryNode myud = nn as UserDefinedSurfaceGeometryNode;

          if (myud != null)
          {
            UserDefinedNurbsData myinfdata = myud.surface_params as UserDefinedNurbsData;
            if (myinfdata != null)
            {
              if (myinfdata.UDsurfType == SurfaceOptions.SurfaceType.NURB)
              {
                if (firstTimeSpherical)
                {
                  fw.WriteLine("nurbs surfaces:");
                  firstTimeSpherical = false;
                }

                  fw.WriteLine("id: " + nn.UID);
                  fw.WriteLine("p: " + myinfdata.p_degree.ToString());
                  fw.WriteLine("q: " + myinfdata.q_degree.ToString());
                  fw.WriteLine("m: " + myinfdata.m_size.ToString());
                  fw.WriteLine("n: " + myinfdata.n_size.ToString());
                  Point3D rotaxis = myinfdata.OriginCenter + this.project.GeomGraph.GlobalOffset;
                  fw.WriteLine("rotation_axis_x: " + rotaxis.X + ", rotation_axis_y: " + rotaxis.Y + ", rotation_axis_z: " + rotaxis.Z);
                  Point3D centerpt = myinfdata.NetCenter + this.project.GeomGraph.GlobalOffset;
                  fw.WriteLine("centroid_x: " + centerpt.X + ", centroid_y: " + centerpt.Y + ", centroid_z: " + centerpt.Z);
                  fw.WriteLine("dipvec_x: " + myinfdata.dipvec.X + ", dipvec_y: " + myinfdata.dipvec.Y + ", dipvec_z: " + myinfdata.dipvec.Z);
                  fw.WriteLine("strikevec_x: " + myinfdata.strvec.X + ", strikevec_y: " + myinfdata.strvec.Y + ", strikevec_z: " + myinfdata.strvec.Z);
                  // Random generation and the control-point count are written as fixed values; the
                  // control net itself follows as xcn lines.
                  fw.WriteLine("randomGeneration: no");
                  fw.WriteLine("numControlPoints: 0");
                  // Knots are flagged as given only when both the u and v lists are non-empty.
                  bool hasknots = myinfdata.u_knots.Count > 0 && myinfdata.v_knots.Count > 0;
                  fw.WriteLine("knotsSpecified: " + (hasknots ? "yes" : "no"));

                  // Weights are written only when there is one per control point and at least one;
                  // e.g. 16 points with 16 weights add ", wcn:" to each line, while 16 points with
                  // 15 weights write none.
                  bool hasweights = myinfdata.cnet_weights.Count == myinfdata.cnet.Count && myinfdata.cnet_weights.Count > 0;
                  fw.WriteLine("weightsSpecified: " + (hasweights ? "yes" : "no"));

                  for (int ii = 0; ii < myinfdata.cnet.Count; ii++)
                  {
                    Point3D controlpt = myinfdata.cnet[ii] + this.project.GeomGraph.GlobalOffset;
                    fw.WriteLine("xcn: " + controlpt.X + ", ycn: " + controlpt.Y + ", zcn: " + controlpt.Z + (hasweights ? (", wcn: " + myinfdata.cnet_weights[ii]) : ""));
                  }

                  foreach (var thisknot in myinfdata.u_knots)
                  {
                    fw.WriteLine("knot_u: " + thisknot.ToString());
                  }
                  foreach (var thisknot in myinfdata.v_knots)
                  {
                    fw.WriteLine("knot_v: " + thisknot.ToString());
                  }
                
                  if (myinfdata.csurfs.Count > 0)
                  {
                    fw.WriteLine("extra_cutting_surfaces:");

                    // cutting_idx numbers the extra cutting surfaces from 0 within this NURBS
                    // surface only.
                    int cutting_idx = 0;
                    foreach (var thissurf in myinfdata.csurfs)
                    {
                      // ok, write to the file
                      fw.WriteLine("cutting_surface_local_index: " + cutting_idx.ToString());
                      fw.WriteLine("offset_t0: " + thissurf.t0_offset.ToString() + ", offset_t1: " + thissurf.t1_offset.ToString() + ", offset_curr: " + thissurf.curr_offset.ToString());

                      // numfacets drives the loop, so pt1, pt2, pt3 and normal must each have that
                      // many entries. The three points are shifted by the global offset; the
                      // normal is a direction and is written unshifted.
                      for (int ii = 0; ii < thissurf.numfacets; ii++)
                      {
                        Point3D pt1 = thissurf.pt1[ii] + this.project.GeomGraph.GlobalOffset;
                        Point3D pt2 = thissurf.pt2[ii] + this.project.GeomGraph.GlobalOffset;
                        Point3D pt3 = thissurf.pt3[ii] + this.project.GeomGraph.GlobalOffset;
                        fw.WriteLine("nx: " + thissurf.normal[ii].X + ", ny: " + thissurf.normal[ii].Y + ", nz: " + thissurf.normal[ii].Z +
                          ", x1: " + pt1.X + ", y1: " + pt1.Y + ", z1: " + pt1.Z +
                          ", x2: " + pt2.X + ", y2: " + pt2.Y + ", z2: " + pt2.Z +
                          ", x3: " + pt3.X + ", y3: " + pt3.Y + ", z3: " + pt3.Z + ", ");
                      }

                      cutting_idx++;
                    }
                  }


                  fw.WriteLine("");
              }
            }
          }
        }

        firstTimeSpherical = true;
        // General pass: any user-defined node whose parameters are neither NURBS nor
        // infinite-plane data is written as a triangle list.
        foreach (var nn in userDefinedSurfaceNodes)
        {
          UserDefinedSurfaceGeometryNode myud = nn as UserDefinedSurfaceGeometryNode;
          if (myud != null)
          {
            UserDefinedNurbsData myudata = myud.surface_params as UserDefinedNurbsData;
            UserDefinedInfPlanesData myinfdata = myud.surface_params as UserDefinedInfPlanesData;
            if (myudata == null && myinfdata == null)
            {
              if (firstTimeSpherical)
              {
                fw.WriteLine("general surfaces:");
                firstTimeSpherical = false;
              }

              fw.WriteLine("\t\tgeneralsurface: " + GetGeometryNodeIdentifier(nn).ToString());

              fw.WriteLine("\t\tid: " + nn.UID);

              // As with weak layers, a node whose entity is not a Solid or Mesh writes only its
              // identifier and UID lines.
              if (nn.CleanEntity is Solid || nn.CleanEntity is Mesh)
              {
                Mesh msh = Geometer.ConvertToMesh(nn.CleanEntity);

                fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
                for (int i = 0; i < msh.Triangles.Count(); i++)
                {
                  var tri = msh.Triangles[i];
                  var A = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
                  var B = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
                  var C = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
                  if (pts_idx.ContainsKey(A) == false || pts_idx.ContainsKey(B) == false || pts_idx.ContainsKey(C) == false)
                  {
                    throw new Exception("Error writing geometry.");
                  }

                  fw.WriteLine("\t\t\t\t" + (i + 1).ToString() + "  vertices: [" + (pts_idx[A] + 1).ToString() + "," + (pts_idx[B] + 1).ToString() + "," + (pts_idx[C] + 1).ToString() + "]");
                }
              }
            }
          }
        }

        fw.WriteLine("");
      }
    }

    /// <summary>
    /// Writes the full vertex table from pts_idx, then one cell per geology volume with its soil
    /// material and triangles as 1-based vertex indices.
    /// </summary>
    void write_geometry()
    {
      var stagedProject = project as StagedProject;
      var firstStage = stagedProject.Stages.First();

      // Cells are external volume leaves with role "Geology", a Solid or Mesh entity and a
      // first-stage property that is present and not the excavated-material object.
      List<GeometryNode> solidnodes = project.SlideModelGraph
        .getExternalVolumeLeaves()
        .Where(n => ((n.CleanEntity is Solid || n.CleanEntity is Mesh)
        && n.Role == "Geology"
        && ((BaseStageDictionary<PropertyData>)n.AppliedProperties).ProjectContainsStage(firstStage)
        && n.AppliedProperties[firstStage] != null
        && n.AppliedProperties[firstStage] != this.project.ExcavatedMaterialOb()))
        .ToList();

      fw.WriteLine();

      fw.WriteLine("vertices:");
      // Vertices are written in the dictionary's enumeration order with number value+1; the keys
      // are already offset-applied, so no offset is added here.
      foreach (KeyValuePair<Point3D, int> kvp in pts_idx)
      {
        Point3D key = kvp.Key;
        int value = kvp.Value;
        fw.WriteLine("\t" + (value + 1).ToString() + "\t x: " + key.X + "\t y: " + key.Y + "\t z: " + key.Z);
      }

      fw.WriteLine();

      fw.WriteLine("cells:");
      // The loop repeats the Solid/Mesh test of the filter, so every counted cell is written and
      // numcells matches the cell blocks.
      fw.WriteLine("\tnumcells: " + solidnodes.Count());

      for (int i = 0; i < solidnodes.Count(); i++)
      {
        GeometryNode cnode = solidnodes[i];
        if (cnode.CleanEntity is Solid || cnode.CleanEntity is Mesh)
        {
          MaterialData current = cnode.AppliedProperties[firstStage] as MaterialData;
          int myUsedMatIndex = -1;
          
          // The soil index is the position of the first usedSolidMaterials entry with the same ID,
          // plus one; e.g. a match at j = 2 writes "soil3".
          if (current != this.project.ExcavatedMaterialOb())
          {
            for (int j = 0; j < usedSolidMaterials.Count; j++)
            {
              if (usedSolidMaterials[j].ID == current.ID)
              {
                myUsedMatIndex = j;
                break;
              }
            }
          }

          // With no matching ID, myUsedMatIndex stays -1 and the cell is written as soil0, the
          // same as the excavated-material case.
          int matid = current == this.project.ExcavatedMaterialOb() ? 0 : myUsedMatIndex + 1;
          
          Mesh msh = Geometer.ConvertToMesh(cnode.CleanEntity);
          fw.WriteLine("\t\tcell: " + (i + 1).ToString());
          fw.WriteLine("\t\t\tmaterial: soil" + matid.ToString());
          fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
          for (int j = 0; j < msh.Triangles.Count(); j++)
          {
            var tri = msh.Triangles[j];
            var A = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
            var B = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
            var C = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
            if (pts_idx.ContainsKey(A) == false || pts_idx.ContainsKey(B) == false || pts_idx.ContainsKey(C) == false)
            {
              throw new Exception("Error writing geometry.");
            }

            fw.WriteLine("\t\t\t\t" + (j + 1).ToString() + "  vertices: [" + (pts_idx[A] + 1).ToString() + "," + (pts_idx[B] + 1).ToString() + "," + (pts_idx[C] + 1).ToString() + "]");
          }
        }
      }
      fw.WriteLine();

    }

    /// <summary>
    /// Writes the header and numwater even when there are no water surfaces, then one block per
    /// Solid or Mesh node with its water type and triangles.
    /// </summary>
    void write_water_surfaces()
    {
      fw.WriteLine("");
      fw.WriteLine("water surfaces:");

      // numwater counts every node, while only Solid or Mesh nodes write a block; the block number
      // is the node's 1-based position in the list, so numbers can skip.
      fw.WriteLine("\tnumwater: " + waterSurfaceNodes.Count().ToString());

      for (int i = 0; i < waterSurfaceNodes.Count(); i++)
      {
        GeometryNode cnode = waterSurfaceNodes[i];
        if (cnode.CleanEntity is Solid || cnode.CleanEntity is Mesh)
        {
          
          string role_sub_type = string.Empty;
          // role_sub_type stays empty for node types other than the two handled here.
          if (cnode as WaterSurfaceByLocationNode!=null)
          {
            role_sub_type = ((WaterSurfaceData)(cnode as WaterSurfaceByLocationNode).current_property).role_sub_type;
          }
          else if (cnode is WaterSurfaceGeometryNode)
          {
            role_sub_type = (cnode as WaterSurfaceGeometryNode).current_property.role_sub_type;
          }
          // Water table maps to 0, piezometric surface to 1, and any other value, empty included,
          // to 2.
          int water_type = role_sub_type == CAD3DGraph.WATERTABLE_ROLE ? 0 : (role_sub_type == CAD3DGraph.PIEZOSURFACE_ROLE ? 1 : 2);

          Mesh msh = Geometer.ConvertToMesh(cnode.CleanEntity);
          fw.WriteLine("\t\twater: " + (i + 1).ToString());
          fw.WriteLine("\t\t\ttype: " + water_type.ToString());
          fw.WriteLine("\t\t\tnumtriangles: " + msh.Triangles.Count().ToString());
          for (int j = 0; j < msh.Triangles.Count(); j++)
          {
            var tri = msh.Triangles[j];
            var A = msh.Vertices[tri.V1] + project.GeomGraph.GlobalOffset;
            var B = msh.Vertices[tri.V2] + project.GeomGraph.GlobalOffset;
            var C = msh.Vertices[tri.V3] + project.GeomGraph.GlobalOffset;
            if (pts_idx.ContainsKey(A) == false || pts_idx.ContainsKey(B) == false || pts_idx.ContainsKey(C) == false)
            {
              throw new Exception("Error writing geometry.");
            }

            fw.WriteLine("\t\t\t\t" + (j + 1).ToString() + "  vertices: [" + (pts_idx[A] + 1).ToString() + "," + (pts_idx[B] + 1).ToString() + "," + (pts_idx[C] + 1).ToString() + "]");
          }
        }
      }
      fw.WriteLine();
    }
    /// <summary>
    /// Returns the material ID, or the fixed label "Derived Material" when the unit's material is
    /// derived.
    /// </summary>
    string unit_name(MultiPlanarUnit unit)
    {
      string matname = unit.material.ID;
      if (unit.material.isDerivedMaterial)
      {
        matname = "Derived Material";
      }
      return matname;
    }
    /// <summary>
    /// Returns -1.0 when maximum persistence is not enabled, otherwise the model's max_persistence
    /// value.
    /// </summary>
    double convert_persistence(MultiPlanarModel model)
    {
      if (model.is_max_persistence == false)
        return -1.0;
      else
      {
        return model.max_persistence;
      }
    }

  }
}
