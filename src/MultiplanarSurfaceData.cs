/*
 * Holds the settings of a multiplanar surface: a material ID, an offset and an active flag on top
 * of PropertyData's name and colour. The settings can be built from values, copied from another
 * instance or reset to defaults. They are saved to and restored from XML under the keys toXML
 * writes. Static helpers give default colours from a three-entry palette.
 */
using System.Windows.Media;
using RFC;


namespace Slide3
{
    public class MultiplanarSurfaceData : PropertyData
    {

        /// <summary>
        /// Palette cycled by getDefaultColor(int); its length is the modulus used there.
        /// </summary>
        private static Color[] _DEFAULT_COLOURS = new Color[]
        {
            Color.FromArgb(255,102,0,0),
            Color.FromArgb(255,153,0,0),
            Color.FromArgb(255,204,0,0),
        };
        public const string MULTIPLANAR_SURFACE_STRING = "Multiplanar Surface";
        private double _offset;
        private bool _isActive = true;


        #region Constructors

        /// <summary>
        /// The property type and the file label are both set to MULTIPLANAR_SURFACE_STRING.
        /// </summary>
        public MultiplanarSurfaceData(string name, Color colour, string mat_id,double offset, bool is_active) :
            base(name, colour,MULTIPLANAR_SURFACE_STRING)
        {
            FileLabel = MULTIPLANAR_SURFACE_STRING;
            MaterialID = mat_id;
            Offset = offset;
            _isActive = is_active;
        }

        /// <summary>
        /// Takes the property type from the source rather than from the constant, while the file
        /// label is still reset to the constant.
        /// </summary>
        public MultiplanarSurfaceData(MultiplanarSurfaceData w) : base(w.Name, w.Colour, w.PropertyType)
        {
            FileLabel = MULTIPLANAR_SURFACE_STRING;
            this.MaterialID = w.MaterialID;
            Offset = w.Offset;
            _isActive = w.IsActive;
        }

        /// <summary>
        /// Defaults are a black colour, empty name and material, offset 1, and active.
        /// </summary>
        public MultiplanarSurfaceData() :
            base("",Color.FromArgb(255,0,0,0),MULTIPLANAR_SURFACE_STRING)
        {
            FileLabel = MULTIPLANAR_SURFACE_STRING;
            MaterialID = "";
            Offset = 1;
            _isActive = true;
        }

        #endregion


        #region Copying and Cloning

        public override void copyProperties(PropertyData other)
        {
            // Other property types are ignored with no change. Name and colour are not copied
            // here; only material, offset and active state are.
            if (!(other is MultiplanarSurfaceData)) return;
            MultiplanarSurfaceData other2 = other as MultiplanarSurfaceData;
            MaterialID = other2.MaterialID;
            Offset = other2.Offset;
            // The active flag is set through the field, so no IsActive change notification is
            // raised, whereas the Offset setter above raises one.
            _isActive = other2._isActive;
        }

        public override object Clone()
        {
            return new MultiplanarSurfaceData(this);
        }

        #endregion
             

        #region File IO Methods

        public override void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xData, xDoc);
            // Each read passes the current value along with its key. The keys match the ones toXML
            // writes, so a save followed by a load restores all three settings.
            MaterialID = xData.Item("MaterialID", this.MaterialID);
            Offset = xData.Item("Offset", Offset);
            _isActive = xData.Item("IsActive", _isActive);
        }

        public override XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xData, xDoc);
            xData.Item("MaterialID", MaterialID); 
            xData.Item("Offset", Offset);
            xData.Item("IsActive", _isActive);
            return xData;
        }

        #endregion

        #region Public Members

        public string MaterialID { get; set; }

        public double Offset
        {
            get { return _offset; }
            set { _offset = value; RaisePropertyChanged("Offset"); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; RaisePropertyChanged("IsActive"); }
        }

        public static Color getDefaultColor()
        {
            return _DEFAULT_COLOURS[0];
        }

        /// <summary>
        /// Picks a colour by cycling the palette; for example, indx 4 gives entry 4 % 3 = 1. A
        /// negative index gives a negative remainder and so an out-of-range array access.
        /// </summary>
        public static Color getDefaultColor(int indx)
        {
            return _DEFAULT_COLOURS[indx % _DEFAULT_COLOURS.Length];
        }
        #endregion

        public override string GetContextIndependentIconPath()
        {
       
           return  "/RFCUserInterface;component/Icons/mag_glass.ico";
            
        }
    }
}
