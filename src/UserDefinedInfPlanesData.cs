/*
 * Holds a user-defined surface made of several planes, each stored as four coefficients A, B, C
 * and D kept at the same index of four parallel lists. AddPlane appends one coefficient to each
 * list and resets numplanes to the list count. toXML writes exactly numplanes entries, so code
 * that fills the public lists directly has to keep numplanes in step. fromXML reads each saved
 * plane back through AddPlane.
 */
using devDept.Geometry;
using RFC;
using RFCCore;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Slide3
{
    public class UserDefinedInfPlanesData : UserDefinedSurfaceData
    {
        private Point3D _Center = null;
        public int numplanes = 0;
        public List<double> planeA;
        public List<double> planeB;
        public List<double> planeC;
        public List<double> planeD;

        public UserDefinedInfPlanesData()
        {
            Initialize();
            this.Name = GetSurfaceName();
        }

        /// <summary>
        /// Name is not reset through GetSurfaceName here, unlike in the parameterless constructor.
        /// </summary>
        public UserDefinedInfPlanesData(string name, System.Windows.Media.Color color) : base(name, color)
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors run this. It empties the plane lists and sets numplanes to 0, so
        /// calling it again on a used object discards its planes.
        /// </summary>
        public void Initialize()
        {
            this.FileLabel = "User Defined Multiplanar Surface"; //this prevents the usage of default
            Center = new Point3D(0, 0, 0);
            numplanes = 0;
            this.UDsurfType = SurfaceOptions.SurfaceType.MULTIPLANAR_CONGLOMERATE;
            planeA = new List<double>();
            planeB = new List<double>();
            planeC = new List<double>();
            planeD = new List<double>();
        }

        public override string GetSurfaceName()
        {
            return "Multiplanar Surface";
        }
        /// <summary>
        /// Coefficient lists are copied from the source, so planes added to either later
        /// stay in that one only.
        /// </summary>
        public override void copyProperties(RFC.PropertyData other)
        {
            base.copyProperties(other);
            if (!(other is UserDefinedInfPlanesData)) { return; }
            UserDefinedInfPlanesData o = other as UserDefinedInfPlanesData;
            // Center is shared with the source rather than copied, unlike the coefficient lists.
            Center = o.Center;
            planeA = new List<double>(o.planeA);
            planeB = new List<double>(o.planeB);
            planeC = new List<double>(o.planeC);
            planeD = new List<double>(o.planeD);
            numplanes = o.numplanes;
        }

        public override void fromXML(RFC.XObjectElement xData, RFC.XDocumentWithMetadata xDoc)
        {
            base.fromXML(xData, xDoc);
            this.Center = xData.Item("Center",this.Center);
            // A file without a planes element leaves the current planes in place. Planes read here
            // are appended after any already held, and a missing coefficient reads as 0.
            RFC.XObjectElement xPlanes = xData.ObjectElement("planes");
            if(xPlanes != null)
            {
                foreach(RFC.XObjectElement xitem in xPlanes.ObjectElements())
                {
                    double A = xitem.Item("A", (double)0.0);
                    double B = xitem.Item("B", (double)0.0);
                    double C = xitem.Item("C", (double)0.0);
                    double D = xitem.Item("D", (double)0.0);
                    this.AddPlane(A, B, C, D);
                }
            }
        }
        public override RFC.XObjectElement toXML(RFC.XObjectElement xData, RFC.XDocumentWithMetadata xDoc)
        {
            base.toXML(xData, xDoc);
            xData.Item("Center", this.Center);
            RFC.XObjectElement xPlanes = new RFC.XObjectElement("planes",planeA.GetType());
            // Each list is indexed up to numplanes, so every list must hold at least that many
            // entries.
            for(int i=0; i<this.numplanes; i++)
            {
                RFC.XObjectElement xPlane = new RFC.XObjectElement("plane",typeof(double));
                xPlane.Item("A",this.planeA[i]);
                xPlane.Item("B", this.planeB[i]);
                xPlane.Item("C", this.planeC[i]);
                xPlane.Item("D", this.planeD[i]);
                xPlanes.Add(xPlane);
            }
            xData.Add(xPlanes);
            return xData;
        }
        public void AddPlane(double A, double B, double C, double D)
        {
            this.planeA.Add(A);
            this.planeB.Add(B);
            this.planeC.Add(C);
            this.planeD.Add(D);
            // numplanes follows planeA's count; with the lists kept in step, three calls give
            // numplanes 3.
            numplanes = planeA.Count;
        }
        public Point3D Center
        {
            get { return this._Center; }
            set { this._Center = value; RaisePropertyChanged("Center"); }
        }
    }
}
