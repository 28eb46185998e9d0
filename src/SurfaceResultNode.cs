/*
 * Builds an inset volume from a grid of surface result columns and uses it to cut the project's
 * geology volumes. getInsetMesh walks the active columns, evens out the heights of shared corners
 * through UnifyBottomPoints, and emits bottom, side and top faces. Each vertex carries two
 * heights: one for display and one pushed outward for cutting. buildInsetEntities stores that
 * model and derives the cutting mesh, a cleaned display model and the uncut "empty" volumes from
 * it. The ExternalCuts getter runs the boolean cuts lazily on a cache miss and stores the result
 * in the project's cache, keyed by analysis method and, in multi-modal mode, by mode index.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Point3D = devDept.Geometry.Point3D;
using System.Drawing;
using EntityOperators;
using RFC;
using CM2Util;

namespace Slide3
{
    /// <summary>
    /// A geometry node for one analysis result. ResultId is cast to Results.AnalysisMethod to key
    /// the project cache, and MMO_Index picks the mode entry in multi-modal runs.
    /// </summary>
    public class SurfaceResultNode : GeometryNode
    {
        private PropertyData _resultProperty;
        public static int GLOBAL_MIN_All_RESULT_ID = -2;
        public int ResultId { get; set; }
        public int MMO_Index { get; set; }

        /// <summary>
        /// Stores the result identity only. initializeLater goes straight to the base constructor,
        /// and no inset geometry is built here, so buildInsetEntities has to be called separately.
        /// </summary>
        public SurfaceResultNode(string uid, string name, string group_name, int result_id, int mmo_index, Entity origEnt, Entity cleanEnt, CAD3DGraph graph, 
            bool initializeLater) : 
            base(uid, name, origEnt, cleanEnt, null, graph, false, initializeLater)
        {
            Role = CAD3DGraph.RESULT_ROLE;
            GroupName = group_name;
            ResultId = result_id;
            MMO_Index = mmo_index;
            FileLabel = "SurfaceResultNode";
        }

        /// <summary>
        /// _external_cuts holds the geology pieces left after subtracting the inset;
        /// _external_empty_cuts holds the same cuttable volumes uncut, as meshes.
        /// </summary>
        private List<InsetEntityData> _external_cuts;
        private List<InsetEntityData> _external_empty_cuts;

        /// <summary>
        /// Describes the inset volume.
        /// </summary>
        private InsetMeshModal _stampMeshModel;

        /// <summary>
        /// Cleaned copy of _stampMeshModel with remapped vertex indices, set by
        /// BuildStampMeshFromModal.
        /// </summary>
        private InsetMeshModal _stampMesh;

        // Cutting mesh built from the inset mesh modal
        private Mesh _stampMesh_cut;

        public override bool getShouldUseViewForExport()
        {
            return true;
        }


        public override string GetGroupRole()
        {
            return GroupName;
        }
        public string GroupName { get; set; }

        [WriteToOutput(WriteToOutput.AttributeOption.MaterialId)]
        public PropertyData resultProperty
        {
            get { return _resultProperty; }
            set
            {
                // Notification fires only when the new value differs by !=, and it is raised under
                // the name AppliedProperty rather than this property's own name, so listeners must
                // watch for that name.
                if (value != _resultProperty)
                {
                    _resultProperty = value;
                    RaisePropertyChanged("AppliedProperty");

                }

            }
        }

        public List<InsetEntityData> ExternalCuts
        {
            // Reading this can run the full boolean cut on a cache miss. With no GeomGraph, or a
            // staged project that is not a SlideProject, it just returns the current field.
            get
            {
                // Cut results are cached in the project per analysis method, and per mode when multi-modal

                if (GeomGraph != null && GeomGraph.StagedProject is SlideProject proj)
                {
                    // ResultId is reinterpreted as an analysis method enum value to key the
                    // caches.
                    Results.AnalysisMethod key = (Results.AnalysisMethod)(ResultId);
                    if (! proj.SurfOptions.pswrm_is_multi_modal)
                    {
                        // Both caches must hold the key. If only one does, the cut is recomputed
                        // and both entries are overwritten.
                        if (proj.CachedResults.CutEntities.ContainsKey(key) && 
                            proj.CachedResults.StampMeshes.ContainsKey(key))
                        {
                            _external_cuts = proj.CachedResults.CutEntities[key];
                        }
                        else
                        {
                            string error;
                            // Recomputes into _external_cuts. If the cutting mesh is null or
                            // empty, the field keeps its previous value, and that value is what
                            // gets cached.
                            PerformInsetCuts();

                            proj.CachedResults.CutEntities[key] = _external_cuts;
                            proj.CachedResults.StampMeshes[key] = _stampMeshModel;

                            // ExternalCuts here re-enters this getter, which now finds both
                            // entries just stored and returns them without recomputing.
                            proj.CachedResults.WriteInsetCuts(key, StampMeshModel, ExternalCuts, out error);
                        }
                    }
                    else if (proj.SurfOptions.pswrm_is_multi_modal)
                    {
                        // With no global minimum multi-modal results, nothing is looked up or
                        // computed and the current field is returned as it is.
                        if (proj.CachedResults.GlobalMinResultsMM.Any())
                        {
                            // Each method key holds one entry per mode index, in whatever
                            // order the modes are computed.
                            if (proj.CachedResults.CutEntitiesMMO.ContainsKey(key) && 
                                proj.CachedResults.CutEntitiesMMO[key].ContainsKey(MMO_Index) &&
                                proj.CachedResults.StampMeshesMMO.ContainsKey(key) && 
                                proj.CachedResults.StampMeshesMMO[key].ContainsKey(MMO_Index))
                            {
                                _external_cuts = proj.CachedResults.CutEntitiesMMO[key][MMO_Index];
                            }
                            else
                            {
                                string error;

                                PerformInsetCuts();

                                // The inner per-mode dictionaries are created on first use for
                                // each method key.
                                if (!proj.CachedResults.CutEntitiesMMO.ContainsKey(key))
                                {
                                    proj.CachedResults.CutEntitiesMMO[key] = new Dictionary<int, List<InsetEntityData>>();
                                }
                                if (!proj.CachedResults.StampMeshesMMO.ContainsKey(key))
                                {
                                    proj.CachedResults.StampMeshesMMO[key] = new Dictionary<int, InsetMeshModal>();
                                }

                                proj.CachedResults.CutEntitiesMMO[key][MMO_Index] = _external_cuts;
                                proj.CachedResults.StampMeshesMMO[key][MMO_Index] = _stampMeshModel;

                                // As above, ExternalCuts re-enters the getter and hits the entries
                                // just stored; MMO_Index is passed so each mode's cuts are written
                                // separately.
                                proj.CachedResults.WriteInsetCuts(key, StampMeshModel, ExternalCuts, out error, MMO_Index);
                            }
                        }
                    }
                }
                return _external_cuts;
            }

            set
            {
                // Assigning here bypasses the project cache. A later get whose key is already
                // cached replaces this value with the cached list.
                _external_cuts = value;
            }
        }

        public List<InsetEntityData> ExternalEmptyCuts
        {
            get { return _external_empty_cuts; }
            set
            {
                _external_empty_cuts = value;
            }
        }

        /// <summary>
        /// Raw model from getInsetMesh. BuildStampCutFromModal and BuildStampMeshFromModal read it
        /// and fail if it is null.
        /// </summary>
        public InsetMeshModal StampMeshModel
        {
            get { return _stampMeshModel; }
            set
            {
                _stampMeshModel = value;
            }
        }

        public InsetMeshModal StampMesh
        {
            get { return _stampMesh; }
            set { _stampMesh = value; }
        }

        /// <summary>
        /// Read-only, and replaced each time BuildStampCutFromModal runs.
        /// </summary>
        public Mesh StampMeshCut
        {
            get { return _stampMesh_cut; }
        }

        /// <summary>
        /// Static and independent of node state. The fourth InsetPoint3D argument is the height
        /// that GetStampCutFromModal later reads as AltZ for the cutting mesh. results.Ent must be
        /// a Mesh with at least one vertex, since a failed cast gives null and Max or Min on an
        /// empty sequence throws.
        /// </summary>
        public static InsetMeshModal getInsetMesh(SurfaceResults results, IEnumerable<MaterialData> usedProps, bool includeBottom, bool includeSides, bool includeTop)
        {
            Mesh smesh = results.Ent as Mesh;

            List<InsetPoint3D> stampVerts = new List<InsetPoint3D>();
            List<InsetColourTriangle> stampTris = new List<InsetColourTriangle>();
            List<Point3D> outline = new List<Point3D>();

            // iv is the index the next vertex will receive; after every block below it equals
            // stampVerts.Count.
            int iv = stampVerts.Count;

            var colInfo = results.ColumnInfo;

            // An empty grid gives zero rows and columns, so the loops add nothing and an empty
            // model is returned.
            int numCols = colInfo.FirstOrDefault()?.Count() ?? 0; //total structure we deal with is a uniform 2d structure (2d jagged grid);
            int numRows = colInfo.Count(); // continuous grid structure with no holes or jagged write-outs;
            // Example: minZ 100 and maxZ 300 give buff 2 and a flat cutting top plane at 302.
            double maxZ = smesh.Vertices.Max(pts => pts.Z);
            double minZ = smesh.Vertices.Min(pts => pts.Z);
            double maxSurfPlusBuff = maxZ + ((maxZ - minZ) * 0.01); // inset top placed 1% of maxZ - minZ above maxZ
            double buff = ((maxZ - minZ) * 0.01); // inset bottom placed 1% of maxZ - minZ lower

            double numCalcd = 0;

            for (int x = 0; x < numRows; x++)
            {
                for (int y = 0; y < numCols; y++)
                {
                    ColumnInfo checkedColumn = colInfo[x][y]; // check to see if our column is active;
                    // c is the solid colour and is always gray. materialColor stays red unless the
                    // column's base block id selects an entry of usedProps.
                    Color c = Color.Gray;
                    Color materialColor = Color.Red;
                    // Any failure here, such as an id beyond the end of usedProps, is swallowed
                    // and leaves the red default.
                    try
                    {
                        int baseid = checkedColumn.base_blockid;
                        if(baseid != -1){
                            materialColor = ColourManagement.ConvertColour(usedProps.ElementAt(baseid).Colour);
                        }
                    }
                    catch(Exception)
                    {

                    }
                    // Inactive columns add no geometry at all.
                    if (checkedColumn.m_isActive)
                    {
                        // curVertH marks where this column's bottom ring starts. The side walls
                        // index curVertH + 1 to + 4, which are the bottom ring only when
                        // includeBottom added it.
                        int curVertH = iv;

                        // Each flag is true when the neighbour on that side is off the grid or
                        // inactive, meaning the edge is exposed and needs a wall. topRight and
                        // bottomLeft look along y; bottomRight and topLeft look along x.
                        bool topRight = ((y + 1 == numCols || !colInfo[x][y + 1].m_isActive));
                        bool bottomRight = (x + 1 == numRows || !colInfo[x + 1][y].m_isActive);
                        bool bottomLeft = (y == 0 || !colInfo[x][y - 1].m_isActive);
                        bool topLeft = (x == 0 || !colInfo[x - 1][y].m_isActive);
                        // A column with no active neighbour on any of its four sides is skipped,
                        // so an isolated single column produces nothing.
                        if (topRight && bottomRight && bottomLeft && topLeft) { continue; }

                        ColumnCorners[] amplifiedCorners;
                        // The corners come back as copies, with shared corner heights lowered to
                        // agree with the neighbouring columns.
                        UnifyBottomPoints(colInfo, x, y, out amplifiedCorners);

                        if (includeBottom)
                        {
                            // Corner 0 is the fan's shared vertex and corners 1 to 4 form the
                            // ring. The bottom sits at Zbase for display and buff lower for
                            // cutting.
                            for (int k = 0; k <= 4; k++)
                            {
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[k].X, amplifiedCorners[k].Y, amplifiedCorners[k].Zbase, amplifiedCorners[k].Zbase - buff));
                            }
                            for (int k = 0; k < 4; k++)
                            {
                                // Four triangles fan around the first vertex, and k == 3 wraps
                                // back to ring vertex 1. With iv = 0 they are (0,1,2), (0,2,3),
                                // (0,3,4) and (0,4,1).
                                stampTris.Add(new InsetColourTriangle(iv, iv + k + 1, iv + (k == 3 ? 1 : k + 2), c, materialColor));
                            }
                            iv += 5;
                        }

                        if (includeSides)
                        {
                            // Each exposed edge gets a wall: two new vertices at Zsurf, whose
                            // cutting height is the flat top plane, joined to the matching bottom
                            // ring edge by two triangles. The edge's surface endpoints are also
                            // added to the outline. Example with iv at 0 and only topRight
                            // exposed: the bottom uses 0 to 4, the wall adds 5 and 6 with
                            // triangles (3,4,6) and (6,5,3), and iv becomes 7.
                            if (topRight)
                            {
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[3].X, amplifiedCorners[3].Y, amplifiedCorners[3].Zsurf, maxSurfPlusBuff));
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[4].X, amplifiedCorners[4].Y, amplifiedCorners[4].Zsurf, maxSurfPlusBuff));
                                stampTris.Add(new InsetColourTriangle(curVertH + 3, curVertH + 4, iv + 1, c, materialColor));
                                stampTris.Add(new InsetColourTriangle(iv + 1, iv, curVertH + 3, c, materialColor));
                                iv += 2;
                                outline.Add(new Point3D(amplifiedCorners[3].X, amplifiedCorners[3].Y, amplifiedCorners[3].Zsurf));
                                outline.Add(new Point3D(amplifiedCorners[4].X, amplifiedCorners[4].Y, amplifiedCorners[4].Zsurf));
                            }
                            // The edges map to ring corners as follows: topRight 3-4, topLeft 1-4,
                            // bottomLeft 1-2, bottomRight 2-3.
                            if (topLeft)
                            {
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[1].X, amplifiedCorners[1].Y, amplifiedCorners[1].Zsurf, maxSurfPlusBuff));
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[4].X, amplifiedCorners[4].Y, amplifiedCorners[4].Zsurf, maxSurfPlusBuff));
                                stampTris.Add(new InsetColourTriangle(curVertH + 4, curVertH + 1, iv, c, materialColor));
                                stampTris.Add(new InsetColourTriangle(iv, iv + 1, curVertH + 4, c, materialColor));
                                iv += 2;
                                outline.Add(new Point3D(amplifiedCorners[1].X, amplifiedCorners[1].Y, amplifiedCorners[1].Zsurf));
                                outline.Add(new Point3D(amplifiedCorners[4].X, amplifiedCorners[4].Y, amplifiedCorners[4].Zsurf));
                            }
                            if (bottomLeft)
                            {
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[1].X, amplifiedCorners[1].Y, amplifiedCorners[1].Zsurf, maxSurfPlusBuff));
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[2].X, amplifiedCorners[2].Y, amplifiedCorners[2].Zsurf, maxSurfPlusBuff));
                                stampTris.Add(new InsetColourTriangle(curVertH + 1, curVertH + 2, iv + 1, c, materialColor));
                                stampTris.Add(new InsetColourTriangle(iv + 1, iv, curVertH + 1, c, materialColor));
                                iv += 2;
                                outline.Add(new Point3D(amplifiedCorners[1].X, amplifiedCorners[1].Y, amplifiedCorners[1].Zsurf));
                                outline.Add(new Point3D(amplifiedCorners[2].X, amplifiedCorners[2].Y, amplifiedCorners[2].Zsurf));
                            }
                            if (bottomRight)
                            {
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[2].X, amplifiedCorners[2].Y, amplifiedCorners[2].Zsurf, maxSurfPlusBuff));
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[3].X, amplifiedCorners[3].Y, amplifiedCorners[3].Zsurf, maxSurfPlusBuff));
                                stampTris.Add(new InsetColourTriangle(curVertH + 2, curVertH + 3, iv + 1, c, materialColor));
                                stampTris.Add(new InsetColourTriangle(iv + 1, iv, curVertH + 2, c, materialColor));
                                iv += 2;
                                outline.Add(new Point3D(amplifiedCorners[2].X, amplifiedCorners[2].Y, amplifiedCorners[2].Zsurf));
                                outline.Add(new Point3D(amplifiedCorners[3].X, amplifiedCorners[3].Y, amplifiedCorners[3].Zsurf));
                            }
                        }

                        // The top fan mirrors the bottom at Zsurf. Every cutting height is on the
                        // flat plane above the highest surface, so the cutter reaches past the
                        // surface.
                        if (includeTop)
                        {
                            for (int k = 0; k <= 4; k++)
                            {
                                stampVerts.Add(new InsetPoint3D(amplifiedCorners[k].X, amplifiedCorners[k].Y, amplifiedCorners[k].Zsurf, maxSurfPlusBuff));
                            }
                            for (int k = 0; k < 4; k++)
                            {
                                stampTris.Add(new InsetColourTriangle(iv, iv + k + 1, iv + (k == 3 ? 1 : k + 2), c, materialColor));
                            }
                            iv += 5;
                        }
                    }
                    numCalcd++;
                }
            }

            // The outline can hold the same point several times, once for each wall that touches
            // it.
            return new InsetMeshModal(stampVerts, stampTris, outline);
        }

        /// <summary>
        /// Order matters here: the model must be stored before the two builders read
        /// StampMeshModel. The boolean cuts are not run here; they happen lazily in the
        /// ExternalCuts getter, using the cutting mesh built here.
        /// </summary>
        public void buildInsetEntities(SurfaceResults results, IEnumerable<MaterialData> usedProps)
        {
            // This mesh is replaced again inside BuildStampCutFromModal.
            _stampMesh_cut = new Mesh();
            _stampMeshModel = getInsetMesh(results, usedProps, includeBottom: true, includeSides: true, includeTop: true);

            BuildStampCutFromModal();
            BuildStampMeshFromModal();
            PerformEmptyCuts();
        }

        /// <summary>
        /// Copies the five corners of the column at (x, y) and lowers the shared corners
        /// to the lowest base and surface heights of the active neighbouring columns.
        /// </summary>
        /// <param name="grid">grid of result columns</param>
        /// <param name="x">row index of the column</param>
        /// <param name="y">column index of the column</param>
        /// <param name="corners">the unified corners</param>
        public static void UnifyBottomPoints(List<List<ColumnInfo>> grid, int x, int y, out ColumnCorners[] corners)
        {
            // numCols is taken from row x, so the neighbour checks assume every row has the same
            // length.
            int numCols = grid[x].Count();
            int numRows = grid.Count();
            ColumnCorners[] leftColumn_InRow = null;
            ColumnCorners[] currColumn_InRow = null;
            ColumnCorners[] rightColumn_InRow = null;
            ColumnCorners[] leftColumn_InCol = null;
            ColumnCorners[] rightColumn_InCol = null;
            ColumnCorners[] leftColumn_negInRow = null;
            ColumnCorners[] currColumn_negInRow = null;
            ColumnCorners[] rightColumn_negInRow = null;

            // Lpp
            bool hasLppColumn = y + 1 < numCols && x > 0 && grid[x - 1][y + 1].m_isActive;
            // The flags cover all eight surrounding cells. Each is false off the grid or when that
            // cell is inactive, and the grid is indexed only for true flags.
            bool hasCurrColumn = y + 1 < numCols && grid[x][y + 1].m_isActive;
            // Rpp
            bool hasRppColumn = y + 1 < numCols && x + 1 < numRows && grid[x + 1][y + 1].m_isActive;
            bool hasPosRow = x > 0 && grid[x - 1][y].m_isActive;
            bool hasPosCol = x + 1 < numRows && grid[x + 1][y].m_isActive;
            // Lnn
            bool hasLnnColumn = y > 0 && x > 0 && grid[x - 1][y - 1].m_isActive;
            // Cnn
            bool hasCnnColumn = y > 0 && grid[x][y - 1].m_isActive;
            // Rnn
            bool hasRnnColumn = y > 0 && x + 1 < numRows && grid[x + 1][y - 1].m_isActive;

            if (hasLppColumn)
            {
                leftColumn_InRow = grid[x - 1][y + 1].corners;
            }
            if (hasCurrColumn)
            {
                currColumn_InRow = grid[x][y + 1].corners;
            }
            if (hasRppColumn)
            {
                rightColumn_InRow = grid[x + 1][y + 1].corners;
            }
            if (hasPosRow)
            {
                leftColumn_InCol = grid[x - 1][y].corners;
            }
            if (hasPosCol)
            {
                rightColumn_InCol = grid[x + 1][y].corners;
            }
            if (hasLnnColumn)
            {
                leftColumn_negInRow = grid[x - 1][y - 1].corners;
            }
            if (hasCnnColumn)
            {
                currColumn_negInRow = grid[x][y - 1].corners;
            }
            if (hasRnnColumn)
            {
                rightColumn_negInRow = grid[x + 1][y - 1].corners;
            }

            // Corners are copied field by field, so lowering heights never changes the grid's own
            // corners. Neighbours are read from the grid's original corners, not from their
            // unified copies, so the result does not depend on the order in which columns are
            // visited.
            corners = grid[x][y].corners.Select(c => new ColumnCorners { active = c.active, X = c.X, Y = c.Y, Zbase = c.Zbase,
                Zsurf = c.Zsurf, Zwater = c.Zwater, Zwater_drawdown = c.Zwater_drawdown }).ToArray();

            // Corner 4 is shared with [x-1][y+1] (its corner 2), [x][y+1] (corner 1) and [x-1][y]
            // (corner 3), and takes the minimum Zbase and Zsurf among the active ones. Example:
            // own Zbase 10, corner 1 of [x][y+1] at 8 and corner 3 of [x-1][y] at 9 give 8.
            if (hasLppColumn)
            {
                corners[4].Zbase = Math.Min(corners[4].Zbase, leftColumn_InRow[2].Zbase);
                corners[4].Zsurf = Math.Min(corners[4].Zsurf, leftColumn_InRow[2].Zsurf);
            }
            if (hasCurrColumn)
            {
                corners[4].Zbase = Math.Min(corners[4].Zbase, currColumn_InRow[1].Zbase);
                corners[4].Zsurf = Math.Min(corners[4].Zsurf, currColumn_InRow[1].Zsurf);
            }
            if (hasPosRow)
            {
                corners[4].Zbase = Math.Min(corners[4].Zbase, leftColumn_InCol[3].Zbase);
                corners[4].Zsurf = Math.Min(corners[4].Zsurf, leftColumn_InCol[3].Zsurf);
            }
            // Corner 3 is shared with [x+1][y+1] corner 1, [x][y+1] corner 2 and [x+1][y] corner
            // 4.
            if (hasRppColumn)
            {
                corners[3].Zbase = Math.Min(corners[3].Zbase, rightColumn_InRow[1].Zbase);
                corners[3].Zsurf = Math.Min(corners[3].Zsurf, rightColumn_InRow[1].Zsurf);
            }
            if (hasCurrColumn)
            {
                corners[3].Zbase = Math.Min(corners[3].Zbase, currColumn_InRow[2].Zbase);
                corners[3].Zsurf = Math.Min(corners[3].Zsurf, currColumn_InRow[2].Zsurf);
            }
            if (hasPosCol)
            {
                corners[3].Zbase = Math.Min(corners[3].Zbase, rightColumn_InCol[4].Zbase);
                corners[3].Zsurf = Math.Min(corners[3].Zsurf, rightColumn_InCol[4].Zsurf);
            }
            // Corner 1 is shared with [x-1][y-1] corner 3, [x-1][y] corner 2 and [x][y-1] corner
            // 4.
            if (hasLnnColumn)
            {
                corners[1].Zbase = Math.Min(corners[1].Zbase, leftColumn_negInRow[3].Zbase);
                corners[1].Zsurf = Math.Min(corners[1].Zsurf, leftColumn_negInRow[3].Zsurf);
            }
            if (hasPosRow)
            {
                corners[1].Zbase = Math.Min(corners[1].Zbase, leftColumn_InCol[2].Zbase);
                corners[1].Zsurf = Math.Min(corners[1].Zsurf, leftColumn_InCol[2].Zsurf);
            }
            if (hasCnnColumn)
            {
                corners[1].Zbase = Math.Min(corners[1].Zbase, currColumn_negInRow[4].Zbase);
                corners[1].Zsurf = Math.Min(corners[1].Zsurf, currColumn_negInRow[4].Zsurf);
            }
            // Corner 2 is shared with [x+1][y-1] corner 4, [x+1][y] corner 1 and [x][y-1] corner
            // 3. Each active column around a point takes the minimum over the others with the same
            // mapping, so they all end with the same heights there. Corner 0, X, Y and the water
            // values stay as copied.
            if (hasRnnColumn)
            {
                corners[2].Zbase = Math.Min(corners[2].Zbase, rightColumn_negInRow[4].Zbase);
                corners[2].Zsurf = Math.Min(corners[2].Zsurf, rightColumn_negInRow[4].Zsurf);
            }
            if (hasPosCol)
            {
                corners[2].Zbase = Math.Min(corners[2].Zbase, rightColumn_InCol[1].Zbase);
                corners[2].Zsurf = Math.Min(corners[2].Zsurf, rightColumn_InCol[1].Zsurf);
            }
            if (hasCnnColumn)
            {
                corners[2].Zbase = Math.Min(corners[2].Zbase, currColumn_negInRow[3].Zbase);
                corners[2].Zsurf = Math.Min(corners[2].Zsurf, currColumn_negInRow[3].Zsurf);
            }
        }

        /// <summary>
        /// Perform cuts using boolean operations that leave the inset cut only, and external cuts where the the internal inset is "the difference" between the inner cutter and outer cuttable.
        /// </summary>
        public void PerformInsetCuts()
        {
            // Does nothing when there is no cutting mesh or it has no vertices, and leaves
            // _external_cuts as it was.
            if (_stampMesh_cut != null && 0 != _stampMesh_cut.Vertices.Count())
            {
                List<InsetEntityData> stampCuts;

                CutInsets(_stampMesh_cut, out stampCuts);

                _external_cuts = stampCuts;
            }
        }

        /// <summary>
        /// builds inset volume conformance
        /// </summary>
        /// <param name="stampMesh_cut">the cutting mesh</param>
        /// <param name="externalCuts">the cut geology volumes</param>
        private void CutInsets(Mesh stampMesh_cut, out List<InsetEntityData> externalCuts)
        {
            // Each node is handled as its own parallel task. Results collect in a ConcurrentBag,
            // so their order is not fixed from run to run.
            List<GeometryNode> insetableVols = GetRelatedInsetCuttableNodes();

            ConcurrentBag<InsetEntityData> InsetEntitiesCut = new ConcurrentBag<InsetEntityData>();
            
            Parallel.ForEach(insetableVols, e =>
            {
                // Only nodes with role Geology are cut here, whereas CutEmpty keeps every cuttable
                // node.
                if (e.Role != "Geology")
                {
                    return;
                }

                // Each iteration builds its own cutter solid from the shared mesh.
                Solid stampCut = stampMesh_cut.ConvertToSolid().Clone() as Solid;
                stampCut.Regen(0);

                Solid extCleanCut = null;

                // This is an exact runtime type comparison: only entities that are exactly Mesh or
                // Solid are cut, and anything else, subclasses included, is skipped.
                if (typeof(Mesh) == e.CleanEntity.GetType())
                {
                    extCleanCut = (e.CleanEntity.Clone() as Mesh).ConvertToSolid();
                }
                else if (typeof(Solid) == e.CleanEntity.GetType())
                {
                    extCleanCut = e.CleanEntity.Clone() as Solid;
                }

                if (extCleanCut == null)
                {
                    return;
                }
                // Subtracts the inset volume from the geology volume, leaving the part that lies
                // outside the inset.
                Solid[] solidsCut = Solid.Difference(extCleanCut, stampCut);

                // CM2 based logic, used when the solid difference fails
                if (solidsCut == null)
                {
                    var clnCut = extCleanCut.ConvertToMesh();
                    var stmpCut = stampCut.ConvertToMesh();
                    // The fallback works on meshes; a null result leaves solidsCut null.
                    List<Mesh> cutSolid = CM2Util.Boolean.Difference(clnCut, stmpCut);

                    if (cutSolid != null)
                    {
                        solidsCut = cutSolid.ConvertAll<Solid>(x => x.ConvertToSolid()).ToArray();
                    }
                }

                /*
                    When the volume to be separated is geometrically disjointed, the cut produces multiple objects;
                    each of them becomes its own inset entity.
                */
                if (solidsCut != null)
                {
                    // A non-null but empty array adds nothing for this node.
                    foreach (Solid solidCut in solidsCut)
                    {
                        Mesh meshCut = solidCut.ConvertToMesh();

                        Color colour = Color.Gray;
                        InsetEntityData ied = new InsetEntityData(meshCut, colour, e);

                        // The colour comes from the property applied in the first stage when it is
                        // a MaterialData or ExcavationMaterial, and is gray otherwise. The colour
                        // given to the constructor is then replaced.
                        Stage stage = (Stage)GeomGraph.StagedProject.Stages[0];

                        if (e.AppliedProperties[stage] is MaterialData || e.AppliedProperties[stage] is ExcavationMaterial) {
                            var cc = e.AppliedProperties[stage].Colour;
                            colour = Color.FromArgb((int)cc.A, (int)cc.R, (int)cc.G, (int)cc.B);
                        }

                        ied.Colour = colour;
                        InsetEntitiesCut.Add(ied);
                    }
                }
                else
                {
                    Color colour = Color.Gray;

                    Stage stage = (Stage)GeomGraph.StagedProject.Stages[0];
                    // If both booleans fail, the whole uncut volume is kept as one entry, still a
                    // Solid rather than a Mesh.
                    InsetEntityData ied = new InsetEntityData(extCleanCut, colour, e);
                    if (e.AppliedProperties[stage] is MaterialData || e.AppliedProperties[stage] is ExcavationMaterial)
                    {
                        var cc = e.AppliedProperties[stage].Colour;
                        colour = Color.FromArgb((int)cc.A, (int)cc.R, (int)cc.G, (int)cc.B);
                    }
                    ied.Colour = colour;
                    InsetEntitiesCut.Add(ied);
                }

            });
            externalCuts = new List<InsetEntityData>(InsetEntitiesCut);
        }

        /// <summary>
        /// Collects the uncut cuttable volumes into the empty cuts.
        /// </summary>
        public void PerformEmptyCuts()
        {
            // Unlike PerformInsetCuts, this always replaces _external_empty_cuts, even with an
            // empty list.
            CutEmpty(out _external_empty_cuts);
        }

        /// <summary>
        /// Collects the clean entities of the cuttable volumes as meshes, coloured by their first stage material.
        /// </summary>
        /// <param name="externalCuts">the collected volumes</param>
        private void CutEmpty(out List<InsetEntityData> externalCuts)
        {
            List<GeometryNode> insetableVols = GetRelatedInsetCuttableNodes();

            ConcurrentBag<InsetEntityData> InsetEntitiesCut = new ConcurrentBag<InsetEntityData>();

            // Runs sequentially and uses is checks, so subclasses of Mesh and Solid are accepted
            // and every entry ends up as a Mesh.
            foreach (GeometryNode e in insetableVols)
            {
                Entity extCleanCut = null;

                if (e.CleanEntity is Mesh)
                {
                    extCleanCut = (e.CleanEntity.Clone() as Mesh);
                }
                else if (e.CleanEntity is Solid)
                {
                    extCleanCut = (e.CleanEntity.Clone() as Solid).ConvertToMesh();
                }

                // Nodes whose clean entity is neither a Mesh nor a Solid are left out.
                if (extCleanCut != null)
                {
                    Color colour = Color.Gray;

                    Stage stage = (Stage)GeomGraph.StagedProject.Stages[0];
                    InsetEntityData ied = new InsetEntityData(extCleanCut, colour, e);
                    if (e.AppliedProperties[stage] is MaterialData || e.AppliedProperties[stage] is ExcavationMaterial)
                    {
                        var cc = e.AppliedProperties[stage].Colour;
                        colour = Color.FromArgb((int)cc.A, (int)cc.R, (int)cc.G, (int)cc.B);
                    }
                    ied.Colour = colour;
                    InsetEntitiesCut.Add(ied);
                }
            }
            externalCuts = new List<InsetEntityData>(InsetEntitiesCut);
        }

        /// <summary>
        /// Get the resulting vertices and triangles from an inset mesh mold
        /// </summary>
        private void GetStampCutFromModal(List<InsetPoint3D> verts, List<InsetColourTriangle> tris,
            out List<Point3D> cut_pts, out List<IndexTriangle> cut_tris)
        {
            cut_pts = new List<Point3D>(verts.Count());
            foreach (InsetPoint3D vert in verts)
            {
                // Uses AltZ, so the cutting mesh has its bottom buff lower and its top on the flat
                // plane, reaching past the display geometry.
                cut_pts.Add(new Point3D(vert.X, vert.Y, vert.AltZ));
            }

            cut_tris = new List<IndexTriangle>(tris.Count());
            foreach (InsetColourTriangle tri in tris)
            {
                // Indices are copied unchanged, so they stay aligned with cut_pts; the colours are
                // dropped.
                cut_tris.Add(new IndexTriangle(tri.V1, tri.V2, tri.V3));
            }
        }

        ///<summary>
        /// sets _stampMesh_cut which is an entity mesh, by running GetStampCutFromModal(points, triangles, cut_points, cut_triangles)
        ///</summary>
        public void BuildStampCutFromModal()
        {
            // Replaces any earlier cutting mesh on each call. The mesh takes the vertex and
            // triangle lists returned by Utility.CleanTriangles.
            _stampMesh_cut = new Mesh();
            IList<InsetColourTriangle> reColoredTris = StampMeshModel.Tris;
            IList<InsetPoint3D> verts = StampMeshModel.Verts;
            List<Point3D> cut_pts;
            List<IndexTriangle> cut_tris;

            GetStampCutFromModal(verts.ToList(), reColoredTris.ToList(), out cut_pts, out cut_tris);
            Utility.CleanTriangles(cut_tris, cut_pts, out List<IndexTriangle> triangles, out List<Point3D> vertices);

            _stampMesh_cut.Vertices = vertices.ToArray();

            _stampMesh_cut.Triangles = triangles.ToArray();
        }

        /// <summary>
        /// Performs a clean for our inset meshModal
        /// </summary>
        public void BuildStampMeshFromModal()
        {
            IList<InsetColourTriangle> reColoredTris = StampMeshModel.Tris;
            IList<InsetPoint3D> verts = StampMeshModel.Verts;
            List<Point3D> outline = StampMeshModel.InsetOutline;

            List<IndexTriangle> triangles;
            List<Point3D> vertices;
            int[] simpleArray;
            // simpleArray is used below to map each original vertex index to its index in the
            // cleaned vertex list.
            Utility.CleanTriangles(reColoredTris.ToList().Cast<IndexTriangle>().ToList(), verts.ToList().Select(x => new Point3D(x.X, x.Y, x.Z)).ToList(),
                out triangles, out vertices, out simpleArray);

            List<InsetColourTriangle> newTris = new List<InsetColourTriangle>(triangles.Count());
            // Starts from the cleaned positions with AltZ 0. Every slot a triangle refers to is
            // then overwritten with the original InsetPoint3D, which restores its cutting height.
            List<InsetPoint3D> newPts = vertices.Select(x => new InsetPoint3D(x.X, x.Y, x.Z, 0)).ToList();

            // Walks the original triangles, not the cleaned list, remapping indices and keeping
            // each triangle's colours. If two original vertices map to one index, the one written
            // last wins.
            for (int i = 0; i < reColoredTris.Count(); i++)
            {
                var unchangedTriangle = reColoredTris[i];

                var cleanTriangle = new InsetColourTriangle();

                int v1 = unchangedTriangle.V1;
                int v2 = unchangedTriangle.V2;
                int v3 = unchangedTriangle.V3;
                cleanTriangle.V1 = simpleArray[v1];
                cleanTriangle.V2 = simpleArray[v2];
                cleanTriangle.V3 = simpleArray[v3];

                newPts[cleanTriangle.V1] = verts[v1];
                newPts[cleanTriangle.V2] = verts[v2];
                newPts[cleanTriangle.V3] = verts[v3];

                Color sc = unchangedTriangle.SolidColor;
                Color matc = unchangedTriangle.MaterialColor;

                newTris.Add(new InsetColourTriangle(cleanTriangle.V1, cleanTriangle.V2, cleanTriangle.V3, sc, matc));
            }

            // Duplicates are removed using the equality defined by InsetColourTriangle and
            // InsetPoint3D.
            var distinctTris = newTris.Distinct();
            var distinctPoints = newPts.Distinct();
            _stampMesh = new InsetMeshModal(distinctPoints.ToList(), distinctTris.ToList(), outline);
        }

        public List<GeometryNode> GetRelatedInsetCuttableNodes()
        {
            // The cast throws if the graph returns anything but a List<GeometryNode>, and First
            // throws if the project has no stages. RemoveAll then changes the returned list in
            // place.
            List<GeometryNode> insetableVols = (List<GeometryNode>)(GeomGraph.getExternalVolumeLeaves());
            Stage stage1 = GeomGraph.StagedProject.Stages.First();
            // Drops construction role nodes and nodes whose first stage material is named "No
            // Material".
            insetableVols.RemoveAll(gn => gn.Role == CAD3DGraph.CONSTRUCTION_ROLE || gn.AppliedProperties[stage1].Name == "No Material");
            return insetableVols;
        }
    }
}
