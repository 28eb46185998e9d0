/*
 * Holds the settings of a wedge-type user-defined surface: a center and an end point, the public
 * lists jnt_mtl and jnt_n, and a basal elevation with its hasBasal flag. Each property setter
 * raises a change notification named after its property.
 */
using devDept.Geometry;
using RFCCore;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Slide3
{
    public class UserDefinedWedgeData : UserDefinedSurfaceData
    {
        public const int NUM_JNTS_DEFN = 3;
        private Point3D _Center = null;
        private Point3D _EndPoint = null;
        public List<int> jnt_mtl;
        public List<Vector3D> jnt_n;
        private double _basal_elevation;
        private bool _hasBasal;

        /// <summary>
        /// Starts with both points at the origin, empty lists and no basal elevation, and names the
        /// surface "Wedge Surface" through GetSurfaceName.
        /// </summary>
        public UserDefinedWedgeData()
        {
            FileLabel = "User Defined Wedge Surface"; //this prevents the usage of default
            Center = new Point3D(0, 0, 0);
            Endpoint = new Point3D(0, 0, 0);
            this.UDsurfType = SurfaceOptions.SurfaceType.WEDGE;
            this.Name = GetSurfaceName();
            jnt_mtl = new List<int>();
            jnt_n = new List<Vector3D>();
            this.hasBasal = false;
            this.basal_elevation = 0.0;
        }
        public override string GetSurfaceName()
        {
            return "Wedge Surface";
        }
        public Point3D Center
        {
            get { return this._Center; }
            set { this._Center = value; RaisePropertyChanged("Center"); }
        }
        public Point3D Endpoint
        {
            get { return this._EndPoint; }
            // The notification uses the name Endpoint, matching the property rather than the
            // _EndPoint field.
            set { this._EndPoint = value; RaisePropertyChanged("Endpoint"); }
        }
        public double basal_elevation
        {
            get { return this._basal_elevation; }
            set { this._basal_elevation = value; RaisePropertyChanged("basal_elevation"); }
        }
        public bool hasBasal
        {
            get { return this._hasBasal; }
            set { this._hasBasal = value; RaisePropertyChanged("hasBasal"); }
        }
    }
}
