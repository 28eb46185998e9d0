/*
 * Holds the display settings for slip-surface results: a colour per analysis method, the FOS label
 * font, the sliding-arrow style, several show toggles, a model offset, outline thicknesses and the
 * external-cut transparency. Each setter stores a value and raises change notification only when
 * the value differs. Properties that are views of one field raise every name that depends on it.
 * restore_default writes most backing fields directly, so it raises notifications only through
 * FOSFontTypeStr, and the constructor relies on it for the initial values. toXML and fromXML use
 * the same keys, and fromXML assigns through the setters so listeners see the loaded changes.
 */
using RFC;
using System.Windows.Media;

namespace Slide3
{
    public class SurfaceResultDisplayData : PropertyChangedRaiser
    {
        //Default Values
        public static Color DEFAULT_FONT_COLOR = System.Drawing.Color.Black.ToMediaColor();

        /// <summary>
        /// Dark-theme counterpart, read only by FontIsDefault; restore_default assigns
        /// DEFAULT_FONT_COLOR whatever the theme.
        /// </summary>
        public static Color DEFAULT_DARKMODE_FONT_COLOR = System.Drawing.Color.White.ToMediaColor();

        //Private Members
        private Color _bishopDisplayColour;

        private Color _gleDisplayColour;

        private Color _janbuDisplayColour;

        private Color _spencerDisplayColour;

        /// <summary>
        /// Last FontFamily passed to FOSFontType. The getter does not read it and instead builds a
        /// new FontFamily from _fosFontTypeStr, so the string is the stored value that counts.
        /// </summary>
        private FontFamily _fosFontType;

        private string _fosFontTypeStr;

        private Color _fosFontColor;

        /// <summary>
        /// _fosFontSize and _slidingArrowSize use the same FontSizeType scale, and restore_default
        /// sets both to Normal.
        /// </summary>
        private RFC.InfoFile.FontSizeType _fosFontSize;

        private bool _showFOSLabel;

        private bool _showSlidingArrow;

        private bool _showLinesToCOR;

        private bool _showBoltColumnForce;

        private bool _showColumnBaseGrid;

        /// <summary>
        /// Neither the constructor nor restore_default sets this field, so it starts at zero and
        /// keeps its value across restores.
        /// </summary>
        private double _modelOffset;

        private bool _drawMaterialColors;

        /// <summary>
        /// Fraction of the external surface that is transparent. ExternalTransparencyDisplay and
        /// ExternalTransparencyPercent are both computed from this one field.
        /// </summary>
        private double _externalTransparency = 0.15;

        private bool _displayAsInset;

        private bool _hideRelatedExternalCut;

        private double _innerOutlineThickness;

        private double _outerOutlineThickness;

        private RFC.InfoFile.FontSizeType _slidingArrowSize;

        private Color _slidingArrowColour;

        /// <summary>
        /// The three assignments are repeated inside restore_default, which then sets the remaining
        /// defaults, including the font name through its property.
        /// </summary>
        public SurfaceResultDisplayData()
        {
            _externalTransparency = 0.15;
            _innerOutlineThickness = 5.0;
            _outerOutlineThickness = 10.0;
            restore_default();
        }

        public Color BishopDisplayColour
        {
            get
            {
                return _bishopDisplayColour;
            }

            set
            {
                // The simple setters all follow this pattern: compare, store, then notify under
                // the property's own name.
                if (_bishopDisplayColour != value)
                {
                    _bishopDisplayColour = value;
                    RaisePropertyChanged("BishopDisplayColour");
                }
            }
        }

        public Color GLEDisplayColour
        {
            get
            {
                return _gleDisplayColour;
            }

            set
            {
                if (_gleDisplayColour != value)
                {
                    _gleDisplayColour = value;
                    RaisePropertyChanged("GLEDisplayColour");
                }
            }
        }

        public Color JanbuDisplayColour
        {
            get
            {
                return _janbuDisplayColour;
            }

            set
            {
                if (_janbuDisplayColour != value)
                {
                    _janbuDisplayColour = value;
                    RaisePropertyChanged("JanbuDisplayColour");
                }
            }
        }

        public Color SpencerDisplayColour
        {
            get
            {
                return _spencerDisplayColour;
            }

            set
            {
                if (_spencerDisplayColour != value)
                {
                    _spencerDisplayColour = value;
                    RaisePropertyChanged("SpencerDisplayColour");
                }
            }
        }

