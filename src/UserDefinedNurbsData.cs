/*
 * Holds a NURBS-type user-defined surface. Its data are a control net of points with a weight
 * list, knot lists for the u and v directions, degrees and sizes per direction, two centers, dip
 * and strike vectors, and a list of cutting surfaces. NurbsCuttingSurfaceGeom stores each cutting
 * surface as facets of three points and a normal, kept at the same index of four parallel lists,
 * plus three offsets, and it reads and writes its own XML element. UserDefinedNurbsData.toXML
 * writes the scalar values, then the points, the weights, both knot lists and, when there are any,
 * the cutting surfaces, each handed to NurbsCuttingSurfaceGeom.toXML; fromXML reads the same names
 * back. isDefined is neither saved nor read, so a loaded surface keeps whatever value it had,
 * which is false after construction.
 */
using devDept.Geometry;
using RFC;
using RFCCore;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Slide3
{
    public class UserDefinedNurbsData : UserDefinedSurfaceData
    {
        /// <summary>
        /// The control net is one flat list whose order toXML and fromXML keep; nothing in this
        /// class ties its count to m_size and n_size.
        /// </summary>
        public List<Point3D> cnet; //control net
        public List<double> cnet_weights; //points weights
        public List<double> u_knots; //knot vector for parameter direction u
        public List<double> v_knots; //knot vector for parameter direction v
        /// <summary>
        /// Holds NurbsCuttingSurfaceGeom objects, which copyProperties shares between copies rather
        /// than cloning.
        /// </summary>
        public List<NurbsCuttingSurfaceGeom> csurfs; //cutting surfaces

        private Point3D _OriginCenter = null; //center from original data
        private Point3D _NetCenter = null; //center from control point net
        private Vector3D _dipvec = null; //dip direction
        private Vector3D _strvec = null; //strike direction
        private int _p_degree = 0; //degree in parameter u
        private int _q_degree = 0; //degree in parameter v
        private int _m_size = 0; //size of control net by u
        private int _n_size = 0; //size of control net by v
        private bool _isDefined = false;

        public UserDefinedNurbsData()
        {
            Initialize();
            this.Name = GetSurfaceName();
        }

        /// <summary>
        /// Name is not reset through GetSurfaceName here, unlike in the parameterless constructor.
        /// </summary>
        public UserDefinedNurbsData(string name, System.Windows.Media.Color color) : base(name, color)
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors run this. It zeroes the centers, vectors, degrees and sizes and
        /// replaces every list with an empty one, so calling it later drops the control net, the
        /// knots and the cutting surfaces.
        /// </summary>
        public void Initialize() 
        {
            FileLabel = "User Defined NURBS Surface"; //this prevents the usage of default
            OriginCenter = new Point3D(0, 0, 0);
            NetCenter = new Point3D(0, 0, 0);
            dipvec = new Vector3D(0, 0, 0);
            strvec = new Vector3D(0, 0, 0);
            p_degree = 0;
            q_degree = 0;
            m_size = 0;
            n_size = 0;
            this.UDsurfType = SurfaceOptions.SurfaceType.NURB;
            cnet = new List<Point3D>();
            cnet_weights = new List<double>();
            u_knots = new List<double>();
            v_knots = new List<double>();
            csurfs = new List<NurbsCuttingSurfaceGeom>();
            isDefined = false;
        }
        public override string GetSurfaceName()
        {
            return "NURBS Surface";
        }
        /// <summary>
        /// Lists are copied into new lists, so the copy and the source each hold their own control
        /// net, weight list, knot lists and cutting surface list. isDefined is not
        /// copied.
        /// </summary>
        public override void copyProperties(RFC.PropertyData other)
        {
            base.copyProperties(other);
            if (!(other is UserDefinedNurbsData)) { return; }
            UserDefinedNurbsData o = other as UserDefinedNurbsData;
            // The centers and the dip and strike vectors are assigned, not cloned, so both objects
            // refer to the same Point3D and Vector3D instances.
            OriginCenter = o.OriginCenter;
            NetCenter = o.NetCenter;
            dipvec = o.dipvec;
            strvec = o.strvec;
            p_degree = o.p_degree;
            q_degree = o.q_degree;
            m_size = o.m_size;
            n_size = o.n_size;
            UDsurfType = o.UDsurfType;
            // The new lists hold the same Point3D and NurbsCuttingSurfaceGeom objects as the
            // source, so only adding or removing entries is independent; a cutting surface edited
            // in place shows in both objects.
            cnet = new List<Point3D>(o.cnet);
            cnet_weights = new List<double>(o.cnet_weights);
            u_knots = new List<double>(o.u_knots);
            v_knots = new List<double>(o.v_knots);
            csurfs = new List<NurbsCuttingSurfaceGeom>(o.csurfs);
        }
        public override void fromXML(RFC.XObjectElement xUDSData, RFC.XDocumentWithMetadata xDoc)
        {
            base.fromXML(xUDSData, xDoc);
            // Each scalar value falls back to what is already held when its entry is missing.
            this.OriginCenter = xUDSData.Item("OriginCenter", this.OriginCenter);
            this.NetCenter = xUDSData.Item("NetCenter", this.NetCenter);
            this.dipvec = xUDSData.Item("dipvec", this.dipvec);
            this.strvec = xUDSData.Item("strvec", this.strvec);
            this.p_degree = xUDSData.Item("p_degree", this.p_degree);
            this.q_degree = xUDSData.Item("q_degree", this.q_degree);
            this.m_size = xUDSData.Item("m_size", this.m_size);
            this.n_size = xUDSData.Item("n_size", this.n_size);
            RFC.XObjectElement xPoints = xUDSData.ObjectElement("points");
            // The control net is cleared only when a points element exists, so a file without one
            // keeps the current net. The weights, knots and cutting surfaces below are cleared
            // first and end up empty when their element is missing.
            if (xPoints != null)
            {
                this.cnet.Clear();
                foreach (RFC.XObjectElement xitem in xPoints.ObjectElements())
                {
                    // A coordinate missing from an element reads as 0.
                    double x = xitem.Item("X", (double)0.0);
                    double y = xitem.Item("Y", (double)0.0);
                    double z = xitem.Item("Z", (double)0.0);
                    this.cnet.Add(new Point3D(x, y, z));
                }
            }
            this.cnet_weights.Clear();
            RFC.XObjectElement xWeights = xUDSData.ObjectElement("weights");
            if (xWeights != null)
            {
                foreach (RFC.XObjectElement xitem in xWeights.ObjectElements())
                {
                    // A weight without a Value entry reads as 1, while a knot without one reads as
                    // 0.
                    double value = xitem.Item("Value", (double)1.0);
                    this.cnet_weights.Add(value);
                }
            }
            this.u_knots.Clear();
            RFC.XObjectElement xKnotsU = xUDSData.ObjectElement("knotsU");
            if (xKnotsU != null)
            {
                foreach (RFC.XObjectElement xitem in xKnotsU.ObjectElements())
                {
                    double value = xitem.Item("Value", (double)0.0);
                    this.u_knots.Add(value);
                }
            }
            this.v_knots.Clear();
            RFC.XObjectElement xKnotsV = xUDSData.ObjectElement("knotsV");
            if (xKnotsV != null)
            {
                foreach (RFC.XObjectElement xitem in xKnotsV.ObjectElements())
                {
                    double value = xitem.Item("Value", (double)0.0);
                    this.v_knots.Add(value);
                }
            }
            this.csurfs.Clear();
            RFC.XObjectElement xCssList = xUDSData.ObjectElement("csurfs");
            if (xCssList != null)
            {
                foreach (RFC.XObjectElement xitem in xCssList.ObjectElements())
                {
                    // Each cutting surface starts empty from its constructor and fills itself from
                    // its own element before it is added.
                    NurbsCuttingSurfaceGeom cs = new NurbsCuttingSurfaceGeom();
                    cs.fromXML(xitem, xDoc);
                    csurfs.Add(cs);
                }
            }
        }
        public override RFC.XObjectElement toXML(RFC.XObjectElement xUDSData, RFC.XDocumentWithMetadata xDoc)
        {
            base.toXML(xUDSData, xDoc);
            xUDSData.Item("OriginCenter", this.OriginCenter);
            xUDSData.Item("NetCenter", this.NetCenter);
            xUDSData.Item("dipvec", this.dipvec);
            xUDSData.Item("strvec", this.strvec);
            xUDSData.Item("p_degree", this.p_degree);
            xUDSData.Item("q_degree", this.q_degree);
            xUDSData.Item("m_size", this.m_size);
            xUDSData.Item("n_size", this.n_size);

            // Each control point becomes one Point element with X, Y and Z, written in list order,
            // which is the order fromXML rebuilds cnet in.
            RFC.XObjectElement xPoints = new RFC.XObjectElement("points", cnet.GetType());
            foreach (Point3D item in this.cnet)
            {
                RFC.XObjectElement xPoint = new RFC.XObjectElement("Point", item.GetType());
                xPoint.Item("X", item.X);
                xPoint.Item("Y", item.Y);
                xPoint.Item("Z", item.Z);
                xPoints.Add(xPoint);
            }
            xUDSData.Add(xPoints);

            //write weights
            RFC.XObjectElement xWeights = new RFC.XObjectElement("weights", cnet_weights.GetType());
            foreach (double item in this.cnet_weights)
            {
                RFC.XObjectElement xKnotElem = new RFC.XObjectElement("Weight", item.GetType());
                xKnotElem.Item("Value", item);
                xWeights.Add(xKnotElem);
            }
            xUDSData.Add(xWeights);

            //write u_knots
            RFC.XObjectElement xKnotsU = new RFC.XObjectElement("knotsU", u_knots.GetType());
            foreach (double item in this.u_knots)
            {
                RFC.XObjectElement xKnot = new RFC.XObjectElement("Knot", item.GetType());
                xKnot.Item("Value", item);
                xKnotsU.Add(xKnot);
            }
            xUDSData.Add(xKnotsU);

            //write v_knots
            RFC.XObjectElement xKnotsV = new RFC.XObjectElement("knotsV", v_knots.GetType());
            foreach (double item in this.v_knots)
            {
                RFC.XObjectElement xKnot = new RFC.XObjectElement("Knot", item.GetType());
                xKnot.Item("Value", item);
                xKnotsV.Add(xKnot);
            }
            xUDSData.Add(xKnotsV);

            //write the cutting surfaces
            if (csurfs.Count > 0)
            {
                // The csurfs element is written only when there is at least one cutting surface;
                // fromXML then finds no element and leaves csurfs empty, the same result as an
                // empty list.
                RFC.XObjectElement xCssList = new RFC.XObjectElement("csurfs", typeof(List<NurbsCuttingSurfaceGeom>));
                foreach (NurbsCuttingSurfaceGeom csgeom in csurfs)
                {
                    // Each cutting surface writes its own offsets and facets into a fresh csurf
                    // element, which fromXML later passes back to NurbsCuttingSurfaceGeom.fromXML.
                    RFC.XObjectElement csElem = csgeom.toXML(new RFC.XObjectElement("csurf", typeof(NurbsCuttingSurfaceGeom)), xDoc);
                    xCssList.Add(csElem);
                }
                xUDSData.Add(xCssList);
            }

            return xUDSData;
        }
        public Point3D OriginCenter
        {
            get { return this._OriginCenter; }
            set { this._OriginCenter = value; RaisePropertyChanged("OriginCenter"); }
        }
        public Point3D NetCenter
        {
            get { return this._NetCenter; }
            set { this._NetCenter = value; RaisePropertyChanged("NetCenter"); }
        }
        public Vector3D dipvec //dip direction
        {
            get { return this._dipvec; }
            set { this._dipvec = value; RaisePropertyChanged("dipvec"); }
        }
        public Vector3D strvec //strike direction
        {
            get { return this._strvec; }
            set { this._strvec = value; RaisePropertyChanged("strvec"); }
        }

        public int p_degree
        {
            get { return this._p_degree; }
            set { this._p_degree = value; RaisePropertyChanged("p_degree"); }
        }
        public int q_degree
        {
            get { return this._q_degree; }
            set { this._q_degree = value; RaisePropertyChanged("q_degree"); }
        }
        public int m_size
        {
            get { return this._m_size; }
            set { this._m_size = value; RaisePropertyChanged("m_size"); }
        }
        public int n_size
        {
            get { return this._n_size; }
            set { this._n_size = value; RaisePropertyChanged("n_size"); }
        }
        public bool isDefined
        {
            get { return _isDefined; }
            set { _isDefined = value; RaisePropertyChanged("isDefined"); }
        }
    }
    /// <summary>
    /// Facet i is made of pt1[i], pt2[i], pt3[i] and normal[i]. AddFacet keeps the four lists the
    /// same length and numfacets equal to that length, and toXML writes exactly numfacets facets.
    /// </summary>
    public class NurbsCuttingSurfaceGeom
    {
        private int _numfacets = 0;
        public List<Point3D> pt1;
        public List<Point3D> pt2;
        public List<Point3D> pt3;
        public List<Vector3D> normal;

        public double t0_offset;
        public double t1_offset;
        public double curr_offset;

        public NurbsCuttingSurfaceGeom()
        {
            Initialize();
        }

        /// <summary>
        /// Empties the facet lists and zeroes the offsets and numfacets, so calling it again
        /// discards every facet.
        /// </summary>
        public void Initialize()
        {
            pt1 = new List<Point3D>();
            pt2 = new List<Point3D>();
            pt3 = new List<Point3D>();
            normal = new List<Vector3D>();
            t0_offset = 0.0;
            t1_offset = 0.0;
            curr_offset = 0.0;
            numfacets = 0;
        }
        public void AddFacet(Point3D p1, Point3D p2, Point3D p3, Vector3D n)
        {
            pt1.Add(p1);
            pt2.Add(p2);
            pt3.Add(p3);
            normal.Add(n);
            // numfacets follows pt1's count, so after two AddFacet calls on an empty object it is
            // 2.
            numfacets = pt1.Count;
        }

        /// <summary>
        /// Stores the three offsets as given; no range or order among t0, t1 and curr_t is checked.
        /// </summary>
        public void SetOffsets(double t0, double t1, double curr_t)
        {
            t0_offset = t0;
            t1_offset = t1;
            curr_offset = curr_t;
        }

        public int numfacets
        {
            get { return this._numfacets; }
            // Setting this directly does not change the lists, yet toXML trusts it and indexes
            // pt1, pt2, pt3 and normal up to it.
            set { this._numfacets = value; }
        }

        public RFC.XObjectElement fromXML(RFC.XObjectElement xData, RFC.XDocumentWithMetadata xDoc)
        {
            // Each offset missing from the file reads as 0.
            t0_offset = xData.Item("t0_offset", (double)0.0);
            t1_offset = xData.Item("t1_offset", (double)0.0);
            curr_offset = xData.Item("curr_offset", (double)0.0);
            // numfacets is taken from facetsCount, not from how many points are read, and the
            // points are appended to whatever facets are already held.
            numfacets = xData.Item("facetsCount", (int)0);
            RFC.XObjectElement xPoints = xData.ObjectElement("points");
            if(xPoints != null)
            {
                foreach(RFC.XObjectElement xitem in xPoints.ObjectElements())
                {
                    // Elements are sorted into the four lists by name, and any other name is
                    // ignored. Because toXML writes Point1, Point2, Point3 and Normal for each
                    // facet in turn, facet i lands at index i of each list when the lists start
                    // empty.
                    if(xitem.Name == "Point1")
                    {
                        double x = xitem.Item("X", (double)0.0);
                        double y = xitem.Item("Y", (double)0.0);
                        double z = xitem.Item("Z", (double)0.0);
                        pt1.Add(new Point3D(x, y, z));
                    }
                    else if(xitem.Name == "Point2")
                    {
                        double x = xitem.Item("X", (double)0.0);
                        double y = xitem.Item("Y", (double)0.0);
                        double z = xitem.Item("Z", (double)0.0);
                        pt2.Add(new Point3D(x, y, z));
                    }
                    else if(xitem.Name == "Point3")
                    {
                        double x = xitem.Item("X", (double)0.0);
                        double y = xitem.Item("Y", (double)0.0);
                        double z = xitem.Item("Z", (double)0.0);
                        pt3.Add(new Point3D(x, y, z));
                    }
                    else if(xitem.Name == "Normal")
                    {
                        double x = xitem.Item("X", (double)0.0);
                        double y = xitem.Item("Y", (double)0.0);
                        double z = xitem.Item("Z", (double)0.0);
                        normal.Add(new Vector3D(x, y, z));
                    }
                }
            }
            return xData;
        }
        public RFC.XObjectElement toXML(RFC.XObjectElement xData, RFC.XDocumentWithMetadata xDoc)
        {
            xData.Item("t0_offset", this.t0_offset);
            xData.Item("t1_offset", this.t1_offset);
            xData.Item("curr_offset", this.curr_offset);
            xData.Item("facetsCount", this.numfacets);
            RFC.XObjectElement xPoints = new RFC.XObjectElement("points", pt1.GetType());
            // For each facet, the four elements go into one points element in the order Point1,
            // Point2, Point3, Normal, so a facet count of 2 gives eight elements.
            for (int i = 0; i < numfacets; i++)
            {
                RFC.XObjectElement xPoint1 = new RFC.XObjectElement("Point1", pt1[i].GetType());
                xPoint1.Item("X", pt1[i].X);
                xPoint1.Item("Y", pt1[i].Y);
                xPoint1.Item("Z", pt1[i].Z);
                xPoints.Add(xPoint1);
                RFC.XObjectElement xPoint2 = new RFC.XObjectElement("Point2", pt2[i].GetType());
                xPoint2.Item("X", pt2[i].X);
                xPoint2.Item("Y", pt2[i].Y);
                xPoint2.Item("Z", pt2[i].Z);
                xPoints.Add(xPoint2);
                RFC.XObjectElement xPoint3 = new RFC.XObjectElement("Point3", pt3[i].GetType());
                xPoint3.Item("X", pt3[i].X);
                xPoint3.Item("Y", pt3[i].Y);
                xPoint3.Item("Z", pt3[i].Z);
                xPoints.Add(xPoint3);
                RFC.XObjectElement xNormal = new RFC.XObjectElement("Normal", normal[i].GetType());
                xNormal.Item("X", normal[i].X);
                xNormal.Item("Y", normal[i].Y);
                xNormal.Item("Z", normal[i].Z);
                xPoints.Add(xNormal);
            }
            xData.Add(xPoints);
            return xData;
        }
    }
}
