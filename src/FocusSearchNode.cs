/*
 * Defines a geometry node for focal point search and the property data that holds its settings.
 * The node's constructor passes a FocusSearchSettings to ApplyPropertyForAllStages. Its settings
 * property reads that object back as the first applied property of that type, so the node keeps no
 * copy of its own. FocusSearchSettings sorts an entity into a GeometryType and copies its fields
 * from another instance. It also reads and writes its geometry type and tangent flag as XML,
 * storing the enum as a file label.
 */
using System;
using devDept.Geometry;
using System.Windows.Media;

using RFC;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;

namespace Slide3
{
    public class FocusSearchGeometryNode : GeometryNode
    {
        #region Constructors

        /// <summary>
        /// Public entry point: no original entity and no label are given, so both reach the
        /// protected constructor as null.
        /// </summary>
        public FocusSearchGeometryNode(string uid, string name, Entity cleanEnt, FocusSearchSettings settings, RFC.CAD3DGraph graph) : this(uid, name, null, cleanEnt, settings, null, graph){}

        protected FocusSearchGeometryNode(string uid, string name, Entity origEnt, Entity cleanEnt, FocusSearchSettings settings, LabelModel label, RFC.CAD3DGraph graph) : 
            base(uid, name, origEnt, cleanEnt, label, graph)
        {
            FileLabel = "FocusSearchGeometryNode";
            Role = SlideModelGraph.FOCUSSEARCH_ROLE;
            IsUsed = false;

            ApplyPropertyForAllStages(settings);
        }

        #endregion

        #region Properties
        public Boolean IsUsed {  get; set; }
        /// <summary>
        /// Has no backing field: each read searches AppliedProperties again, so replacing the
        /// applied settings changes what this returns.
        /// </summary>
        public FocusSearchSettings settings
        {
            get
            {
                return AppliedProperties.GetFirstOfType<FocusSearchSettings>();
            }
        }
        #endregion
    }

    /// <summary>
    /// A PropetyData type for storing the settings used for Project Focal Point Search.
    /// </summary>
    public class FocusSearchSettings : PropertyData
    {
        #region ENUM's
        /// <summary>
        /// Each member carries a description and a file label. toXML and fromXML go through
        /// EnumViewConverter's file label, so a saved file holds that label text, not the member
        /// name or its position.
        /// </summary>
        public enum GeometryType
        {
            [DescriptionWithFileLabel("Volume", "Volume")]
            VOLUME,

            [DescriptionWithFileLabel("Tangent Plane", "Plane")]
            PLANE,

            [DescriptionWithFileLabel("Surface", "Surface")]
            SURFACE,

            [DescriptionWithFileLabel("Line", "Line")]
            CURVE,
            
            [DescriptionWithFileLabel("Point", "Point")]
            POINT,

            [DescriptionWithFileLabel("None", "None")]
            NONE
        };

        #endregion

        #region Fields
        public const string FOCUSSEARCHSETTINGS_STRING = "FocusSearchParameters";

        private GeometryType _geometry_type;
        private Boolean _isTangent;

        /// <summary>
        /// The box corners and Rotation are public fields that copyProperties copies; the toXML and
        /// fromXML overrides below handle only the geometry type and the tangent flag.
        /// </summary>
        public Point3D box_min = new Point3D();
        public Point3D box_max = new Point3D();

        public devDept.Geometry.Transformation Rotation = new devDept.Geometry.Transformation();
        #endregion

        #region Constructors
        /// <summary>
        /// A new instance starts as NONE and not tangent, with red given to the base as its colour.
        /// </summary>
        public FocusSearchSettings() : base("Focus Search Parameters", Color.FromRgb(255,0,0), "FocusSearchParameters")
        {
            geometry_type = GeometryType.NONE;
            IsTangent = false;
            FileLabel = FOCUSSEARCHSETTINGS_STRING;
        }