        /// <summary>
        /// Each read creates a new FontFamily from FOSFontTypeStr, so two reads return different
        /// instances with the same family name.
        /// </summary>
        public FontFamily FOSFontType
        {
            get
            {
                return new FontFamily(FOSFontTypeStr);
            }

            set
            {
                // The second clause resyncs the name when the object matches but the stored string
                // does not, for example after FOSFontTypeStr was set directly. Both names are
                // raised because FOSFontType and FOSFontTypeStr read the same string.
                if (_fosFontType != value || (value != null && _fosFontTypeStr != value.ToString()))
                {
                    _fosFontType = value;
                    _fosFontTypeStr = _fosFontType.ToString();
                   RaisePropertyChanged("FOSFontType");
                   RaisePropertyChanged("FOSFontTypeStr");
                }
            }
        }

        public string FOSFontTypeStr
        {
            get
            {
                return _fosFontTypeStr;
            }

            set
            {
                // Raises FOSFontType as well, since that getter is derived from this string;
                // restore_default goes through this setter to set "Arial".
                if (_fosFontTypeStr != value)
                {
                    _fosFontTypeStr = value;
                    RaisePropertyChanged("FOSFontTypeStr");
                    RaisePropertyChanged("FOSFontType");
                }
            }
        }

        public Color FOSFontColor
        {
            get
            {
                return _fosFontColor;
            }

            set
            {
                if (_fosFontColor != value)
                {
                    _fosFontColor = value;
                    RaisePropertyChanged("FOSFontColor");
                }
            }
        }

        public RFC.InfoFile.FontSizeType FOSFontSize
        {
            get
            {
                return _fosFontSize;
            }

            set
            {
                if (_fosFontSize != value)
                {
                    _fosFontSize = value;
                    RaisePropertyChanged("FOSFontSize");
                }
            }
        }

        public bool ShowFOSLabel
        {
            get
            {
                return _showFOSLabel;
            }

            set
            {
                if (_showFOSLabel != value)
                {
                    _showFOSLabel = value;
                    RaisePropertyChanged("ShowFOSLabel");
                }
            }
        }

        public bool ShowSlidingArrow
        {
            get
            {
                return _showSlidingArrow;
            }

            set
            {
                if (_showSlidingArrow != value)
                {
                    _showSlidingArrow = value;
                    RaisePropertyChanged("ShowSlidingArrow");
                }
            }
        }

        public bool ShowLinesToCOR
        {
            get
            {
                return _showLinesToCOR;
            }

            set
            {
                if (_showLinesToCOR != value)
                {
                    _showLinesToCOR = value;
                    RaisePropertyChanged("ShowLinesToCOR");
                }
            }
        }

        public bool ShowBoltColumnForce
        {
            get
            {
                return _showBoltColumnForce;
            }

            set
            {
                if (_showBoltColumnForce != value)
                {
                    _showBoltColumnForce = value;
                    RaisePropertyChanged("ShowBoltColumnForce");
                }
            }
        }

        public bool ShowColumnBaseGrid
        {
            get
            {
                return _showColumnBaseGrid;
            }

            set
            {
                if (_showColumnBaseGrid != value)
                {
                    _showColumnBaseGrid = value;
                    RaisePropertyChanged("ShowColumnBaseGrid");
                }
            }
        }

        public double ModelOffset
        {
            get
            {
                return _modelOffset;
            }

            // Unlike most setters here, the notification carries the previous and the new offset.
            set
            {
                if (_modelOffset != value)
                {
                    var old_value = _modelOffset;
                    _modelOffset = value;
                    RaisePropertyChanged("ModelOffset", old_value, value);
                }
            }
        }

        public bool DrawMaterialColors
        {
            get
            {
                return _drawMaterialColors;
            }

            set
            {
                if (_drawMaterialColors != value)
                {
                    _drawMaterialColors = value;
                    RaisePropertyChanged("DrawMaterialColors");
                }
            }
        }

        public double ExternalTransparency
        {
            get
            {
                return _externalTransparency;
            }

            // Also raises ExternalTransparencyPercent, because that value is derived from this
            // field.
            set
            {
                if (_externalTransparency != value)
                {
                    _externalTransparency = value;
                    RaisePropertyChanged("ExternalTransparency");
                    RaisePropertyChanged("ExternalTransparencyPercent");
                }
            }
        }

        /// <summary>
        /// A percentage of opacity, not of transparency: a stored transparency of 0.15 gives a
        /// display value of 0.85 and a percent of 85.
        /// </summary>
        public double ExternalTransparencyPercent
        {
            get
            {
                return ExternalTransparencyDisplay * 100;
            }

            // Converts the value to a fraction and passes it to ExternalTransparencyDisplay, which
            // stores 1 minus it, so setting 40 stores 0.6. The display setter already raises this
            // name, so a change raises it twice.
            set
            {
                if (ExternalTransparencyDisplay != value / 100.0)
                {
                    ExternalTransparencyDisplay = value / 100.0;
                    RaisePropertyChanged("ExternalTransparencyPercent");
                }
            }
        }

