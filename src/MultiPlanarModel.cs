/*
 * Holds the setup of a model built from four planar units (two joints, an optional basal joint and
 * a non-editable intersection line) together with a global orientation, an end point, a basal
 * elevation and a maximum persistence. end_point and basal_elevation are stored relative to the
 * geometry graph's global offset: the *_ui properties add the offset for display and subtract it
 * on entry, and a graph listener shifts the stored points whenever the offset changes. Units are
 * saved and loaded with only a material id, and SyncMaterials later turns each id back into a
 * material from the project list. is_basal and the basal unit's checkbox are kept in step, and
 * changes to that checkbox or to the global direction type raise notifications for bound views.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using RFC;

namespace Slide3
{
    public class MultiPlanarModel : PropertyData
    {
        #region Static Members

        /// <summary>
        /// Fixed positions in multiplanar_units: the constructor adds the units in this order, and
        /// the basal listener, is_basal and isBasalEnabled all index by MP_BASAL, so reordering the
        /// list breaks them.
        /// </summary>
        static public readonly int MP_JOINT1 = 0;
        static public readonly int MP_JOINT2 = 1;
        static public readonly int MP_BASAL = 2;
        static public readonly int MP_INTERSECTION_VEC = 3;

        #endregion

        /// <summary>
        /// Supplies GlobalOffset to every *_ui property, so those properties need a non-null graph;
        /// copyProperties swaps the listener when the graph changes.
        /// </summary>
        public CAD3DGraph GeomGraph { get; private set; }

        #region Properties

        private ObservableCollection<MultiPlanarUnit> multiplanar_units_ { get; set; }
        public Point3D basal_elevation { get; set; }
        /// <summary>
        /// The display value is the stored Z plus the offset Z, and setting subtracts it again:
        /// with an offset Z of 10, entering 110 stores 100 and reads back as 110.
        /// </summary>
        public double basal_z_ui
        {
            get { return basal_elevation.Z + GeomGraph.GlobalOffset.Z; }
            set { basal_elevation.Z = value - GeomGraph.GlobalOffset.Z; }
        }
        public Point3D end_point { get; private set; }
        /// <summary>
        /// The same offset rule as basal_z_ui, applied per axis to end_point; the setters change
        /// the stored point in place and raise no notification.
        /// </summary>
        public double end_x_ui
        {
            get { return end_point.X + GeomGraph.GlobalOffset.X; }
            set { end_point.X = value - GeomGraph.GlobalOffset.X; }
        }
        public double end_y_ui
        {
            get { return end_point.Y + GeomGraph.GlobalOffset.Y; }
            set { end_point.Y = value - GeomGraph.GlobalOffset.Y; }
        }
        public double end_z_ui
        {
            get { return end_point.Z + GeomGraph.GlobalOffset.Z; }
            set { end_point.Z = value - GeomGraph.GlobalOffset.Z; }
        }
        /// <summary>
        /// isTrend and isVector have no setter, so Global_orientation_PropertyChanged raises their
        /// change notifications when the direction type changes.
        /// </summary>
        public bool isTrend => global_orientation.DirectionType == PlanarDirectionType.TREND;
        public bool isVector => global_orientation.DirectionType == PlanarDirectionType.VECTOR;
        public ObservableCollection<MultiPlanarUnit> multiplanar_units 
        {
            get => multiplanar_units_;
            // Swaps the list only when the reference differs; unlike fromXML and copyProperties it
            // attaches no basal listener and raises no notification.
            set 
            {
                if (value != multiplanar_units_) 
                {
                    multiplanar_units_ = value;
                }
            } 
        }
        private bool is_basal_ { get; set; }
        public bool is_basal 
        { 
            get => is_basal_; 
            // Every set pushes the value into the basal unit's is_checked when at least three
            // units exist, even if is_basal is unchanged, so it also overrides a checkbox state
            // loaded from XML; that unit's change event then raises basal and isBasalEnabled,
            // while is_basal itself is notified only on a real change.
            set
            {
                if(multiplanar_units.Count >= 3)
                {
                    multiplanar_units[MP_BASAL].is_checked = value;
                }

                if (value != is_basal_)
                {
                    is_basal_ = value;
                    RaisePropertyChanged("is_basal");
                }
            }
        }
        public PlanarDirection global_orientation { get; set; }
        public bool is_max_persistence_;
        public bool is_max_persistence
        {
            get { return is_max_persistence_; }
            set
            {
                if(is_max_persistence_ != value)
                {
                    is_max_persistence_ = value;
                    RaisePropertyChanged("is_max_persistence");
                }
            }
        }
        /// <summary>
        /// Plain value with no notification; the main constructor starts it at 100.
        /// </summary>
        public double max_persistence { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the first material flagged as derived, or null when there is none.
        /// </summary>
        private MaterialData findDerived(IList<MaterialData> materials)
        {
            List<MaterialData> derived = materials.Where(i => i.isDerivedMaterial).ToList();
            if(derived.Count > 0)
            {
                return derived[0];
            }
            return null;
        }

        /// <summary>
        /// Returns the first material that is not derived, or null when every material is derived
        /// or the list is empty.
        /// </summary>
        private MaterialData findDefault(IList<MaterialData> materials)
        {
            List<MaterialData> nonderived = materials.Where(i => !i.isDerivedMaterial).ToList();
            if (nonderived.Count > 0)
            {
                return nonderived[0];
            }               
            return null;
        }

        /// <summary>
        /// Each unit gets its own copy of the list, then its material is resolved from material_id:
        /// the derived marker picks the first derived material, otherwise the first ID match is
        /// used, and if nothing matches the first non-derived material is used, which can be null.
        /// </summary>
        public void SyncMaterials(IList<MaterialData> materials)
        {
            MaterialData derived = findDerived(materials);
            MaterialData default_material = findDefault(materials);
            
            foreach(var one in multiplanar_units)
            {
                one.materials = new ObservableCollection<MaterialData>(materials);
                // If no derived material exists, a unit with the marker id falls through to the
                // ordinary ID lookup below.
                if (one.material_id=="isDerivedMaterial" && derived != null)
                {
                    one.material = derived;
                    continue;
                }
                List<MaterialData> matching = materials.Where(i=>i.ID==one.material_id).ToList();
                if(matching.Count == 0)
                {
                    one.material = default_material;
                }
                else
                {
                    one.material = matching.First();
                }
            }
        }

        /// <summary>
        /// Writes the base data, the orientation, both points as separate X/Y/Z items, the unit
        /// count, one OneUnit child per unit in list order, and then the two persistence values and
        /// is_basal; fromXML reads the same keys.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xMultiPlanarSettings, XDocumentWithMetadata xDoc)
        {
            //Persist: PropertyData
            base.toXML(xMultiPlanarSettings, xDoc);

            // global_orientation
            xMultiPlanarSettings.Add(global_orientation.toXML(new XObjectElement("global_orientation", global_orientation.GetType()), xDoc));

            // end_point
            xMultiPlanarSettings.Item("end_pointX", end_point.X);
            xMultiPlanarSettings.Item("end_pointY", end_point.Y);
            xMultiPlanarSettings.Item("end_pointZ", end_point.Z);

            // basal_elevation
            xMultiPlanarSettings.Item("basal_elevation_X", basal_elevation.X);
            xMultiPlanarSettings.Item("basal_elevation_Y", basal_elevation.Y);
            xMultiPlanarSettings.Item("basal_elevation_Z", basal_elevation.Z);

            // multiplanar_units_count
            xMultiPlanarSettings.Item("multiplanar_units_count", multiplanar_units_.Count());

            // multiplanar_units
            XObjectElement xMultiPlanarUnitList = new XObjectElement("MultiPlanarUnitList", typeof(MultiPlanarUnit[]));
            for (int i = 0; i < multiplanar_units_.Count; i++)
            {
                Type eachMultiPlanarUnit = multiplanar_units_[i].GetType();
                XObjectElement xEachMultiPlanarUnit = new XObjectElement("OneUnit", eachMultiPlanarUnit);
                xMultiPlanarUnitList.Add(multiplanar_units_[i].toXML(xEachMultiPlanarUnit, xDoc));

            }
            xMultiPlanarSettings.Add(xMultiPlanarUnitList);

            // is_basal
            xMultiPlanarSettings.Item("is_basal", is_basal);

            // is_max_persistence
            xMultiPlanarSettings.Item("is_max_persistence", is_max_persistence);

            // max_persistence
            xMultiPlanarSettings.Item("max_persistence", max_persistence);

            return xMultiPlanarSettings;
        }

        public override void fromXML(XObjectElement xMultiPlanarSettings, XDocumentWithMetadata xDoc = null)
        {
            // A null element leaves the model unchanged.
            if (xMultiPlanarSettings == null) return;

            //Persist: PropertyData
            base.fromXML(xMultiPlanarSettings, xDoc);

            //Persist: Geometry Specifics

            // global_orientation
            global_orientation.fromXML(xMultiPlanarSettings.ObjectElement("global_orientation"), xDoc);

            // end_point
            end_point = new Point3D();
            // end_point starts fresh at the origin, so a missing key reads as 0, while
            // basal_elevation is updated in place, so a missing key keeps its current value.
            end_point.X = xMultiPlanarSettings.Item("end_pointX", end_point.X);
            end_point.Y = xMultiPlanarSettings.Item("end_pointY", end_point.Y);
            end_point.Z = xMultiPlanarSettings.Item("end_pointZ", end_point.Z);

            // basal_elevation
            basal_elevation.X = xMultiPlanarSettings.Item("basal_elevation_X", basal_elevation.X);
            basal_elevation.Y = xMultiPlanarSettings.Item("basal_elevation_Y", basal_elevation.Y);
            basal_elevation.Z = xMultiPlanarSettings.Item("basal_elevation_Z", basal_elevation.Z);

            // multiplanar_units
            multiplanar_units_ = new ObservableCollection<MultiPlanarUnit>();            
            int count = xMultiPlanarSettings.Item("multiplanar_units_count", 0);
            XObjectElement xMultiPlanarUnitList = xMultiPlanarSettings.ObjectElement("MultiPlanarUnitList");
            if (xMultiPlanarUnitList != null)
            {
                // Each child becomes a new unit with an empty material list and a null material;
                // only material_id is restored, so SyncMaterials has to run before the units show
                // real materials.
                foreach (XObjectElement xUnit in xMultiPlanarUnitList.ObjectElements())
                {
                    MultiPlanarUnit yUnit = new MultiPlanarUnit();
                    yUnit.fromXML(xUnit, xDoc);
                    multiplanar_units_.Add(yUnit);
                }
            }
            // The basal listener is attached only when a unit exists at the basal index; is_basal
            // is assigned afterwards, so its value overrides the basal checkbox state just loaded.
            if (multiplanar_units_.Count > MP_BASAL) multiplanar_units_[MP_BASAL].PropertyChanged += M_PropertyChanged;

            // is_basal
            is_basal = xMultiPlanarSettings.Item("is_basal", is_basal);

            // is_max_persistence
            is_max_persistence = xMultiPlanarSettings.Item("is_max_persistence", is_max_persistence);

            // max_persistence
            max_persistence = xMultiPlanarSettings.Item("max_persistence", max_persistence);
        }

        /// <summary>
        /// Copy constructor: copyProperties does the deep copy and attaches the orientation and
        /// basal listeners to the new objects.
        /// </summary>
        public MultiPlanarModel(MultiPlanarModel other) : base("Wedge Surface", Color.FromArgb(255, 0, 0, 0), "MultiPlanarModel", null)
        {
            FileLabel = "MultiPlanarModel";
            copyProperties(other);
        }

        /// <summary>
        /// default_material is the second entry only when there are more than two materials: with
        /// [A, B, C] every unit starts with B, and with [A, B] every unit starts with null.
        /// </summary>
        public MultiPlanarModel(List<MaterialData> materials_, CAD3DGraph geomGraph) : base("Wedge Surface", Color.FromArgb(255, 0, 0, 0), "MultiPlanarModel", null)
        {
            // setup file_label_
            FileLabel = "MultiPlanarModel";

            // One collection instance is shared by all four units, whereas SyncMaterials and the
            // unit copy constructor give each unit its own copy.
            ObservableCollection<MaterialData> materials = new ObservableCollection<MaterialData>(materials_);
            MaterialData default_material = null;
            if(materials.Count > 2)
            {
                default_material = materials[1];
            }

            // setup global_orientation
            global_orientation = new PlanarDirection();
            global_orientation.DirectionType = PlanarDirectionType.TREND;

            // setup GeomGraph
            GeomGraph = geomGraph;
            // Keeps end_point and basal_elevation fixed in global space when the graph offset moves.
            if(GeomGraph!=null) GeomGraph.PropertyChangedExtended += GeomGraphGlobalOffsetChanged;

 
            // setup max_persistence
            this.max_persistence = 100;

            // setup property listener
            global_orientation.PropertyChanged += Global_orientation_PropertyChanged;

            // setup end_point
            end_point = new Point3D(0,0,0);

            // setup basal_elevation
            basal_elevation = new Point3D(0, 0, 0);

            // initialize multiplanar_units
            multiplanar_units_ = new ObservableCollection<MultiPlanarUnit>();
            // Both joints start at a dip of 20, with dip directions of 220 and 320. They are
            // always checked and their checkbox is hidden.
            MultiPlanarUnit joint1 = new MultiPlanarUnit();
            joint1.name = "Joint 1";
            joint1.material = default_material;
            joint1.orientation = new PlanarDirection();
            joint1.orientation.DipDirection = 220;
            joint1.orientation.Dip = 20;
            joint1.is_checked = true;
            joint1.is_checked_visible = false;
            joint1.is_not_editable = false;
            multiplanar_units_.Add(joint1);
            joint1.materials = materials;
            MultiPlanarUnit joint2 = new MultiPlanarUnit();
            joint2.name = "Joint 2";
            joint2.material = default_material;
            joint2.orientation = new PlanarDirection();
            joint2.orientation.DipDirection = 320;
            joint2.orientation.Dip = 20;
            joint2.is_checked = true;
            joint2.is_checked_visible = false;
            joint2.is_not_editable = false;
            multiplanar_units_.Add(joint2);
            joint2.materials = materials;
            // The basal unit starts flat and is the only unit with a visible checkbox; is_basal_
            // is still false here, so it starts unchecked.
            MultiPlanarUnit basal = new MultiPlanarUnit();
            basal.name = "Basal Joint";
            basal.material = default_material;
            basal.orientation = new PlanarDirection();
            basal.orientation.DipDirection = 0;
            basal.orientation.Dip = 0;
            basal.is_checked = is_basal;
            basal.is_checked_visible = true;
            basal.is_not_editable = false;            
            multiplanar_units_.Add(basal);
            basal.materials = materials;
            // Toggling the basal checkbox then raises basal and isBasalEnabled on the model.
            basal.PropertyChanged += M_PropertyChanged;
            // The intersection line is marked not editable, so its is_combo_enabled stays false
            // while it is checked.
            MultiPlanarUnit intersection_vec = new MultiPlanarUnit();
            intersection_vec.name = "Intersection Line";
            intersection_vec.material = default_material;
            intersection_vec.orientation = new PlanarDirection();
            intersection_vec.orientation.DipDirection = 0;
            intersection_vec.orientation.Dip = 0;
            intersection_vec.is_checked = true;
            intersection_vec.is_checked_visible = false;
            intersection_vec.is_not_editable = true;
            multiplanar_units_.Add(intersection_vec);
            intersection_vec.materials = materials;

            // Runs after the units exist, so it also writes false into the basal checkbox; no
            // is_basal notification is raised because the value does not change.
            is_basal = false;
            is_max_persistence = false;
        }

        /// <summary>
        /// Applies computed results to the first three units (both joints and the basal unit) and
        /// then to the end point and basal Z.
        /// </summary>
        public void copyFromResults(UserDefinedWedgeData w)
        {
            for(int i = 0; i < 3; i++)
            {
                // A material index beyond the unit's list falls back to the first entry: with
                // three materials, an index of 5 selects materials[0], so the list must not be
                // empty.
                multiplanar_units[i].material = w.jnt_mtl[i] >= multiplanar_units[i].materials.Count ? multiplanar_units[i].materials[0] : multiplanar_units[i].materials[w.jnt_mtl[i]];
                multiplanar_units[i].orientation.X = w.jnt_n[i].X;
                multiplanar_units[i].orientation.Y = w.jnt_n[i].Y;
                multiplanar_units[i].orientation.Z = w.jnt_n[i].Z;
                if(i == MP_BASAL)
                {
                    multiplanar_units[i].is_checked = w.hasBasal;                    
                }                
            }
            // is_basal is only ever raised to true here; when hasBasal is false it keeps its
            // previous value, although the basal checkbox has already been cleared above.
            if(w.hasBasal)
                is_basal = true; 
            
            // These writes change the stored point in place and raise nothing; notify_z is the way
            // to refresh end_z_ui afterwards.
            end_point.X = w.Endpoint.X;
            end_point.Y = w.Endpoint.Y;
            end_point.Z = w.Endpoint.Z;
            basal_elevation.Z = w.basal_elevation;
        }

        private void GeomGraphGlobalOffsetChanged(object sender, PropertyChangedExtendedEventArgs args)
        {
            // Other graph properties are ignored; only a global offset change moves the stored
            // points.
            if (args.PropertyName == CAD3DGraph.GLOBAL_OFFSET)
            {
                // Moves the points by the old offset minus the new one, so their global positions
                // stay the same. Offset Z going from 0 to 10 moves a local Z of 50 to 40.
                Vector3D prev = (Vector3D)args.OldValue;
                Vector3D curr = GeomGraph.GlobalOffset;
                end_point = end_point + prev - curr;
                basal_elevation = basal_elevation + prev - curr;
            }
        }

        /// <summary>
        /// Any property change on the basal unit raises both names, whatever property actually
        /// changed.
        /// </summary>
        private void M_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("basal");
            RaisePropertyChanged("isBasalEnabled");
        }

        private void Global_orientation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the direction type is copied to every unit's orientation; changes to the global
            // dip or dip direction do not reach the units.
            if (e.PropertyName == "DirectionType")
            {
                foreach (var unit in multiplanar_units)
                {
                    unit.orientation.DirectionType = global_orientation.DirectionType;
                }
                RaisePropertyChanged("isTrend");
                RaisePropertyChanged("isVector");
            }
        }

        /// <summary>
        /// Raises end_z_ui on demand, because writes to end_point, for example in copyFromResults,
        /// raise no notification of their own.
        /// </summary>
        public void notify_z()
        {
            RaisePropertyChanged("end_z_ui");
        }

        public override void copyFrom(PropertyData other)
        {
            copyProperties(other);
        }

        /// <summary>
        /// other_ must be a MultiPlanarModel holding at least three units, because the basal
        /// listener is attached by index.
        /// </summary>
        public override void copyProperties(PropertyData other_)
        {
            MultiPlanarModel other = other_ as MultiPlanarModel;

            // Detaching first stops this model from listening to both the old graph and the new
            // one.
            if (GeomGraph != null) GeomGraph.PropertyChangedExtended -= GeomGraphGlobalOffsetChanged;

            copyPropertyDataFrom(other);
            GeomGraph = other.GeomGraph;
            if (GeomGraph != null) GeomGraph.PropertyChangedExtended += GeomGraphGlobalOffsetChanged;

            // A new orientation gets only the type, dip and dip direction, and the listener is
            // attached to that new object.
            global_orientation = new PlanarDirection();
            global_orientation.DirectionType = other.global_orientation.DirectionType;
            global_orientation.Dip = other.global_orientation.Dip;
            global_orientation.DipDirection = other.global_orientation.DipDirection;
            global_orientation.PropertyChanged += Global_orientation_PropertyChanged;

            end_point = new Point3D(other.end_point.X, other.end_point.Y, other.end_point.Z);            

            multiplanar_units_ = new ObservableCollection<MultiPlanarUnit>();
            foreach(MultiPlanarUnit one in other.multiplanar_units_)
            {
                // The unit copy constructor gives each copy its own orientation and material list,
                // but the MaterialData objects themselves are shared with the source.
                multiplanar_units_.Add(new MultiPlanarUnit(one));                
            }
            multiplanar_units_[MP_BASAL].PropertyChanged += M_PropertyChanged;

            is_max_persistence = other.is_max_persistence;
            // This is set after the units are rebuilt, so the value is also pushed into the new
            // basal checkbox.
            is_basal = other.is_basal;
            max_persistence = other.max_persistence;
            basal_elevation = new Point3D(other.basal_elevation.X, other.basal_elevation.Y, other.basal_elevation.Z);
        }

        public override object Clone()
        {
            // Goes through the copy constructor, so the clone shares the geometry graph and
            // materials but gets its own units, points and orientation.
            return new MultiPlanarModel(this);
        }

        public bool isBasalEnabled
        {
            get
            {
                // Reports false when fewer than three units exist, such as after loading a list
                // that is too short, instead of indexing past the end.
                return multiplanar_units_.Count  >= 3 && multiplanar_units_[MP_BASAL].is_checked;
            }
        }
        #endregion
    }
}
