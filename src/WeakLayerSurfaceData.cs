/*
 * Holds the data of a weak layer surface: a material ID and active and suppress flags, on top of
 * PropertyData's name and colour. The data can be built from values, copied or given defaults. It
 * is saved to and restored from XML under the keys toXML writes. Static helpers supply default
 * colours and report whether a material ID in a given list has infinite strength.
 * WeakLayerSurfaceByLocationData builds on this class and keeps its own file label, defined here.
 */
using System;
using System.Windows.Media;
using System.Collections.ObjectModel;
using RFC;

namespace Slide3
{
    public class WeakLayerSurfaceData : PropertyData 
    {
        public string MaterialID { get; set; }

        /// <summary>
        /// The flags are set through their fields in the constructors, copyProperties and fromXML,
        /// so only the property setters raise change notifications.
        /// </summary>
        private bool _isActive = true;
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; RaisePropertyChanged("IsActive"); }
        }

        private bool _suppress;
        public bool Suppress
        {
            get { return _suppress; }
            set { _suppress = value; RaisePropertyChanged("Suppress"); }
        }

        private static Color[] _DEFAULT_COLOURS = new Color[]
        {
            Color.FromArgb(255,102,0,0),
            Color.FromArgb(255,153,0,0),
            Color.FromArgb(255,204,0,0),
        };

        public static Color getDefaultColor()
        {
            return _DEFAULT_COLOURS[0];
        }

        /// <summary>
        /// Picks a colour by cycling the three-entry palette; for example, indx 5 gives entry 5 % 3
        /// = 2. A negative index gives a negative remainder and so an out-of-range array access.
        /// </summary>
        public static Color getDefaultColor(int indx)
        {
            return _DEFAULT_COLOURS[indx % _DEFAULT_COLOURS.Length];
        }

        public WeakLayerSurfaceData(string name, Color colour, string mat_id, bool is_active, bool suppress) : 
            base(name, colour, WEAKLAYER_SURFACE_STRING)
        {
            FileLabel = WEAKLAYER_SURFACE_STRING;
            MaterialID = mat_id;
            _isActive = is_active;
            _suppress = suppress;
        }

        /// <summary>
        /// Takes the property type from the source, so a copy keeps whatever type string the
        /// original was built with.
        /// </summary>
        public WeakLayerSurfaceData(WeakLayerSurfaceData w) : base(w.Name, w.Colour, w.PropertyType)
        {
           
            FileLabel = WEAKLAYER_SURFACE_STRING;
            MaterialID = w.MaterialID;
            _isActive = w.IsActive;
            _suppress = w.Suppress;
        }

        public WeakLayerSurfaceData() :
            base("", Color.FromArgb(255, 0, 0, 0), WEAKLAYER_SURFACE_STRING)
        {

            FileLabel = WEAKLAYER_SURFACE_STRING;
            MaterialID = "";
            _isActive = true;
            _suppress = false;
        }


        #region Copying and Cloning

        public override void copyProperties(PropertyData other)
        {
            // Sources of another property type leave this object unchanged; name and colour are
            // not part of the copy.
            if (!(other is WeakLayerSurfaceData)) return;
            WeakLayerSurfaceData other2 = other as WeakLayerSurfaceData;
            MaterialID = other2.MaterialID;
            _isActive = other2._isActive;
            _suppress = other2._suppress;
        }

        public override Object Clone()
        {
            return new WeakLayerSurfaceData(this);
        }

        #endregion

        #region File IO Methods

        public override void fromXML(XObjectElement xWaterData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xWaterData, xDoc);
            // Each read passes the current value along with its key. The keys match those toXML
            // writes, so material and both flags round-trip.
            MaterialID = xWaterData.Item("MaterialID", this.MaterialID);
            _isActive = xWaterData.Item("IsActive", _isActive);
            _suppress= xWaterData.Item("Suppress", _suppress);
        }

        public override XObjectElement toXML(XObjectElement xWaterData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xWaterData, xDoc);
            xWaterData.Item("MaterialID", MaterialID);
            xWaterData.Item("IsActive", _isActive);
            xWaterData.Item("Suppress", _suppress);
            return xWaterData;
        }

        #endregion

        public override string GetContextIndependentIconPath()
        {
         
            return "/Slide3/Icons/weaklayer.ico";
            
        }

        public const string WEAKLAYER_SURFACE_STRING = "Weak Layer Surface";
        public const string WEAKLAYER_SURFACE_BY_LOCATION_STRING = "Weak Layer Surface By Location";

        /// <summary>
        /// The first material whose ID matches decides the result. A missing ID, or a matching
        /// material of any other strength type, gives false; a null list throws when enumerated.
        /// </summary>
        public static bool isMaterialInfiniteStrength(string MaterialID, 
            ObservableCollection<MaterialData> material_list)
        {
            foreach (MaterialData material in material_list)
            {
                if (material.ID ==  MaterialID)
                {
                    return (material.StrengthType == MaterialStrengthType.INFINITE_STRENGTH);                    
                }
            }
            return false;
        }
    }
}