        /// <summary>
        /// Opacity view of the stored transparency. The getter returns 1 minus the field and the
        /// setter stores 1 minus the value, so each undoes the other.
        /// </summary>
        public double ExternalTransparencyDisplay
        {
            get
            {
                return 1 - _externalTransparency;
            }

            set
            {
                // The comparison uses the stored form, so a value whose complement equals the
                // current field changes nothing and raises nothing.
                if (_externalTransparency != 1 - value)
                {
                    _externalTransparency = 1 - value;
                    RaisePropertyChanged("ExternalTransparencyDisplay");
                    RaisePropertyChanged("ExternalTransparency");
                    RaisePropertyChanged("ExternalTransparencyPercent");
                }
            }
        }

        public bool DisplayAsInset
        {
            get
            {
                return _displayAsInset;
            }

            set
            {
                if (_displayAsInset != value)
                {
                    _displayAsInset = value;
                    RaisePropertyChanged("DisplayAsInset");
                }
            }
        }

        public bool HideRelatedExternalCut
        {
            get
            {
                return _hideRelatedExternalCut;
            }

            set
            {
                if (_hideRelatedExternalCut != value)
                {
                    _hideRelatedExternalCut = value;
                    RaisePropertyChanged("HideRelatedExternalCut");
                }
            }
        }

        /// <summary>
        /// Starts at 5, set by both the constructor and restore_default.
        /// </summary>
        public double InnerOutlineThickness
        {
            get
            {
                return _innerOutlineThickness;
            }
            set
            {
                if (_innerOutlineThickness != value)
                {
                    _innerOutlineThickness = value;
                    RaisePropertyChanged("InnerOutlineThickness");
                }
            }
        }

        /// <summary>
        /// Starts at 10, set by both the constructor and restore_default.
        /// </summary>
        public double OuterOutlineThickness
        {
            get
            {
                return _outerOutlineThickness;
            }
            set
            {
                if (_outerOutlineThickness != value)
                {
                    _outerOutlineThickness = value;
                    RaisePropertyChanged("OuterOutlineThickness");
                }
            }
        }

        public RFC.InfoFile.FontSizeType SlidingArrowSize
        {
            get
            {
                return _slidingArrowSize;
            }

            set
            {
                if (_slidingArrowSize != value)
                {
                    _slidingArrowSize = value;
                    RaisePropertyChanged("SlidingArrowSize");
                }
            }
        }

