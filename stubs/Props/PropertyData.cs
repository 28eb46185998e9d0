// Stand-in for the framework's property model (namespace RFC): the property base classes and property interfaces.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace RFC
{
    /// <summary>
    /// Base of every property that can be applied to geometry: identity, name, colour, type labels,
    /// the owning project, copying and XML persistence of those base values.
    /// </summary>
    public abstract partial class PropertyData : PropertyChangedRaiser
    {
        private string _id = Guid.NewGuid().ToString();
        private string _name;
        private Color _colour;

        protected PropertyData(string name, Color colour, string propertyType, IStagedProject project = null)
        {
            _name = name;
            _colour = colour;
            PropertyType = propertyType;
            FileLabel = propertyType;
            StagedProject = project;
        }

        protected PropertyData(string propertyType, IStagedProject project = null)
            : this("", Color.FromArgb(255, 0, 0, 0), propertyType, project)
        {
        }

        /// <summary>Unique identifier, a GUID string unless set otherwise.</summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    string old = _name;
                    _name = value;
                    RaisePropertyChanged("Name", old, value);
                }
            }
        }

        public Color Colour
        {
            get { return _colour; }
            set
            {
                if (_colour != value)
                {
                    Color old = _colour;
                    _colour = value;
                    RaisePropertyChanged("Colour", old, value);
                }
            }
        }

        /// <summary>Type text of the property (for example "Material").</summary>
        public string PropertyType { get; set; }

        /// <summary>Label written to files to identify the kind of property.</summary>
        public string FileLabel { get; set; }

        /// <summary>Position of the property in its library's list view.</summary>
        public int ViewOrder { get; set; }

        /// <summary>The project that owns this property; may be null.</summary>
        public IStagedProject StagedProject { get; protected set; }

        /// <summary>Copies the base values (ID, name, colour and labels) from another property.</summary>
        public void copyPropertyDataFrom(PropertyData other)
        {
            if (other == null)
            {
                return;
            }
            _id = other._id;
            _name = other._name;
            _colour = other._colour;
            PropertyType = other.PropertyType;
            FileLabel = other.FileLabel;
            ViewOrder = other.ViewOrder;
        }

        /// <summary>Copies the values of a subclass; the base has none.</summary>
        public virtual void copyProperties(PropertyData other)
        {
        }

        /// <summary>Copies the base values and then the subclass values.</summary>
        public virtual void copyFrom(PropertyData other)
        {
            copyPropertyDataFrom(other);
            copyProperties(other);
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>Writes the base values into the element and returns it.</summary>
        public virtual XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            xPropertyData.Item("ID", _id);
            xPropertyData.Item("Name", _name);
            xPropertyData.Item("Colour", ColourToInt(_colour));
            xPropertyData.Item("PropertyType", PropertyType);
            xPropertyData.Item("FileLabel", FileLabel);
            xPropertyData.Item("ViewOrder", ViewOrder);
            return xPropertyData;
        }

        /// <summary>Reads the base values from the element; missing values keep their current value.</summary>
        public virtual void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            if (xPropertyData == null)
            {
                return;
            }
            _id = xPropertyData.Item("ID", _id);
            _name = xPropertyData.Item("Name", _name);
            _colour = IntToColour(xPropertyData.Item("Colour", ColourToInt(_colour)));
            PropertyType = xPropertyData.Item("PropertyType", PropertyType);
            FileLabel = xPropertyData.Item("FileLabel", FileLabel);
            ViewOrder = xPropertyData.Item("ViewOrder", ViewOrder);
        }

        /// <summary>Packs a colour as 0xAARRGGBB.</summary>
        protected static int ColourToInt(Color c)
        {
            return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
        }

        protected static Color IntToColour(int argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        public virtual string GetContextIndependentIconPath()
        {
            return null;
        }

        /// <summary>Converts unit-carrying values; the base has none.</summary>
        public virtual void ConvertToUnit(Units oldUnit, Units newUnit)
        {
        }

        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>What a material represents.</summary>
    public enum MaterialType
    {
        SOIL,
        CAD3D,
        CAD2D,
    }

    /// <summary>
    /// Base of material properties.
    /// </summary>
    public partial class MaterialProperty : PropertyData
    {
        public MaterialType material_type { get; set; }

        /// <summary>True for the material that stands for "derive the material from the geometry".</summary>
        public bool isDerivedMaterial { get; set; }

        /// <summary>Copies the material type and derived flag as well as the base values.</summary>
        public override void copyFrom(PropertyData other)
        {
            MaterialProperty m = other as MaterialProperty;
            if (m != null)
            {
                material_type = m.material_type;
                isDerivedMaterial = m.isDerivedMaterial;
            }
            base.copyFrom(other);
        }

        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            xPropertyData.Item("isDerivedMaterial", isDerivedMaterial);
            return xPropertyData;
        }

        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            if (xPropertyData == null)
            {
                return;
            }
            base.fromXML(xPropertyData, xDoc);
            isDerivedMaterial = xPropertyData.Item("isDerivedMaterial", isDerivedMaterial);
        }

        public MaterialProperty(string name, Color colour, string propertyType, IStagedProject project)
            : base(name, colour, propertyType, project)
        {
        }

        public MaterialProperty(string propertyType, IStagedProject project)
            : base(propertyType, project)
        {
        }

        /// <summary>Pack URI of a texture drawn over the material colour, or null for none.</summary>
        public virtual string getPackURIForTextureImage()
        {
            return null;
        }
    }

    /// <summary>
    /// The material that replaces excavated volumes.
    /// </summary>
    public partial class ExcavationMaterial : MaterialProperty
    {
        public const string EXCAVATION_MATERIAL_STRING = "Excavation Material";

        public ExcavationMaterial(IStagedProject project)
            : base("Excavated", Color.FromArgb(255, 255, 255, 255), EXCAVATION_MATERIAL_STRING, project)
        {
            // Fixed, so a graph that applies it reads back to the project's own excavation material.
            ID = EXCAVATION_MATERIAL_STRING;
        }

        public override object Clone()
        {
            ExcavationMaterial copy = new ExcavationMaterial(StagedProject);
            copy.copyFrom(this);
            return copy;
        }
    }

    /// <summary>
    /// An ordered list of properties that can also be looked up by property ID.
    /// </summary>
    public partial class PropertyList : Collection<PropertyData>
    {
        public PropertyList()
        {
        }

        public new void Add(PropertyData property)
        {
            base.Add(property);
        }

        /// <summary>Adds an element taken from an untyped view of a property library.</summary>
        public void Add(object property)
        {
            base.Add((PropertyData)property);
        }

        /// <summary>The property with the given ID, or null.</summary>
        public PropertyData this[string id]
        {
            get { return this.FirstOrDefault(p => p != null && p.ID == id); }
        }

        /// <summary>
        /// Default colour for the index-th property: the palette colour for the first round, then
        /// the palette colours blended towards white by one more step for every further round, up
        /// to the maximum blend factor.
        /// </summary>
        public static Color getDefaultPropertyColor(int index, IReadOnlyList<Color> colours, double blendMaxFactor, double blendStepSize)
        {
            if (colours == null || colours.Count == 0)
            {
                return Color.FromArgb(255, 0, 0, 0);
            }
            int n = colours.Count;
            int i = Math.Max(0, index);
            Color c = colours[i % n];
            double factor = Math.Min((i / n) * blendStepSize, blendMaxFactor);
            byte Blend(byte v) => (byte)Math.Round(v + (255 - v) * factor);
            return Color.FromArgb(c.A, Blend(c.R), Blend(c.G), Blend(c.B));
        }
    }

    /// <summary>An object that can describe itself as a property tree.</summary>
    public partial interface IRFCProperty
    {
    }

    /// <summary>An object that carries statistical (probabilistic) inputs.</summary>
    public partial interface IRFCStatsProperty
    {
        /// <summary>The statistical distributions of the object's inputs, by property name.</summary>
        StatsDictionary GetStatsMap();
    }

    /// <summary>A property shown under a group heading.</summary>
    public partial interface IGroupableProperty
    {
    }

    /// <summary>A property whose table can be imported from a file.</summary>
    public partial interface IImportableProperty
    {
    }

    /// <summary>
    /// Property of a line element (liner, beam).
    /// </summary>
    public partial class LineElementProperty : PropertyData
    {
        public LineElementProperty(string name, Color colour, string propertyType, IStagedProject project)
            : base(name, colour, propertyType, project)
        {
        }
    }
}
