/*
 * Defines a primitive geometry node that draws a NURBS control-point grid as straight segments,
 * together with the multi-path entity that holds them. The static builder treats the data's points
 * as a square grid stored row by row and links each point to its right and lower neighbours. Its
 * result becomes the node's original entity. Each node keeps the last applied
 * NurbControlPointGridData alongside the staged properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;


namespace Slide3
{
    public class NurbControlPointGridNode : PrimitiveGeomNode, ISpecialPrimitiveGeomNode
    {
        public bool aux_reuse = false;
        /// <summary>
        /// This constructor takes ready-made entities and applies the data to every stage.
        /// </summary>
        public NurbControlPointGridNode(NurbControlPointGridData data, string uid, string name, Entity origEnt, Entity cleanEnt, CAD3DGraph graph) :
            base(uid, name, origEnt, cleanEnt, graph, false, true)
        {
            Role = CAD3DGraph.NURB_CONTROL_POINT_GRID_ROLE;
            FileLabel = "NurbCPGrid";
            applied_property = data;
            ApplyPropertyForAllStages(data);
        }

        /// <summary>
        /// Builds the entity from the data inside the base call, so with no points the base
        /// receives a null original entity.
        /// </summary>
        public NurbControlPointGridNode(string uid, string name, NurbControlPointGridData data, CAD3DGraph graph, bool initializeLater) :
            base(uid, name, getNewNurbGridEntity(data), null, graph, false, initializeLater)
        {
            Role = CAD3DGraph.NURB_CONTROL_POINT_GRID_ROLE;
            FileLabel = "NurbCPGrid";
            applied_property = data;
            ApplyPropertyForAllStages(data);
        }

        public string GroupRole
        {
            get
            {
                return CAD3DGraph.SURFACE_GROUP_NAME;
            }
        }

        /// <summary>
        /// Grid nodes are grouped with surfaces.
        /// </summary>
        public override string GetGroupRole()
        {
            return GroupRole;
        }

        NurbControlPointGridData _applied_property;
        public NurbControlPointGridData applied_property
        {
            get { return _applied_property; }
            set { _applied_property = value; }
        }

        /// <summary>
        /// Records the data as the current property before delegating. A property of another type
        /// is stored as null.
        /// </summary>
        public override void ApplyProperty(Stage s, PropertyData p)
        {
            applied_property = p as NurbControlPointGridData;
            base.ApplyProperty(s, p);
        }

        /// <summary>
        /// The side length is the square root of the point count, rounded down. For 9 points the
        /// grid is 3×3 and point (row r, column c) sits at index r*3+c. For 10 points it is still
        /// 3×3, so index 9 is ignored. Zero points return null, and a single point gives an entity
        /// with no segments.
        /// </summary>
        public static NurbControlPointGridEntity getNewNurbGridEntity(NurbControlPointGridData props)
        {
            List<LinearPath> linPaths = new List<LinearPath>();

            NurbControlPointGridData data = (NurbControlPointGridData)props;

            if (data.points.Count == 0)
            {
                return null;
            }

            int ptsPerRow = (int)Math.Sqrt(data.points.Count);
            int rows = ptsPerRow;

            // Column i pairs with column i-1. Starting at 1 keeps every index inside the grid.
            for (int i = 1; i < ptsPerRow; i++)
            {
                LinearPath horizontal = new LinearPath(2);
                horizontal.Vertices = new Point3D[] { data.points[i-1].point, data.points[i].point};
                linPaths.Add(horizontal);

                // For a 3×3 grid, the case i=1, j=1 adds segments 0–3, 3–4 and 1–4. Over all
                // passes the method adds 12 segments, which is 2·n·(n−1).
                for (int j = 1; j < rows; j++)
                {
                    // The left column's vertical segments are added once per row, during the first
                    // column pass only, so none is duplicated.
                    if (i == 1)
                    {
                        LinearPath vertical = new LinearPath(2);
                        vertical.Vertices = new Point3D[] { data.points[(j - 1)*ptsPerRow].point, data.points[j * ptsPerRow].point };
                        linPaths.Add(vertical);
                    }

                    LinearPath downRight = new LinearPath(2);
                    downRight.Vertices = new Point3D[] { data.points[j * ptsPerRow + i-1].point, data.points[j * ptsPerRow + i ].point };
                    linPaths.Add(downRight);

                    LinearPath toRight = new LinearPath(2);
                    toRight.Vertices = new Point3D[] { data.points[(j - 1) * ptsPerRow + i].point, data.points[j * ptsPerRow + i].point };
                    linPaths.Add(toRight);
                }
            }
            return new NurbControlPointGridEntity(linPaths);
        }
    }

    /// <summary>
    /// Holds the grid segments as a single entity coloured by its layer.
    /// </summary>
    public class NurbControlPointGridEntity : MultiLinearPath
    {
        public readonly double MARKER_RADIUS_RELATIVE = 0.01;

        public NurbControlPointGridEntity(List<LinearPath> paths)
            : base(paths)
        {
            ColorMethod = colorMethodType.byLayer;

            // Regenerates once at construction so the new entity has its display data.
            Regen(0);
        }

        public NurbControlPointGridEntity(NurbControlPointGridEntity other) : base(other)
        {
        }

        /// <summary>
        /// Copies through the copy constructor, so clones keep this entity type.
        /// </summary>
        public override object Clone()
        {
            return new NurbControlPointGridEntity(this);
        }
    }
}