        public Color SlidingArrowColour
        {
            get
            {
                return _slidingArrowColour;
            }

            set
            {
                if (_slidingArrowColour != value)
                {
                    _slidingArrowColour = value;
                    RaisePropertyChanged("SlidingArrowColour");
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the colour is checked against black in the default
        /// theme and against white otherwise. For example, white text in the dark theme gives true,
        /// and black text in the dark theme gives false.
        /// </summary>
        public bool FontIsDefault(bool is_default_theme)
        {
            return is_default_theme && _fosFontColor == DEFAULT_FONT_COLOR || !is_default_theme && _fosFontColor == DEFAULT_DARKMODE_FONT_COLOR;
        }

        /// <summary>
        /// Writes backing fields directly, so bound views are not told about these resets. Only the
        /// font name, set through FOSFontTypeStr, raises FOSFontTypeStr and FOSFontType.
        /// ModelOffset and HideRelatedExternalCut keep their current values.
        /// </summary>
        public void restore_default()
        {
            _showFOSLabel = false;
            _showSlidingArrow = false; _showLinesToCOR = false; _showBoltColumnForce = false;
            _showColumnBaseGrid = false;
            _drawMaterialColors = false;
            // Each method colour here is fully opaque, with alpha 255.
            _bishopDisplayColour = Color.FromArgb(255, 255, 0, 128);
            _externalTransparency = 0.15;
            _innerOutlineThickness = 5;
            _outerOutlineThickness = 10;
            _gleDisplayColour = Color.FromArgb(255, 3, 207, 252);
            _janbuDisplayColour =Color.FromArgb(255, 161, 102, 255);
            _spencerDisplayColour = Color.FromArgb(255, 250, 155, 82);

            _fosFontColor = DEFAULT_FONT_COLOR;
            FOSFontTypeStr = "Arial";
            _fosFontSize = RFC.InfoFile.FontSizeType.Normal;
            _slidingArrowSize = RFC.InfoFile.FontSizeType.Normal;
            _slidingArrowColour = DEFAULT_FONT_COLOR;
            _displayAsInset = false;
        }


        /// <summary>
        /// Writes the settings as keyed items on the given element and returns that same element.
        /// The Bishop colour uses the key "DisplayColor", which fromXML must read back under the
        /// same name. The font is stored by name only, through FOSFontTypeStr.
        /// </summary>
        public RFC.XObjectElement toXML(RFC.XObjectElement xSurfaceDisplayOptions, RFC.XDocumentWithMetadata xDoc)
        {
            xSurfaceDisplayOptions.Item("DisplayColor", BishopDisplayColour);
            xSurfaceDisplayOptions.Item("GLEDisplayColour", GLEDisplayColour);
            xSurfaceDisplayOptions.Item("JanbuDisplayColour", JanbuDisplayColour); 
            xSurfaceDisplayOptions.Item("SpencerDisplayColour", SpencerDisplayColour);
            xSurfaceDisplayOptions.Item("ShowFOSLabel", ShowFOSLabel);
            xSurfaceDisplayOptions.Item("ShowSlidingArrow", ShowSlidingArrow);
            xSurfaceDisplayOptions.Item("ShowLinesToCOR", ShowLinesToCOR);
            xSurfaceDisplayOptions.Item("ShowColumnBaseGrid", ShowColumnBaseGrid);
            xSurfaceDisplayOptions.Item("ModelOffset", ModelOffset);
            xSurfaceDisplayOptions.Item("DrawMaterialColors", DrawMaterialColors);
            xSurfaceDisplayOptions.Item("ExternalTransparency", ExternalTransparency);
            xSurfaceDisplayOptions.Item("InnerOutlineThickness", InnerOutlineThickness);
            xSurfaceDisplayOptions.Item("OuterOutlineThickness", OuterOutlineThickness);
            xSurfaceDisplayOptions.Item("DisplayAsInset", DisplayAsInset);
            xSurfaceDisplayOptions.Item("FOSFontTypeStr", FOSFontTypeStr);
            xSurfaceDisplayOptions.Item("FOSFontColor", FOSFontColor);
            xSurfaceDisplayOptions.Item("FOSFontSize", FOSFontSize);
            xSurfaceDisplayOptions.Item("SlidingArrowSize", SlidingArrowSize);
            xSurfaceDisplayOptions.Item("SlidingArrowColour", SlidingArrowColour);

            return xSurfaceDisplayOptions;
        }

        /// <summary>
        /// A null element leaves every setting unchanged. Each read passes the key together with
        /// the property's current value, and the result is assigned through the setter. Only
        /// settings whose value changes raise notifications, and setting FOSFontTypeStr also
        /// notifies FOSFontType.
        /// </summary>
        public void fromXML(RFC.XObjectElement xSurfaceDisplayOptions, RFC.XDocumentWithMetadata xDoc = null)
        {
            if (xSurfaceDisplayOptions == null)
            {
                return;
            }
            BishopDisplayColour = xSurfaceDisplayOptions.Item("DisplayColor", BishopDisplayColour);
            GLEDisplayColour = xSurfaceDisplayOptions.Item("GLEDisplayColour", GLEDisplayColour);
            JanbuDisplayColour = xSurfaceDisplayOptions.Item("JanbuDisplayColour", JanbuDisplayColour);
            SpencerDisplayColour = xSurfaceDisplayOptions.Item("SpencerDisplayColour", SpencerDisplayColour);
            ShowFOSLabel = xSurfaceDisplayOptions.Item("ShowFOSLabel", ShowFOSLabel);
            ShowSlidingArrow = xSurfaceDisplayOptions.Item("ShowSlidingArrow", ShowSlidingArrow);
            ShowLinesToCOR = xSurfaceDisplayOptions.Item("ShowLinesToCOR", ShowLinesToCOR);
            ShowColumnBaseGrid = xSurfaceDisplayOptions.Item("ShowColumnBaseGrid", ShowColumnBaseGrid);
            ModelOffset = xSurfaceDisplayOptions.Item("ModelOffset", ModelOffset);
            DrawMaterialColors = xSurfaceDisplayOptions.Item("DrawMaterialColors", DrawMaterialColors);
            // Loading into ExternalTransparency also raises ExternalTransparencyPercent through
            // that setter.
            ExternalTransparency = xSurfaceDisplayOptions.Item("ExternalTransparency", ExternalTransparency);
            InnerOutlineThickness = xSurfaceDisplayOptions.Item("InnerOutlineThickness", InnerOutlineThickness);
            OuterOutlineThickness = xSurfaceDisplayOptions.Item("OuterOutlineThickness", OuterOutlineThickness);
            DisplayAsInset = xSurfaceDisplayOptions.Item("DisplayAsInset", DisplayAsInset);
            FOSFontTypeStr = xSurfaceDisplayOptions.Item("FOSFontTypeStr", FOSFontTypeStr);
            FOSFontColor = xSurfaceDisplayOptions.Item("FOSFontColor", FOSFontColor);
            FOSFontSize = xSurfaceDisplayOptions.Item("FOSFontSize", FOSFontSize);
            SlidingArrowSize = xSurfaceDisplayOptions.Item("SlidingArrowSize", SlidingArrowSize);
            SlidingArrowColour = xSurfaceDisplayOptions.Item("SlidingArrowColour", SlidingArrowColour); 
        }
    }
}
