/*
 * Holds one planar unit of the model: its name, its orientation, its chosen material and the list
 * that material is chosen from, plus checkbox flags for a bound view. The material setter keeps
 * material_id in step, so the id survives saving and loading and can be resolved back into a
 * material later. toXML writes a marker id for derived materials. A change to is_checked raises
 * notifications for both itself and is_combo_enabled.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using RFC;


namespace Slide3
{
    public class MultiPlanarUnit : INotifyPropertyChanged
    {
        MaterialData material_ { get; set; }
        /// <summary>
        /// This field can be written directly; fromXML and the copy constructor do so, and those
        /// writes raise no notification.
        /// </summary>
        public bool is_checked_ = true;

        public ObservableCollection<MaterialData> materials { get; set; }
        public string name { get; set; }
        public string material_id { get; private set; }
        public MaterialData material 
        { 
            get => material_;
            set
            {                
                // Setting the same reference again returns early and leaves material_id untouched;
                // a null value clears the id to an empty string.
                if(value == material_)
                {
                    return;
                }
                material_ = value;
                if( value != null)
                {
                    material_id = material.ID;
                }
                else
                {
                    material_id = "";
                }
            }
        }        
        public PlanarDirection orientation { get; set; }
        public bool is_not_editable { get; set; }
        public bool is_checked
        {
            get => is_checked_;
            set
            {
                // is_combo_enabled depends on is_checked, so both are raised, and only on a real
                // change.
                if (value != is_checked_)
                {
                    is_checked_ = value;
                    OnPropertyChanged("is_checked");
                    OnPropertyChanged("is_combo_enabled");
                }
            }
        }
        /// <summary>
        /// Disabled when unchecked or when marked not editable, as the intersection line is.
        /// </summary>
        public bool is_combo_enabled { get => is_checked && !is_not_editable; }
        public bool is_checked_visible { get; set; }

        /// <summary>
        /// orientation must be non-null, which the constructors ensure; only material_id is read,
        /// so material remains unresolved until SyncMaterials runs.
        /// </summary>
        public void fromXML(XObjectElement xMultiPlanarUnit, XDocumentWithMetadata xDoc)
        {
            name = xMultiPlanarUnit.Item("name", name);
            orientation.fromXML(xMultiPlanarUnit.ObjectElement("unit_orientation"), xDoc);
            is_not_editable = xMultiPlanarUnit.Item("is_not_editable", is_not_editable);
            is_checked_ = xMultiPlanarUnit.Item("is_checked_", is_checked_);
            is_checked_visible = xMultiPlanarUnit.Item("is_checked_visible", is_checked_visible);
            material_id = xMultiPlanarUnit.Item("material_id", material_id);
        }

        public XObjectElement toXML(XObjectElement xMultiPlanarUnit, XDocumentWithMetadata xDoc)
        {
            xMultiPlanarUnit.Item("name", name);
            xMultiPlanarUnit.Add(orientation.toXML(new XObjectElement("unit_orientation", orientation.GetType()), xDoc));
            xMultiPlanarUnit.Item("is_not_editable", is_not_editable);
            xMultiPlanarUnit.Item("is_checked_", is_checked_);
            xMultiPlanarUnit.Item("is_checked_visible", is_checked_visible);
            // A derived material is saved as the marker that SyncMaterials recognises. With no
            // material, the stored id is written instead, so an id that was never resolved
            // survives a save.
            if (material != null && material.isDerivedMaterial)
            {
                xMultiPlanarUnit.Item("material_id", "isDerivedMaterial");
            }
            else
            {
                xMultiPlanarUnit.Item("material_id", material != null ? material.ID : material_id);
            }
            return xMultiPlanarUnit;
        }

        public MultiPlanarUnit()
        {
            orientation = new PlanarDirection();
            materials = new ObservableCollection<MaterialData>();
        }

        /// <summary>
        /// Copies the material list without sharing it, and builds a new orientation with the
        /// direction type, dip and dip direction.
        /// </summary>
        public MultiPlanarUnit(MultiPlanarUnit other)
        {
            materials = new ObservableCollection<MaterialData>(other.materials);
            material = other.material;
            name = other.name;
            // material_id is copied after material, so a source with a null material but an id of
            // "X" keeps "X" instead of the empty string the setter would leave.
            material_id = other.material_id;
            orientation = new PlanarDirection();
            orientation.DirectionType = other.orientation.DirectionType;
            orientation.Dip = other.orientation.Dip;
            orientation.DipDirection = other.orientation.DipDirection;
            is_not_editable = other.is_not_editable;
            is_checked_ = other.is_checked_;
            is_checked_visible = other.is_checked_visible;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// new_val is not passed on; subscribers receive only the property name.
        /// </summary>
        private void OnPropertyChanged(string prop, object new_val = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
