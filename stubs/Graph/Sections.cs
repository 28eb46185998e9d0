// Stand-in for the outside library namespace RFC (cross sections: section data, section nodes, the planar section exporter base): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Data of one or more cross sections.</summary>
    public partial class SectionData : PropertyData
    {
        public const string SECTION_DATA_STRING = "Section Data";

        public SectionData()
            : base(SECTION_DATA_STRING)
        {
        }

        public SectionData(string parentID)
            : this()
        {
            ParentID = parentID;
        }

        /// <summary>ID of the multi-section this section belongs to, if any.</summary>
        public string ParentID { get; set; }

        /// <summary>True when other describes the same section.</summary>
        public virtual bool CheckEquivalent(SectionData other)
        {
            return other != null && other.GetType() == GetType() && other.Name == Name && other.ParentID == ParentID;
        }

        public override void copyProperties(PropertyData other)
        {
            base.copyProperties(other);
            SectionData o = other as SectionData;
            if (o != null)
            {
                ParentID = o.ParentID;
            }
        }

        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            xPropertyData.Item("ParentID", ParentID ?? "");
            return xPropertyData;
        }

        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xPropertyData, xDoc);
            string parentID = xPropertyData.Item("ParentID", "");
            ParentID = parentID == "" ? null : parentID;
        }
    }

    /// <summary>One vertical section: position (U, V), elevation Z and strike in degrees.</summary>
    public partial class SingleSectionData : SectionData
    {
        public SingleSectionData()
        {
        }

        public SingleSectionData(string parentID)
            : base(parentID)
        {
        }

        public double U { get; set; }
        public double V { get; set; }
        public double Z { get; set; }
        public double Strike { get; set; }

        public override bool CheckEquivalent(SectionData other)
        {
            SingleSectionData o = other as SingleSectionData;
            return base.CheckEquivalent(other) && o != null && o.U == U && o.V == V && o.Z == Z && o.Strike == Strike;
        }

        public override void copyProperties(PropertyData other)
        {
            base.copyProperties(other);
            SingleSectionData o = other as SingleSectionData;
            if (o != null)
            {
                U = o.U;
                V = o.V;
                Z = o.Z;
                Strike = o.Strike;
            }
        }

        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            xPropertyData.Item("U", U);
            xPropertyData.Item("V", V);
            xPropertyData.Item("Z", Z);
            xPropertyData.Item("Strike", Strike);
            return xPropertyData;
        }

        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xPropertyData, xDoc);
            U = xPropertyData.Item("U", U);
            V = xPropertyData.Item("V", V);
            Z = xPropertyData.Item("Z", Z);
            Strike = xPropertyData.Item("Strike", Strike);
        }
    }

    /// <summary>A set of sections made together; each child is a single section.</summary>
    public partial class MultiSectionData : SectionData
    {
        public MultiSectionData()
        {
            Sections = new List<SingleSectionData>();
        }

        public List<SingleSectionData> Sections { get; private set; }

        /// <summary>A new, empty child section.</summary>
        protected virtual SingleSectionData InstantiateSectionChild()
        {
            return new SingleSectionData(ID);
        }

        /// <summary>The base values, then each child section under "Sections".</summary>
        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            XObjectElement xSections = new XObjectElement("Sections", Sections.GetType());
            foreach (SingleSectionData s in Sections)
            {
                xSections.Add(s.toXML(new XObjectElement("Section", s.GetType()), xDoc));
            }
            xPropertyData.Add(xSections);
            return xPropertyData;
        }

        /// <summary>The base values, then the child sections, each made by InstantiateSectionChild.</summary>
        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xPropertyData, xDoc);
            XObjectElement xSections = xPropertyData.ObjectElement("Sections");
            if (xSections != null)
            {
                Sections.Clear();
                foreach (XObjectElement xSection in xSections.ObjectElements())
                {
                    SingleSectionData s = InstantiateSectionChild();
                    s.fromXML(xSection, xDoc);
                    Sections.Add(s);
                }
            }
        }
    }

    /// <summary>
    /// Data of a section plane node: name, colour, position (x, y), strike, and the section's 2-D
    /// contours per geometry node and per material.
    /// </summary>
    public partial class SectionPlaneNodeData : PropertyData
    {
        public const string SECTION_PLANE_DATA_STRING = "Section Plane Data";

        protected IDictionary<GeometryNode, List<PolygonWithHoles>> _geometryTo2DContoursDictionary = new Dictionary<GeometryNode, List<PolygonWithHoles>>();
        protected IDictionary<PropertyData, List<PolygonWithHoles>> _materialRegionContoursDictionary = new Dictionary<PropertyData, List<PolygonWithHoles>>();

        public SectionPlaneNodeData()
            : base(SECTION_PLANE_DATA_STRING)
        {
            display_name = "";
            color = System.Drawing.Color.Blue;
        }

        public SectionPlaneNodeData(SectionPlaneNodeData other)
            : this()
        {
            display_name = other.display_name;
            color = other.color;
            x = other.x;
            y = other.y;
            strike_degrees = other.strike_degrees;
            _geometryTo2DContoursDictionary = new Dictionary<GeometryNode, List<PolygonWithHoles>>(other._geometryTo2DContoursDictionary);
            _materialRegionContoursDictionary = new Dictionary<PropertyData, List<PolygonWithHoles>>(other._materialRegionContoursDictionary);
        }

        public string display_name { get; set; }

        public System.Drawing.Color color { get; set; }

        public double x { get; set; }

        public double y { get; set; }

        /// <summary>Strike of the section in degrees clockwise from north (+Y).</summary>
        public double strike_degrees { get; set; }

        public IDictionary<GeometryNode, List<PolygonWithHoles>> GeometryTo2DContoursDictionary
        {
            get { return _geometryTo2DContoursDictionary; }
            set { _geometryTo2DContoursDictionary = value ?? new Dictionary<GeometryNode, List<PolygonWithHoles>>(); }
        }

        /// <summary>
        /// The transformation from section space to world space: section x runs along the strike
        /// from (x, y), section y is the elevation.
        /// </summary>
        public Transformation get_transformation3()
        {
            return get_transformation3(0, false);
        }

        /// <summary>
        /// The section-to-world transformation; with offset set, the section origin is moved by
        /// offset along the section normal (index counts offsets of one unit).
        /// </summary>
        public Transformation get_transformation3(int index, bool offset)
        {
            double a = strike_degrees * Math.PI / 180.0;
            double dx = Math.Sin(a);
            double dy = Math.Cos(a);
            double nx = dy;
            double ny = -dx;
            double shift = offset ? index : 0.0;
            double[,] m =
            {
                { dx, 0, nx, x + shift * nx },
                { dy, 0, ny, y + shift * ny },
                { 0, 1, 0, 0 },
                { 0, 0, 0, 1 },
            };
            return new Transformation(m);
        }

        public override void copyProperties(PropertyData other)
        {
            base.copyProperties(other);
            SectionPlaneNodeData o = other as SectionPlaneNodeData;
            if (o != null)
            {
                display_name = o.display_name;
                color = o.color;
                x = o.x;
                y = o.y;
                strike_degrees = o.strike_degrees;
            }
        }
    }

    /// <summary>A section made from single section data.</summary>
    public partial class SectionNode : GeometryNode
    {
        public SectionNode(string uid, string name, SingleSectionData sectionData, CAD3DGraph graph)
            : base(uid, name, null, null, null, graph, false, false)
        {
            SectionData = sectionData;
            Role = CAD3DGraph.SECTION_ROLE;
            if (sectionData != null)
            {
                ApplyPropertyForAllStages(sectionData);
            }
        }

        public SingleSectionData SectionData { get; private set; }
    }

    /// <summary>A section plane shown in the model.</summary>
    public partial class SectionPlaneNode : GeometryNode
    {
        public SectionPlaneNode(string uid, string name, CAD3DGraph graph, SectionPlaneNodeData data)
            : base(uid, name, null, null, null, graph, false, false)
        {
            section_data = data;
            Role = CAD3DGraph.SECTION_ROLE;
        }

        public SectionPlaneNodeData section_data { get; set; }
    }

    /// <summary>The cut of some geometry nodes by a plane.</summary>
    public partial class SectionCutNode : GeometryNode
    {
        protected List<string> _cutGeometryNodeIDS;

        public SectionCutNode(string uid, string name, GuidePlane cutPlane, List<string> cutGeomNodeIDS, LabelModel label, CAD3DGraph graph)
            : base(uid, name, null, null, label, graph, false, false)
        {
            CutPlane = cutPlane;
            _cutGeometryNodeIDS = cutGeomNodeIDS ?? new List<string>();
            Role = CAD3DGraph.VISUALIZATION_ROLE;
        }

        public GuidePlane CutPlane { get; set; }

        public List<string> CutGeometryNodeIDS
        {
            get { return _cutGeometryNodeIDS; }
        }
    }

    /// <summary>Operation that makes one section node per child section.</summary>
    public partial class MultiSectionOperationNode : OperationNode
    {
        public MultiSectionOperationNode(string uid, string name, GeometryNode parent, IList<SingleSectionData> sections, CAD3DGraph graph)
            : base(uid, name, graph)
        {
            Sections = sections ?? new List<SingleSectionData>();
            if (parent != null)
            {
                addParent(parent);
            }
        }

        public IList<SingleSectionData> Sections { get; private set; }

        public override bool perform()
        {
            clearChildren();
            foreach (SingleSectionData s in Sections)
            {
                SectionNode n = InstantiateSectionNode(s);
                if (n != null)
                {
                    addChild(n);
                }
            }
            return true;
        }

        protected virtual SectionNode InstantiateSectionNode(SingleSectionData singleSection)
        {
            if (singleSection == null)
            {
                return null;
            }
            SectionNode n = new SectionNode(Guid.NewGuid().ToString(), singleSection.Name, singleSection, GeomGraph);
            n.addParent(this);
            return n;
        }
    }

    /// <summary>Base of the exporters that write a planar section of the model to a 2-D file.</summary>
    public partial class PlanarSectionExporter
    {
        /// <summary>The stage being exported.</summary>
        protected Stage _currentStage;

        /// <summary>
        /// A grid over the box from min to max with resolution points along the vertical: square
        /// cells of height (max.Y - min.Y) / (resolution - 1), and as many columns as cover the
        /// width.
        /// </summary>
        protected void GetGridInfoFromBoundary(System.Windows.Point min, System.Windows.Point max, int resolution, out double gridSizeX, out double gridSizeY, out int numPointsX, out int numPointsY)
        {
            double width = Math.Max(0.0, max.X - min.X);
            double height = Math.Max(0.0, max.Y - min.Y);
            int res = Math.Max(2, resolution);
            double size = height > 0 ? height / (res - 1) : (width > 0 ? width / (res - 1) : 1.0);
            gridSizeX = size;
            gridSizeY = size;
            numPointsY = height > 0 ? res : 1;
            numPointsX = (int)Math.Ceiling(width / size) + 1;
        }
    }
}
