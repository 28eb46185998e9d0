/*
 * Writes a plain-text 3D slope stability compute file from a SlideProject. SaveSlide3ComputeFile
 * opens the output, then calls initialize_used_properties, which collects the used materials and
 * anchors, gathers the leaf geometry nodes of each category, and gives every distinct vertex an
 * index in pts_idx. It then calls the section writers in a fixed order, and that order is the
 * order of the sections in the file. The writers share the open StreamWriter fw and the lists
 * built during initialization. Surface identifiers are 1-based positions in those lists, so
 * initialization must finish before anything is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RFC;
using devDept.Geometry;
using Alphaleonis.Win32.Filesystem;
using EntityOperators;
using System.Windows;
using devDept.Eyeshot.Entities;


namespace Slide3
{
    public partial class Slide3DComputeFileWriter
    {
        /// <summary>
        /// Project supplying every setting, material and geometry graph read by the writers; set
        /// once in the constructor.
        /// </summary>
        private SlideProject project;
        private string fileName;
        /// <summary>
        /// Assigned only inside the using block of SaveSlide3ComputeFile, so every write_ method
        /// depends on being called from there while the stream is open.
        /// </summary>
        private StreamWriter fw;

        private const int IDX_BEGIN = 1;


        /// <summary>
        /// Turns a flag into the literal words "yes" or "no" for fields that the file expresses as
        /// words instead of 1/0.
        /// </summary>
        private string YesNoString(bool true_for_yes)
        {
            if (true_for_yes)
                return "yes";
            else
                return "no";
        }

        /// <summary>
        /// Filled by initialize_used_properties with derived materials removed; GetSoilNumber
        /// numbers soils by 1-based position in this list.
        /// </summary>
        private List<MaterialData> usedSolidMaterials = new List<MaterialData>(); // used by both slide2 and slide3 computes
        private List<SlideBoltData> usedAnchors = new List<SlideBoltData>();

        /// <summary>
        /// Geometry-based water surfaces (leaf nodes only); their mesh vertices are registered in
        /// pts_idx.
        /// </summary>
        private List<RFC.GeometryNode> waterSurfaceNodes = new List<RFC.GeometryNode>();
        /// <summary>
        /// Water surfaces defined by location; their points come from the data applied at the first
        /// stage, not from a mesh.
        /// </summary>
        private List<RFC.GeometryNode> waterSurfacesByLocation = new List<RFC.GeometryNode>();

        private List<RFC.GeometryNode> pwpPointSetNodes = new List<RFC.GeometryNode>();

        private List<RFC.GeometryNode> anisotropicSurfaceNodes = new List<RFC.GeometryNode>();
        private List<RFC.GeometryNode> anisotropicSurfacesByLocation = new List<RFC.GeometryNode>();
        /// <summary>
        /// Anisotropic surfaces are stored in a fixed order: the geometry-based ones with a Solid
        /// or Mesh entity come first, then the by-location ones. A surface's identifier is its
        /// position in this list plus one.
        /// </summary>
        private List<RFC.GeometryNode> allAnisotropicSurfaces = new List<RFC.GeometryNode>();

        private List<RFC.GeometryNode> tensionCrackSurfaceNodes = new List<RFC.GeometryNode>();
        private List<RFC.GeometryNode> tensionCrackSurfacesByLocation = new List<RFC.GeometryNode>();
        /// <summary>
        /// Same layout as allAnisotropicSurfaces: geometry-based tension cracks first, then
        /// by-location ones, each identified by position plus one.
        /// </summary>
        private List<RFC.GeometryNode> allTensionCrackSurfaces = new List<RFC.GeometryNode>();

        private List<RFC.GeometryNode> weakLayerSurfaceNodes = new List<RFC.GeometryNode>();
        private List<RFC.GeometryNode> weakLayerSurfacesByLocation = new List<RFC.GeometryNode>();
        /// <summary>
        /// Same layout for weak layers: geometry-based entries first, then by-location entries,
        /// each identified by position plus one.
        /// </summary>
        private List<RFC.GeometryNode> allWeakLayerSurfaces = new List<RFC.GeometryNode>();

        /// <summary>
        /// Holds every user-defined leaf surface, including those whose entity is neither Solid nor
        /// Mesh. Its positions give the identifiers for this category.
        /// </summary>
        private List<RFC.GeometryNode> userDefinedSurfaceNodes = new List<RFC.GeometryNode>();

        private List<RFC.GeometryNode> slopeLimitNodes = new List<RFC.GeometryNode>();

        private List<LoadGeometryNode> loadNodes = new List<LoadGeometryNode>();

        private List<SurfaceNode> surfaceNodes = new List<SurfaceNode>();

        private List<FocusSearchGeometryNode> focusSearchRegionNodes = new List<FocusSearchGeometryNode>();

        /// <summary>
        /// Maps each distinct global-coordinate point to a zero-based index, assigned in the order
        /// points are first met. The comparer treats points that agree to 5 significant figures as
        /// equal, so near-coincident vertices share one index. Example: a mesh with vertices A, B,
        /// C followed by one with B, D gives A=0, B=1, C=2, D=3.
        /// </summary>
        private Dictionary<Point3D, int> pts_idx = new Dictionary<Point3D, int>(new Point3DComparer(5, Point3DComparer.ComparisonMethod.UseSignificantFigures));

        /// <summary>
        /// Translate the project's interpolation codes into the engine's codes; both maps are
        /// filled in the constructor. Example: 3D code 1 becomes 4, and 2D code 4 becomes 6.
        /// </summary>
        private Dictionary<int, int> map_interpolation3D_to_engine = new Dictionary<int, int>();
        private Dictionary<int, int> map_interpolation2D_to_engine = new Dictionary<int, int>();

        /// <summary>
        /// Only stores the inputs and fills the interpolation maps; the file is not created until
        /// SaveSlide3ComputeFile runs.
        /// </summary>
        public Slide3DComputeFileWriter(string file_name, SlideProject proj)
        {
            fileName = file_name;
            project = proj;

            map_interpolation3D_to_engine.Add(2, 0);
            map_interpolation3D_to_engine.Add(3, 1);
            map_interpolation3D_to_engine.Add(5, 2);
            map_interpolation3D_to_engine.Add(1, 4);
            map_interpolation3D_to_engine.Add(4, 3);

            map_interpolation2D_to_engine.Add(2, 0);
            map_interpolation2D_to_engine.Add(6, 1);
            map_interpolation2D_to_engine.Add(5, 4);
            map_interpolation2D_to_engine.Add(4, 6);
            map_interpolation2D_to_engine.Add(1, 7);
        }

        /// <summary>
        /// Does a linear search by ID and returns the 1-based position, so the third used material
        /// gives 3. An ID that is not found returns 0 for "ThisIsANoMaterialID" or "Derived
        /// Material". Any other unknown ID returns 1, the same number as the first material.
        /// Because derived materials are left out of usedSolidMaterials, their IDs normally reach
        /// the fallback checks.
        /// </summary>
        private int GetSoilNumber(string mat_id)
        {
            for (var i = 0; i < usedSolidMaterials.Count; i++)
            {
                if (usedSolidMaterials[i].ID == mat_id)
                    return i + 1;
            }
            if (mat_id == "ThisIsANoMaterialID" || mat_id == "Derived Material")
                return 0;
            return 1; // this is not good.
        }

        /// <summary>
        /// Picks the list from the node's type and returns its 1-based position. A node of a known
        /// type that is missing from its list gives IndexOf -1 + 1 = 0. A node of any other type
        /// gives -1. Numbers restart at 1 in each category, so callers must also know the category.
        /// </summary>
        private int GetGeometryNodeIdentifier(RFC.GeometryNode gn)
        {
            if (gn is AnisotropicSurfaceByLocationNode || gn is AnisotropicSurfaceGeometryNode)
                return allAnisotropicSurfaces.IndexOf(gn) + 1;
            if (gn is TensionCrackByLocationNode || gn is TensionCrackGeometryNode)
                return allTensionCrackSurfaces.IndexOf(gn) + 1;
            if (gn is WeakLayerSurfaceByLocationNode || gn is WeakLayerSurfaceGeometryNode)
                return allWeakLayerSurfaces.IndexOf(gn) + 1;
            if (gn is UserDefinedSurfaceGeometryNode)
                return userDefinedSurfaceNodes.IndexOf(gn) + 1;

            return -1;
        }
        /// <summary>
        /// Searches the anisotropic, then tension crack, then weak layer lists, and the first UID
        /// match wins. User-defined surfaces are not searched. If no UID matches, the result is -1.
        /// IndexOf returns the first occurrence, so a node listed twice always gets its earlier
        /// position.
        /// </summary>
        private int GetGeometryNodeIdentifier(string uid)
        {
            foreach (var surf in allAnisotropicSurfaces)
            {
                if (surf.UID == uid)
                    return allAnisotropicSurfaces.IndexOf(surf) + 1;
            }
            foreach (var surf in allTensionCrackSurfaces)
            {
                if (surf.UID == uid)
                    return allTensionCrackSurfaces.IndexOf(surf) + 1;
            }
            foreach (var surf in allWeakLayerSurfaces)
            {
                if (surf.UID == uid)
                    return allWeakLayerSurfaces.IndexOf(surf) + 1;
            }

            return -1;
        }

        /// <summary>
        /// Adds the multiplanar block only when settings exist and the search surface type is
        /// WEDGE; otherwise the file has no such section. The empty line before the header
        /// separates it from the previous section.
        /// </summary>
        private void write_multiplanar_settings()
        {
            if (project.MultiPlanarSettings != null && project.SurfOptions.surfaceType == SurfaceOptions.SurfaceType.WEDGE)
            {
                fw.WriteLine("");
                fw.WriteLine("multiplanar settings:");
                WriteMultiPlanarSettings(fw, project.MultiPlanarSettings);
            }
        }

        /// <summary>
        /// Writes this section on every save, whatever the settings, starting with an empty
        /// separator line.
        /// </summary>
        private void write_automatic_tension_crack_settings()
        {
            fw.WriteLine("");
            fw.WriteLine("automatic tension crack:");
            WriteAutomaticTensionCrackSettings(fw, project.AutomaticTensionCrackSettings);
        }

        /// <summary>
        /// Creates or overwrites fileName and writes every section in one pass. Each write_ call
        /// appends its section at the current position, so reordering the calls reorders the file.
        /// The using block disposes the writer even if a writer throws.
        /// </summary>
        public void SaveSlide3ComputeFile()
        {
            var slideModel = project;

            using (fw = new StreamWriter(Alphaleonis.Win32.Filesystem.File.Create(fileName)))
            {
                // Must run first, because the writers read the collected lists, the point indices
                // and the surface identifiers it builds.
                initialize_used_properties();

                write_header();
                write_materials();
                write_multiplanar_settings();
                write_material_functions();
                write_user_defined_support();
                write_anchor_props();
                write_statistics();
                write_surface_props();
                write_taper_props();
                write_user_defined_surfaces();
                write_geometry();
                write_slope_limits();
                write_focus_search();
                write_tension_crack_surfaces();
                write_automatic_tension_crack_settings();
                write_weak_layer_surfaces();
                write_anisotropic_surfaces();
                write_water_surfaces();
                write_pwp_point_sets();
                write_forces();
                write_anchor_geometry();
                write_data_output();
                write_design_standards();
                write_gen_aniso_advanced_options();

                fw.Close();
            }
        }

        /// <summary>
        /// Refreshes the used properties and collects the leaf nodes of each category. It registers
        /// vertices in pts_idx block by block, in this order: volumes, load operations, water,
        /// anisotropic, tension crack, weak layer, user-defined, loads and focus regions. Point
        /// indices follow that order, so moving a block changes every index written later.
        /// </summary>
        private void initialize_used_properties()
        {
            var local_project = project;

            // Refresh first so the used materials and anchors reflect the current model rather
            // than a stale list.
            local_project.UsedProperties.Refresh();

            // Derived materials are dropped here, which is why GetSoilNumber treats their ID
            // separately.
            usedSolidMaterials = local_project.UsedProperties.OfType<MaterialData>().Where(m => !m.isDerivedMaterial).ToList();
            usedAnchors = local_project.UsedProperties.OfType<SlideBoltData>().ToList<SlideBoltData>();

            var all_volumes = local_project.SlideModelGraph.getVolumeLeaves().ToList<GeometryNode>();

            foreach (var v in all_volumes)
            {
                // Only Solid or Mesh entities are converted to meshes; volume leaves with other
                // entity types contribute no points.
                if (v.CleanEntity is devDept.Eyeshot.Entities.Solid || v.CleanEntity is devDept.Eyeshot.Entities.Mesh)
                {
                    // A volume contributes vertices only if its role is Geology, predivided
                    // geology, one of the three slope-limit roles, or an applicable cutting-plane
                    // special layer. Any other role is skipped.
                    if (v.Role != "Geology" &&
                         v.Role != CAD3DGraph.GEOLOGY_ROLE_PREDIVIDED &&
                         v.Role != CAD3DGraph.SLOPELIMITNPSURFACE_ROLE &&
                         v.Role != CAD3DGraph.SLOPELIMITZSURFACE_ROLE &&
                         v.Role != CAD3DGraph.SLOPELIMITENTITY_ROLE &&
                         !local_project.GetApplicableCuttingPlaneSpecialLayers().Contains(v.Role))
                        continue; // do not use surface elements in parent function calls.

                    var m = Geometer.ConvertToMesh(v.CleanEntity);
                    foreach (var p in m.Vertices)
                    {
                        // The global offset is added to every registered point, so indices are
                        // keyed by global coordinates in every block below.
                        var pt = p + project.GeomGraph.GlobalOffset;
                        // Checking first keeps the index a point received when first seen. Using
                        // Count as the new value numbers points 0, 1, 2 with no gaps.
                        if (!pts_idx.ContainsKey(pt))
                            pts_idx[pt] = pts_idx.Count;
                    }
                }
            }

            var all_load = local_project.SlideModelGraph.getLoadOperationNodes();
            foreach (var load_node in all_load.ToList<CAD3DNode>())
            {
                // Nodes that are not LoadOperationNode are skipped by the failed as-cast.
                var ln = load_node as LoadOperationNode;
                if (ln != null)
                {
                    foreach (var sep in ln.SubEntityPieces)
                    {
                        if (sep.Entity != null)
                        {
                            // Uses the piece's own vertex array when it has one, and otherwise
                            // converts the entity to a mesh; null vertices are ignored in both
                            // paths.
                            if (sep.Entity.Vertices != null)
                            {
                                foreach (var p in sep.Entity.Vertices)
                                {
                                    if (p != null)
                                    {
                                        var pt = p + project.GeomGraph.GlobalOffset;
                                        if (!pts_idx.ContainsKey(pt))
                                            pts_idx[pt] = pts_idx.Count;
                                    }
                                }
                            }
                            else
                            {
                                var m = Geometer.ConvertToMesh(sep.Entity);
                                if (m != null && m.Vertices != null)
                                {
                                    foreach (var p in m.Vertices)
                                    {
                                        if (p != null)
                                        {
                                            var pt = p + project.GeomGraph.GlobalOffset;
                                            if (!pts_idx.ContainsKey(pt))
                                                pts_idx[pt] = pts_idx.Count;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Keeps only leaf water nodes, so a parent node is never written alongside its
            // children.
            waterSurfaceNodes = local_project.SlideModelGraph.WaterSurfaceNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var wsn in waterSurfaceNodes)
            {
                if (wsn.CleanEntity is devDept.Eyeshot.Entities.Solid || wsn.CleanEntity is devDept.Eyeshot.Entities.Mesh)
                {
                    var m = Geometer.ConvertToMesh(wsn.CleanEntity);
                    foreach (var p in m.Vertices)
                    {
                        var pt = p + project.GeomGraph.GlobalOffset;
                        if (!pts_idx.ContainsKey(pt))
                            pts_idx[pt] = pts_idx.Count;
                    }
                }
            }

            waterSurfacesByLocation = local_project.SlideModelGraph.WaterSurfaceByLocationNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var wsn in waterSurfacesByLocation)
            {

                var wn = (WaterSurfaceByLocationNode)wsn;
                // Points come from the data applied at the first stage only; First() throws if the
                // project has no stages.
                var wd = wn.AppliedProperties[local_project.Stages.First()] as WaterSurfaceByLocationData;
                foreach (var pt3D in wd.points)
                {
                    // Each point is rebuilt as a Point3D so the offset addition and the comparer
                    // in pts_idx apply to it as to mesh vertices.
                    var p = new Point3D(pt3D.X, pt3D.Y, pt3D.Z);
                    var pt = p + project.GeomGraph.GlobalOffset;
                    if (!pts_idx.ContainsKey(pt))
                        pts_idx[pt] = pts_idx.Count;
                }
            }
            // Point-set leaves are collected for a later section but register no points here.
            pwpPointSetNodes = local_project.SlideModelGraph.GeometryNodeEnumerator.Where(n => n is RFC.PWPPointSetNode && !n.Children.Any()).ToList<RFC.GeometryNode>();

            anisotropicSurfaceNodes = local_project.SlideModelGraph.AnisotropicSurfaceNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var asn in anisotropicSurfaceNodes)
            {
                if (asn.CleanEntity is devDept.Eyeshot.Entities.Solid || asn.CleanEntity is devDept.Eyeshot.Entities.Mesh)
                {
                    // By-location nodes are left to the next loop, so every geometry-based surface
                    // lands in allAnisotropicSurfaces before any by-location one.
                    if (!(asn is AnisotropicSurfaceByLocationNode))
                    {
                        allAnisotropicSurfaces.Add(asn);
                        var m = Geometer.ConvertToMesh(asn.CleanEntity);
                        foreach (var p in m.Vertices)
                        {
                            var pt = p + project.GeomGraph.GlobalOffset;
                            if (!pts_idx.ContainsKey(pt))
                                pts_idx[pt] = pts_idx.Count;
                        }
                    }
                }
            }

            anisotropicSurfacesByLocation = local_project.SlideModelGraph.AnisotropicSurfaceByLocationNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var aslsn in anisotropicSurfacesByLocation)
            {
                var asln = (AnisotropicSurfaceByLocationNode)aslsn;
                var asd = asln.AppliedProperties[local_project.Stages.First()] as AnisotropicSurfaceByLocationData;
                foreach (var pt3D in asd.points)
                {
                    var p = new Point3D(pt3D.X, pt3D.Y, pt3D.Z);
                    var pt = p + project.GeomGraph.GlobalOffset;
                    if (!pts_idx.ContainsKey(pt))
                        pts_idx[pt] = pts_idx.Count;
                }
                // Added after its points are registered, giving by-location surfaces the
                // identifiers that follow the geometry-based ones.
                allAnisotropicSurfaces.Add(asln);
            }

            tensionCrackSurfaceNodes = local_project.SlideModelGraph.TensionCrackNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var tcsn in tensionCrackSurfaceNodes)
            {
                if (tcsn.CleanEntity is devDept.Eyeshot.Entities.Solid || tcsn.CleanEntity is devDept.Eyeshot.Entities.Mesh)
                {
                    // As with anisotropic surfaces, by-location cracks are left to the next loop
                    // so geometry-based entries come first.
                    if (!(tcsn is TensionCrackByLocationNode))
                    {
                        allTensionCrackSurfaces.Add(tcsn);
                        var m = Geometer.ConvertToMesh(tcsn.CleanEntity);
                        foreach (var p in m.Vertices)
                        {
                            var pt = p + project.GeomGraph.GlobalOffset;
                            if (!pts_idx.ContainsKey(pt))
                                pts_idx[pt] = pts_idx.Count;
                        }
                    }
                }
            }

            tensionCrackSurfacesByLocation = local_project.SlideModelGraph.TensionCrackByLocationNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var tcslsn in tensionCrackSurfacesByLocation)
            {
                var tcsn = (TensionCrackByLocationNode)tcslsn;
                var tcd = tcsn.AppliedProperties[local_project.Stages.First()] as TensionCrackByLocationData;
                foreach (var pt3D in tcd.points)
                {
                    var p = new Point3D(pt3D.X, pt3D.Y, pt3D.Z);
                    var pt = p + project.GeomGraph.GlobalOffset;
                    if (!pts_idx.ContainsKey(pt))
                        pts_idx[pt] = pts_idx.Count;
                }
                allTensionCrackSurfaces.Add(tcsn);
            }

            weakLayerSurfaceNodes = local_project.SlideModelGraph.WeakLayerSurfaceNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var wlsn in weakLayerSurfaceNodes)
            {
                if (wlsn.CleanEntity is devDept.Eyeshot.Entities.Solid || wlsn.CleanEntity is devDept.Eyeshot.Entities.Mesh)
                {
                    // By-location weak layers are excluded here and appended to
                    // allWeakLayerSurfaces after the geometry-based ones.
                    if (!(wlsn is WeakLayerSurfaceByLocationNode))
                    {
                        allWeakLayerSurfaces.Add(wlsn);
                        var m = Geometer.ConvertToMesh(wlsn.CleanEntity);
                        foreach (var p in m.Vertices)
                        {
                            var pt = p + project.GeomGraph.GlobalOffset;
                            if (!pts_idx.ContainsKey(pt))
                                pts_idx[pt] = pts_idx.Count;
                        }
                    }
                }
            }

            weakLayerSurfacesByLocation = local_project.SlideModelGraph.WeakLayerSurfaceByLocationNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var wlslsn in weakLayerSurfacesByLocation)
            {
                var wlsn = (WeakLayerSurfaceByLocationNode)wlslsn;
                var wld = wlsn.AppliedProperties[local_project.Stages.First()] as WeakLayerSurfaceByLocationData;
                foreach (var pt3D in wld.points)
                {
                    var p = new Point3D(pt3D.X, pt3D.Y, pt3D.Z);
                    var pt = p + project.GeomGraph.GlobalOffset;
                    if (!pts_idx.ContainsKey(pt))
                        pts_idx[pt] = pts_idx.Count;
                }
                allWeakLayerSurfaces.Add(wlsn);
            }

            userDefinedSurfaceNodes = local_project.SlideModelGraph.UserDefinedSurfaceNodes.Cast<RFC.GeometryNode>().Where(w => !w.Children.Any()).ToList<RFC.GeometryNode>();

            foreach (var udsn in userDefinedSurfaceNodes)
            {
                if (udsn.CleanEntity is devDept.Eyeshot.Entities.Solid || udsn.CleanEntity is devDept.Eyeshot.Entities.Mesh)
                {
                    var m = Geometer.ConvertToMesh(udsn.CleanEntity);
                    foreach (var p in m.Vertices)
                    {
                        var pt = p + project.GeomGraph.GlobalOffset;
                        if (!pts_idx.ContainsKey(pt))
                            pts_idx[pt] = pts_idx.Count;
                    }
                }
            }

            // Only Solid load entities count, and only when face extraction succeeds and returns
            // at least one face list. The extracted zones, faces and normals are discarded; they
            // serve only as a test before registering the mesh vertices.
            loadNodes = local_project.SlideModelGraph.getLeaves(false).OfType<RFC.LoadGeometryNode>().ToList<LoadGeometryNode>();

            foreach (var ln in loadNodes)
            {
                if (ln.CleanEntity is devDept.Eyeshot.Entities.Solid)
                {
                    List<List<Point3D>> zone_lists;
                    List<List<IndexTriangle>> faceLists;
                    List<Vector3D> faceNormals;
                    if (getFaceGeometryAndNormals(ln, out zone_lists, out faceLists, out faceNormals))
                    {
                        if (faceLists.Any())
                        {
                            var m = Geometer.ConvertToMesh(ln.CleanEntity);
                            foreach (var p in m.Vertices)
                            {
                                var pt = p + project.GeomGraph.GlobalOffset;
                                if (!pts_idx.ContainsKey(pt))
                                    pts_idx[pt] = pts_idx.Count;
                            }
                        }
                    }
                }
            }

            focusSearchRegionNodes = local_project.SlideModelGraph.FocusSearchRegionNodes.Cast<FocusSearchGeometryNode>().Where(w => !w.Children.Any()).ToList<FocusSearchGeometryNode>();

            foreach (var fsn in focusSearchRegionNodes)
            {
                // Only VOLUME and SURFACE focus regions have mesh vertices to register; other
                // geometry types are collected without points.
                if (fsn.settings.geometry_type == FocusSearchSettings.GeometryType.VOLUME || fsn.settings.geometry_type == FocusSearchSettings.GeometryType.SURFACE)
                {
                    if (fsn.CleanEntity is devDept.Eyeshot.Entities.Solid || fsn.CleanEntity is devDept.Eyeshot.Entities.Mesh)
                    {
                        var m = Geometer.ConvertToMesh(fsn.CleanEntity);
                        foreach (var p in m.Vertices)
                        {
                            var pt = p + project.GeomGraph.GlobalOffset;
                            if (!pts_idx.ContainsKey(pt))
                                pts_idx[pt] = pts_idx.Count;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the minimum-surface settings and then the maximum-surface settings under one
        /// header. Booleans become 1 or 0, and numbers use their default string form.
        /// </summary>
        private void write_data_output()
        {
            var analysis = project.AnalysisSetting;

            fw.WriteLine("data output:");
            fw.WriteLine("\tmin output: " + (analysis.min_data_output.output_data ? 1 : 0));
            fw.WriteLine("\tmin only fs below: " + (analysis.min_data_output.only_FS_below ? 1 : 0));
            fw.WriteLine("\tmin fs below: " + analysis.min_data_output.FS_below);
            fw.WriteLine("\tmin only num lowest: " + (analysis.min_data_output.only_lowest ? 1 : 0));
            fw.WriteLine("\tmin num lowest: " + analysis.min_data_output.num_lowest);
            fw.WriteLine("\tmin converged only: " + (analysis.min_data_output.converged_only ? 1 : 0));
            fw.WriteLine("\tmax output: " + (analysis.max_data_output.output_data ? 1 : 0));
            fw.WriteLine("\tmax only fs below: " + (analysis.max_data_output.only_FS_below ? 1 : 0));
            fw.WriteLine("\tmax fs below: " + analysis.max_data_output.FS_below);
            fw.WriteLine("\tmax only num lowest: " + (analysis.max_data_output.only_lowest ? 1 : 0));
            fw.WriteLine("\tmax num lowest: " + analysis.max_data_output.num_lowest);
            // WriteLine adds its own line terminator after the newline character, so the section
            // ends with blank lines before whatever follows.
            fw.WriteLine("\n");
        }
    }
}
