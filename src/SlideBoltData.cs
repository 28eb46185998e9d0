/*
 * Describes one support type in the model. It holds one bolt object per support kind through the
 * inherited GetBoltByType lookup and treats the object matching BoltType as active. GetBolt
 * creates the GeoTextile and RSPile kinds itself and leaves every other kind to the base class.
 * The property-tree builders join this object's own nodes with subtrees from the active bolt,
 * adding pullout, shear and design-factor sections only when that bolt implements the matching
 * interface. ActiveApplication and DesignFactorApplied read or update the geotextile, and
 * DesignFactorApplied needs the project to be a SlideProject.
 */
using RFC;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Slide3
{
    public class SlideBoltData : BoltDataLE, IRFCProperty, IUnitConvertable
    {
        #region PROPERTIES

        /// <summary>
        /// Copied into PropertyType by initialize, which every constructor calls.
        /// </summary>
        public static String PropertyTypeString = "Anchor";

        [DisplayProperty("Design factors applied to this support", "DesignFactorApplied")]
        public string DesignFactorApplied
        {
            // Geotextile manufacturer factors take precedence over the project's design standard.
            // Since && binds tighter than ||, the geotextile branch is taken when CommonType is
            // non-blank and not "None", or when custom factors are defined on their own. For
            // example, CommonType "None" with custom factors off falls through to the
            // design-standard check, and with no standard in use the result is "None".
            get
            {
                if(BoltType == BoltType.GeoTextile)
                { 
                    if(!string.IsNullOrWhiteSpace(GetGeoTextile.CommonType) &&
                       GetGeoTextile.CommonType != "None" ||
                       GetGeoTextile.DefineCustomManufacturerFactors)
                    {
                        return "Manufacturer Factors";
                    }
                }
                if((StagedProject as SlideProject).DesignStandardSetting.DesignStandardInUse)
                {
                    return (StagedProject as SlideProject).DesignStandardSetting.SelectedDesignStandard.Name;
                }
                return "None";
            }
        }

        [DisplayProperty("Force Application", "ActiveApplication")]
        [ComboProperty(typeof(eActiveApplicationType))]
        [ResettingProperty]
        public override bool ActiveApplication
        {
            get => _activeApplication;
            // Only a real change does any work. The field is written before the geotextile update
            // so the conditional reads the new value: true sets TensileStrengthMax to
            // AllowableStrength, and false sets it to LongTermStrength. The change event carries
            // both the old and the new value.
            set
            {
                if (_activeApplication != value)
                {
                    var oldVal = _activeApplication;
                    _activeApplication = value;

                    if (BoltType == BoltType.GeoTextile)
                    {
                        var oil = GetBoltByType(BoltType) as GeoTextile;
                        oil.TensileStrengthMax = _activeApplication ? oil.AllowableStrength : oil.LongTermStrength;
                    }

                    this.RaisePropertyChanged("ActiveApplication", oldVal, value);
                }
            }
        }
        #endregion

        #region CONSTRUCTORS

        public SlideBoltData(IStagedProject project, String name, Color colour) : base(project, name, colour)
        {
            initialize();

        }

        /// <summary>
        /// Copy constructor used by Clone and addBoltHandler; initialize runs before
        /// copyProperties, so PropertyType is set before the source's values are copied in.
        /// </summary>
        public SlideBoltData(SlideBoltData other, IStagedProject project) : base(other, project)
        {
            initialize();
            copyProperties(other);
        }

        public SlideBoltData(IStagedProject project) : base(project)
        {
            initialize();
        }

        private void initialize()
        {
            PropertyType = PropertyTypeString;
        }

        public override Object Clone()
        {
            return new SlideBoltData(this, StagedProject);
        }

        /// <summary>
        /// A SlideBoltData source is copied along with its own project. Anything else, including
        /// null, yields a fresh support named "Default Bolt" with the default Color value, using
        /// the source's project or a null project when the source is null.
        /// </summary>
        public static PropertyData addBoltHandler(PropertyData other)
        {
            if (other is SlideBoltData)
            {
                return new SlideBoltData(other as SlideBoltData, (other as SlideBoltData).StagedProject);
            }
            return new SlideBoltData(other?.StagedProject, "Default Bolt", default(Color));
        }

        #endregion

        #region FUNCTIONS

        public override List<BoltType> DefaultBoltTypes()
        {
            return new List<BoltType>() { 
                BoltType.Default,
                BoltType.GeoTextile,
                BoltType.Cable,
                BoltType.Micropile, 
                BoltType.Rockbolt, 
                BoltType.Soilnail,
                BoltType.RSPile,
                BoltType.RockScrew };
        }

        /// <summary>
        /// GeoTextile and RSPile get their own classes here; every other kind is created by the
        /// base class.
        /// </summary>
        public override Bolt GetBolt(BoltType type)
        {
            Bolt newB = null;
            switch (type)
            {
                case BoltType.GeoTextile:
                    newB = new GeoTextile();
                    break;
                case BoltType.RSPile:
                    newB = new RSPileBolt();
                    break;
                default:
                    newB = base.GetBolt(type);
                    break;
            }
            return newB;
        }

        /// <summary>
        /// Returns null rather than throwing when no GeoTextile kind is stored or the stored object
        /// is of another class, so callers must check the result.
        /// </summary>
        public GeoTextile GetGeoTextile
        {
            get 
            {
                var nb = GetBoltByType(BoltType.GeoTextile);
                if ( nb == null || !(nb is GeoTextile))
                {
                    return null;
                }
                return nb as GeoTextile;
            }
        }

        public RSPileBolt GetRSPileBolt
        {
            get
            {
                var nb = GetBoltByType(BoltType.RSPile);
                if (nb == null || !(nb is RSPileBolt))
                {
                    return null;
                }
                return nb as RSPileBolt;
            }
        }
        /// <summary>
        /// Receives a slot index while loading. An index past the end of _boltTypeList is ignored,
        /// and ?. skips a slot that does not hold an RSPileBolt. The file check uses the project's
        /// Location, so StagedProject must be a Project.
        /// </summary>
        protected override void fromXMLRSPileBolt(int si, Bolt rspileBolt)
        {

            //Verify the provided rspile file location exists 
            if (si < _boltTypeList.Length)
            {
                (_boltTypeList[si] as RSPileBolt)?.VerifyAndSetFileName((StagedProject as Project).Location);
            }
        }

        /// <summary>
        /// Only four kind-and-flag pairs can report material dependence: with bond_strengths false,
        /// GeoTextile or Micropile; with it true, Soilnail or Cable. For example, a Soilnail
        /// queried with bond_strengths false returns false even if its bolt is material dependent.
        /// </summary>
        public override bool IsMaterialDependentPulloutStrength(bool bond_strengths)
        {
            var result = false;
            var bolt = GetBoltByType(BoltType);
            if(bolt != null && bolt is IMaterialDependent)
            {
                if(!bond_strengths && (BoltType == BoltType.GeoTextile || BoltType == BoltType.Micropile) ||
                    bond_strengths && (BoltType == BoltType.Soilnail || BoltType == BoltType.Cable) )
                {
                    result = (bolt as IMaterialDependent).MaterialDependent;
                }
            }
            return result;
        }

        /// <summary>
        /// Geotextiles always show the adhesion or friction-angle input; other kinds defer to the
        /// base class.
        /// </summary>
        public override bool ShowAdhesionOrFrictionAngle()
        {
            if (BoltType == BoltType.GeoTextile)
            {
                return true;
            }
            return base.ShowAdhesionOrFrictionAngle();
        }

        /// <summary>
        /// Root nodes come in a fixed order: Name, Colour, BoltType, ActiveApplication, then the
        /// active bolt's general subtree built with false, then pullout-stripping, shear and
        /// design-factor subtrees for each interface the bolt implements.
        /// </summary>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree pTree = new RFCPropertyTree(this);

            pTree.AddNodeToRoot("Name", eRFCPropertyTreeFilters.SummaryFilter);
            pTree.AddNodeToRoot("Colour", new RFCPropertyFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.GeneralFilter, eRFCPropertyTreeFilters.SummaryFilter }));
            pTree.AddNodeToRoot("BoltType", eRFCPropertyTreeFilters.GeneralFilter);
            pTree.AddNodeToRoot("ActiveApplication", eRFCPropertyTreeFilters.NoFilter);

            RFCPropertyTree bTypePTree = GetBoltByType(BoltType).buildGeneralTree(proj,false);

            pTree.AddSubTreeToRoot(bTypePTree);

            if (GetBoltByType(BoltType) is IPulloutStripping)
            {
                pTree.AddSubTreeToRoot((GetBoltByType(BoltType) as IPulloutStripping).GetPulloutStrippingTree());
            }

            if(GetBoltByType(BoltType) is IShear)
            {
                pTree.AddSubTreeToRoot((GetBoltByType(BoltType) as IShear).GetShearTree());
            }

            if(GetBoltByType(BoltType) is IDesignFactors)
            {
                pTree.AddSubTreeToRoot(buildDesignFactorTree(proj));
            }

            return pTree;
        }

        public override RFCPropertyTree buildGeneralTree(IStagedProject proj)
        {
  
            RFCPropertyTree pTree = new RFCPropertyTree(this);
            // RSPile bolts get the heading "Force Application" alone; every other kind gets "Force
            // Application and Orientation", and the ActiveApplication node is nested under that
            // heading.
            var forceLocationOri = GetBoltByType(BoltType) is RSPileBolt ? 
                                pTree.AddNodeToRoot("Force Application", eRFCPropertyTreeFilters.NoFilter) :
                                pTree.AddNodeToRoot("Force Application and Orientation", eRFCPropertyTreeFilters.NoFilter);

            pTree.AddNodeAsChild(forceLocationOri, "ActiveApplication", eRFCPropertyTreeFilters.NoFilter);
            // Unlike buildTree, the active bolt's subtree is built with the current
            // ActiveApplication value.
            pTree.AddSubTreeToRoot(GetBoltByType(BoltType).buildGeneralTree(proj, ActiveApplication));

            return pTree;
        }

        /// <summary>
        /// Returns an empty tree when the active bolt does not implement IDesignFactors; otherwise
        /// the DesignFactorApplied line comes before the bolt's own factor subtree.
        /// </summary>
        public RFCPropertyTree buildDesignFactorTree(IStagedProject proj)
        {
            RFCPropertyTree pTree = new RFCPropertyTree(this);

            var df = GetBoltByType(BoltType) as IDesignFactors;

            if(df != null)
            {
                pTree.AddNodeToRoot("DesignFactorApplied", eRFCPropertyTreeFilters.NoFilter);
                pTree.AddSubTreeToRoot(df.GetDesignFactorTree());
            }

            return pTree;
        }

        #endregion
    }
}
