/*
 * Defines the abstract base for material strength models. It holds the tensile flag and tensile
 * strength plus a statistics map shared by every model, and leaves tree building and type-specific
 * copying to subclasses. clone asks the subclass for a copy bound to a material through
 * internal_clone, then carries over the base state. XML writing and reading and unit conversion
 * handle the same base fields, and subclasses extend them by overriding. Static tables map each
 * strength type to its class and to its main property names, and a reflection helper reports
 * whether any block model parameter is switched on.
 */
using RFC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;


namespace Slide3
{
    public abstract class strength : PropertyChangedRaiser, IXMLConvertible, IRFCProperty, IRFCStatsProperty
    {
        private bool _isTensile;
        private double _tensileStrength;

        /// <summary>
        /// The owning material is fixed at construction; its protected setter lets only subclasses
        /// change it later.
        /// </summary>
        public strength(MaterialData m) { material = m; }

        public abstract strength internal_clone(MaterialData m);

        /// <summary>
        /// One dictionary is built once and shared by all callers, and it is sorted by the enum
        /// key, so enumeration follows the enum's order.
        /// </summary>
        public static SortedDictionary<MaterialStrengthType, Type> StrengthTypeToType { get; } = new SortedDictionary<MaterialStrengthType, Type>()
        {
            { MaterialStrengthType.MOHR_COULOMB, typeof(MohrCoulombStrength)},
            { MaterialStrengthType.UNDRAINED, typeof(UndrainedPhi0Strength) },
            { MaterialStrengthType.INFINITE_STRENGTH, typeof(InfiniteStrength) },
            { MaterialStrengthType.ANISOTROPIC_STRENGTH, typeof(AnisotropicStrength)},
            { MaterialStrengthType.SHEAR_NORMAL_FUNCTION, typeof(ShearNormalStrength) },
            { MaterialStrengthType.C_PHI_FUNCTION, typeof(CPhiStrength) },
            { MaterialStrengthType.GENERALIZED_HOEK_BROWN, typeof(GeneralizedHoekBrownStrength)},
            { MaterialStrengthType.VERTICAL_STRESS_RATIO, typeof(VerticalStressRatioStrength)},
            { MaterialStrengthType.BARTON_BANDIS, typeof(BartonBandisStrength)},
            { MaterialStrengthType.POWER_CURVE, typeof(PowerCurveStrength) },
            { MaterialStrengthType.HYPERBOLIC, typeof(HyperbolicStrength) },
            { MaterialStrengthType.DISCRETE_FUNCTION, typeof(DiscreteFunctionStrength) },
            { MaterialStrengthType.DRAINED_UNDRAINED, typeof(DrainedUndrainedStrength)},
            { MaterialStrengthType.GENERALIZED_ANISOTROPIC, typeof(GeneralizedAnisotropicStrength)},
            { MaterialStrengthType.SHANSEP, typeof(SHANSEPStrength) },
            { MaterialStrengthType.BLOCK_MODEL, typeof(BlockModelStrength) },
        };
        /// <summary>
        /// Each get builds a new dictionary, so callers may change the result freely. Types such as
        /// INFINITE_STRENGTH or BLOCK_MODEL have no entry, so the indexer throws
        /// KeyNotFoundException for them and TryGetValue is needed.
        /// </summary>
        public static Dictionary<MaterialStrengthType, List<String>> MatStrengthPropertiesDict
        {
            get
            {
                return new Dictionary<MaterialStrengthType, List<String>>
                {

                    {MaterialStrengthType.MOHR_COULOMB, new List<String>() {"Cohesion", "Phi"} },
                    {MaterialStrengthType.UNDRAINED, new List<String>() {"Cohesion" } },
                    {MaterialStrengthType.ANISOTROPIC_STRENGTH, new List<String>() { "Cohesion 1" , "Phi 1" , "Cohesion 2", "Phi 2", "Dip of Plane 1",  "Dip Direction of Plane 1" } },
                    {MaterialStrengthType.GENERALIZED_HOEK_BROWN, new List<String>() { "UCS", "mb", "s", "a"  } },
                    {MaterialStrengthType.VERTICAL_STRESS_RATIO, new List<String>() { "Vertical Stress Ratio", "Min Shear Strength"  } },
                    {MaterialStrengthType.BARTON_BANDIS, new List<String>() { "JRC", "JCS", "Phir"  } },
                    {MaterialStrengthType.POWER_CURVE, new List<String>() { "a", "b", "c", "d", "Waviness"  } },
                    {MaterialStrengthType.HYPERBOLIC, new List<String>() { "Cohesion [at sigma N = inf]", "Phi [at sigma N = 0]"  } },
                    {MaterialStrengthType.DRAINED_UNDRAINED, new List<String>() { "Cu", "c\'/Cu Ratio", "Phi"  } },
                    {MaterialStrengthType.SHANSEP, new List<String>(){"A" , "S" , "m"} },
                };
            }
        }

        public virtual void copyFrom(strength temp)
        {

        }