        public FocusSearchSettings(GeometryType type, string name) : base(name, Color.FromRgb(255,0,0), "FocusSearchParameters")
        {
            geometry_type = type;
            IsTangent = false;
            FileLabel = FOCUSSEARCHSETTINGS_STRING;
        }

        /// <summary>
        /// Only a name goes to the base here; the geometry type, flag, box, rotation and base data
        /// all come from copyProperties.
        /// </summary>
        public FocusSearchSettings(FocusSearchSettings other) : base("FocusSearchParameters")
        {
            copyProperties(other);
        }
        #endregion

        #region Properties

        public GeometryType geometry_type
        {
            get { return _geometry_type; }
            set { _geometry_type = value; }
        }

        public Boolean IsTangent
        {
            get { return _isTangent; }
            set { _isTangent = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Tests run in order and the first match wins. A closed Solid gives VOLUME and an open
        /// Solid gives SURFACE. Then ICurve gives CURVE, the three point kinds give POINT and Mesh
        /// gives SURFACE. Anything else, including null (since is fails on null), gives NONE. PLANE
        /// is never returned from here.
        /// </summary>
        public static GeometryType get_geometry_type(devDept.Eyeshot.Entities.Entity e)
        {
            if (e is devDept.Eyeshot.Entities.Solid && (e as devDept.Eyeshot.Entities.Solid).IsClosed)
            {
                return GeometryType.VOLUME;
            }
            else if (e is devDept.Eyeshot.Entities.Solid && (!(e as devDept.Eyeshot.Entities.Solid).IsClosed))
            {
                return GeometryType.SURFACE;
            }
            else if (e is devDept.Eyeshot.Entities.ICurve)
            {
                return GeometryType.CURVE;
            }
            else if ((e is devDept.Eyeshot.Entities.FastPointCloud) || (e is devDept.Eyeshot.Entities.PointCloud) || (e is devDept.Eyeshot.Entities.Point))
            {
                return GeometryType.POINT;
            }
            else if (e is devDept.Eyeshot.Entities.Mesh)
            {
                return GeometryType.SURFACE;
            }
            else
            {
                return GeometryType.NONE;
            }
        }
        #endregion

        public override void copyProperties(PropertyData other)
        {
            // Any other PropertyData type is ignored entirely; because the return comes first,
            // copyPropertyDataFrom is skipped too.
            if (!(other is FocusSearchSettings))
                return;

            var data = other as FocusSearchSettings;

            this._geometry_type = data._geometry_type;
            this._isTangent = data._isTangent;

            this.box_min = data.box_min;
            this.box_max = data.box_max;

            // If the source has no Rotation, this object keeps its current one rather than taking
            // null.
            if (data.Rotation != null)
            {
                this.Rotation = (devDept.Geometry.Transformation)data.Rotation.Clone();
            }
            this.copyPropertyDataFrom(other);
        }

        /// <summary>
        /// Goes through the copy constructor, so a clone gets exactly the fields that
        /// copyProperties copies.
        /// </summary>
        public override object Clone()
        {
            return new FocusSearchSettings(this);
        }

        public override void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xData, xDoc);
            // The current type's label is given to Item as the fallback. The text read is then
            // mapped back to the enum through EnumViewConverter, the reverse of what toXML writes.
            String geometry_label = xData.Item("geometry_type", EnumViewConverter.GetEnumFileLabel(this._geometry_type));
            this._geometry_type = (FocusSearchSettings.GeometryType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(FocusSearchSettings.GeometryType), geometry_label);
            this._isTangent = xData.Item("IsTangent", this._isTangent);
        }

        public override XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            // Base data is written first, then the two fields under the same names that fromXML
            // reads.
            base.toXML(xData, xDoc);

            xData.Item("geometry_type", EnumViewConverter.GetEnumFileLabel(this._geometry_type));
            xData.Item("IsTangent", this._isTangent);
            return xData;
        }
    }
}