        /// <summary>
        /// The base fields are set through their backing fields, so no change events fire on the
        /// new object. The clone gets its own StatsDictionary instance built from this one's map.
        /// </summary>
        public virtual strength clone(MaterialData m)
        {
            strength newS = internal_clone(m);
            newS._tensileStrength = this._tensileStrength;
            newS._isTensile = this._isTensile;
            newS.propStatsMap = new StatsDictionary(propStatsMap);
            return newS;
        }

        /// <summary>
        /// Goes through the properties, so change events fire only for values that actually change.
        /// </summary>
        public virtual void restoreDefaults(Units units)
        {
            isTensile = false;
            TensileStrength = 0;
        }

        public virtual XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            // Both toXML and fromXML use the backing fields, so loading raises no change events.
            // The stats map is nested under strengthStatsMap with the item name strengthData.
            xStrength.Item("isTensile", _isTensile);
            xStrength.Item("TensileStrength", _tensileStrength);
            xStrength.Add(propStatsMap.toXML(new XObjectElement("strengthStatsMap", propStatsMap.GetType()), xDoc, "strengthData"));
            return xStrength;
        }

        public virtual void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            // Missing elements keep the current values, and the stats map is read only when its
            // element exists.
            _isTensile = xStrength.Item("isTensile", _isTensile);
            _tensileStrength = xStrength.Item("TensileStrength", _tensileStrength);

            XObjectElement statsMapObj = xStrength.ObjectElement("strengthStatsMap");
            if (statsMapObj != null)
            {
                propStatsMap.fromXML(statsMapObj, xDoc, "strengthData");
            }
        }

        public virtual void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // Assigning through the property means a change notification fires only when the
            // converted value differs from the old one.
            this.TensileStrength = Units.SpecialConversions(this._tensileStrength, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
        }

        [DisplayProperty("Use Tensile Strength", "isTensile")]
        [ResettingProperty]
        public virtual bool isTensile
        {
            get { return _isTensile; }
            set
            {
                // Raises PropertyChanged with the old and new values only on a real change, so
                // setting the same value twice notifies once.
                if (_isTensile != value)
                {
                    bool old = _isTensile;
                    _isTensile = value;
                    RaisePropertyChanged("isTensile", old, value);
                }
            }
        }

        [DisplayName("Tensile Strength")]
        [SearchableProperty(true, true)]
        [DisplayProperty("Tensile Strength", "[0,inf)", Unit.UnitType.PRESSURE, "TensileStrength")]
        public virtual double TensileStrength
        {
            get
            {
                return _tensileStrength;
            }
            set
            {
                // The comparison is exact, so any difference in the double, however small, raises
                // an event.
                if (_tensileStrength != value)
                {
                    double old = _tensileStrength;
                    _tensileStrength = value;
                    RaisePropertyChanged("TensileStrength", old, value);
                }
            }
        }

        public virtual String Formula { get { return " "; } }

        public MaterialData material { get; protected set; }

        #region Block Model Parameter conditional helper functions and field overrides

        // Determines if any BlockModel attribute variables is flagged as true in strength
        public virtual bool GetAnyBlockModelParameterUsed()
        {
            // Scans the runtime type's public properties for those marked with
            // BlockModelPropertyAttribute and reads each one's metaData list from its value. The
            // first UseBlockModelParamMeta in that list decides for that property, and the first
            // one with useBlockModelParam set returns true. Each marked property's value must
            // expose a non-null metaData holding such an entry, because both are dereferenced.
            Type strengthType = this.GetType();

            foreach (PropertyInfo prop in strengthType.GetProperties())
            {
                BlockModelPropertyAttribute blockModelAttribute = prop.GetCustomAttribute<BlockModelPropertyAttribute>();
                if (blockModelAttribute != null)
                {
                    List<RFC.PropertyDefinitions.MetaData> metaData = (List<RFC.PropertyDefinitions.MetaData>)prop.PropertyType.GetProperty("metaData")?.GetValue(prop.GetValue(this));

                    if (metaData.OfType<RFC.PropertyDefinitions.UseBlockModelParamMeta>().FirstOrDefault().useBlockModelParam)
                        return true;
                }
            }

            return false;
        }

        // Override to disable UI elements
        public virtual void UpdateBlockModelParametersDisabled() { }

        /// <summary>
        /// A null at any step from proj through TempBlockModelStrengthFunction and BlockModelNew,
        /// or a null from TryGetDataType, yields the not-imported message. Only a data type found
        /// in the block model yields the statistical-properties message.
        /// </summary>
        public static string GetDisabledBlockModelTooltip(SlideProject proj, RFC.BlockModel.DataTypeNameSet.DataTypeName dataType) => 
            proj?.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType(dataType) == null
            ? "This parameter cannot be used from the block model file because it was not selected for import." 
            : "Cannot enable block data because this material has statistical properties";
        #endregion

        /// <summary>
        /// Each instance starts with its own empty map. GetStatsMap hands out this same object, so
        /// edits made through it change this strength's statistics.
        /// </summary>
        StatsDictionary propStatsMap = new StatsDictionary();

        public StatsDictionary GetStatsMap() => propStatsMap;

        public abstract RFCPropertyTree buildTree(IStagedProject proj);
    }
}
