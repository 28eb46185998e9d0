/*
 * Keeps one stage's values for a material. These are doubles for many strength and stiffness model
 * groups (MohrCoulomb, HoekBrown, DruckerPrager, CamClay, DuncanChang, Formula1 to Formula3 and
 * others), a few reset-yield flags, a PhreaticCondition object and a block of groundwater values.
 * Each private value sits behind a public property whose setter checks equality before storing and
 * raising a change notification. restoreDefault sets every double to 1.0, every flag to false and
 * the stage to BEFORE_FIRST, and both constructors run it first. clone copies the value fields
 * into a fresh instance, while fromXML and toXML read and write the same fields under matching
 * keys. The stage is stored as a UID and resolved through the document's ArbitraryData map. A new
 * value has to be added to the field list, restoreDefault, clone, fromXML, toXML and a property
 * together, or it is lost on copy, reset or save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RFC;

namespace Slide3 {
    /// <summary>
    /// _stage, the Stage property used in toXML and RaisePropertyChanged come from StageableValues.
    /// The fromXML and toXML here override that base class's members.
    /// </summary>
    public class MaterialStageFactors : StageableValues {
        /// <summary>
        /// Mohr-Coulomb group: peak and residual tensile strength, friction angle and cohesion,
        /// plus a dilation angle, a reset-yield flag and two unsaturated values. Each field's
        /// property has the same name with a capital first letter and no underscore, and that name
        /// is also its XML key.
        /// </summary>
        private double _mohrCoulomb_TensileStrength;
        private double _mohrCoulomb_FrictionAngle;
        private double _mohrCoulomb_Cohesion;
        private double _mohrCoulomb_TensileStrengthResidual;
        private double _mohrCoulomb_FrictionAngleResidual;
        private double _mohrCoulomb_CohesionResidual;
        private double _mohrCoulomb_DilationAngle;
        /// <summary>
        /// One of five ResetYield flags in this class, one per model group (MohrCoulomb,
        /// Transverse, Orthotropic, DuncanChang, NonLinear). Each defaults to false and nothing in
        /// this class makes them depend on one another.
        /// </summary>
        private bool _mohrCoulomb_ResetYield;
        private double _mohrCoulomb_UnsaturatedPhiB;
        private double _mohrCoulomb_UnsaturatedAirEntry;
        /// <summary>
        /// Hoek-Brown group. The fields are declared in a different order than restoreDefault,
        /// clone and the XML methods handle them. XML access is by key, so that order carries no
        /// meaning.
        /// </summary>
        private double _hoekBrown_IntactCompressiveStrength;
        private double _hoekBrown_mbParameterResidual;
        private double _hoekBrown_sParameterPeak;
        private double _hoekBrown_DilationParameter;
        private double _hoekBrown_mbParameterPeak;
        private double _hoekBrown_sParameterResidual;
        /// <summary>
        /// Drucker-Prager group. _druckerPrager_TensileStrength has no Peak suffix, but its display
        /// label marks it as the peak value next to _druckerPrager_TensileStrengthResidual.
        /// </summary>
        private double _druckerPrager_TensileStrength;
        private double _druckerPrager_qParameterPeak;
        private double _druckerPrager_kParameterPeak;
        private double _druckerPrager_TensileStrengthResidual;
        private double _druckerPrager_qParameterResidual;
        private double _druckerPrager_kParameterResidual;
        private double _druckerPrager_DilationParameter;
        /// <summary>
        /// Generalised Hoek-Brown group. It adds an a parameter for peak and residual and is stored
        /// apart from the plain HoekBrown fields, so editing one group never changes the other.
        /// </summary>
        private double _genHoekBrown_IntactCompressiveStrength;
        private double _genHoekBrown_mbParameterPeak;
        private double _genHoekBrown_aParameterPeak;
        private double _genHoekBrown_sParameterPeak;
        private double _genHoekBrown_DilationParameter;
        private double _genHoekBrown_mbParameterResidual;
        private double _genHoekBrown_aParameterResidual;
        private double _genHoekBrown_sParameterResidual;
        /// <summary>
        /// Cam-Clay group: seven doubles with no peak/residual split and no reset flag.
        /// </summary>
        private double _camClay_CriticalStateLineSlope;
        private double _camClay_Lambda;
        private double _camClay_Kappa;
        private double _camClay_Gamma;
        private double _camClay_N;
        private double _camClay_OCR;
        private double _camClay_Po;
        /// <summary>
        /// Mohr-Coulomb-with-cap group. It has peak-style values only and is kept separate from the
        /// plain MohrCoulomb fields above.
        /// </summary>
        private double _mohrCoulombWithCap_TensileStrength;
        private double _mohrCoulombWithCap_FrictionAngle;
        private double _mohrCoulombWithCap_Cohesion;
        private double _mohrCoulombWithCap_DilationAngle;
        /// <summary>
        /// Softening/hardening group: the same four strength values as the cap group plus a
        /// hardening property.
        /// </summary>
        private double _softeningHardeningModel_TensileStrength;
        private double _softeningHardeningModel_FrictionAngle;
        private double _softeningHardeningModel_Cohesion;
        private double _softeningHardeningModel_DilationAngle;
        private double _softeningHardeningModel_HardeningProperty;
        /// <summary>
        /// Isotropic stiffness group: modulus, Poisson's ratio and a residual modulus.
        /// </summary>
        private double _isotropic_YoungsModulus;
        private double _isotropic_PoissonsRatio;
        private double _isotropic_YoungsModulusResidual;
        /// <summary>
        /// Transverse stiffness group. _transverse_E1Ez is one value that its label assigns to both
        /// E1 and Ez, while E2 has its own field.
        /// </summary>
        private double _transverse_ShearModulus;
        private double _transverse_Angle;
        private double _transverse_E1Ez;
        private double _transverse_E2;
        private double _transverse_v12;
        private double _transverse_v1z;
        private bool _transverse_ResetYield;
        /// <summary>
        /// Orthotropic stiffness group. The shear-modulus fields end in G12, G13 and G23, but their
        /// properties and XML keys drop the G (Orthotropic_ShearModulus12 and so on).
        /// </summary>
        private double _orthotropic_ShearModulusG12;
        private double _orthotropic_ShearModulusG13;
        private double _orthotropic_ShearModulusG23;
        private double _orthotropic_Angle;
        private double _orthotropic_E1;
        private double _orthotropic_E2;
        private double _orthotropic_Ez;
        private double _orthotropic_v12;
        private double _orthotropic_v1z;
        private double _orthotropic_v2z;
        private bool _orthotropic_ResetYield;
        /// <summary>
        /// Duncan-Chang group: modulus and bulk-modulus numbers with their exponents, failure
        /// ratio, atmospheric pressure, Poisson's ratio and a reset flag.
        /// </summary>
        private double _duncanChang_ModulusNumber;
        private double _duncanChang_ModulusExp;
        private double _duncanChang_UnloadingModulusNumber;
        private double _duncanChang_FailureRatio;
        private double _duncanChang_AtmosphericPressure;
        private double _duncanChang_PoissonsRatio;
        private double _duncanChang_BulkModulusNumber;
        private double _duncanChang_BulkModulusExp;
        private bool _duncanChang_ResetYield;
        /// <summary>
        /// NonLinear group: residual modulus, Poisson's ratio and a reset flag.
        /// </summary>
        private double _nonLinear_YoungsModulusResidual;
        private double _nonLinear_PoissonsRatio;
        private bool _nonLinear_ResetYield;
        /// <summary>
        /// Formula1 to Formula3 groups. Each formula has its own fields, so equally named values
        /// such as _formula1_Alpha and _formula2_Alpha are independent.
        /// </summary>
        private double _formula1_InitialE;
        private double _formula1_Alpha;
        private double _formula1_Pref;
        private double _formula2_InitialE;
        private double _formula2_Alpha;
        private double _formula2_Pref;
        private double _formula2_a;
        private double _formula2_b;
        private double _formula2_m;
        private double _formula3_a;
        private double _formula3_r;
        private double _formula3_TaoY;
        private double _formula3_GMax;
        /// <summary>
        /// DatumDependent group. The fields are spelled datumdependent in lower case, while the
        /// properties and XML keys use DatumDependent.
        /// </summary>
        private double _datumdependent_YoungsModulus;
        private double _datumdependent_PoissonsRatio;
        private double _datumdependent_YoungsModulusResidual;

        private PhreaticCondition _phreaticCondition; //never null

        /// <summary>
        /// Groundwater group. Unlike the groups above, these setters test with the != operator
        /// instead of Equals, which behaves differently only for NaN.
        /// </summary>
        private double _gw_permeability;
        private double _gw_wcSat;
        private double _gw_wcRes;
        private double _gw_mv; //inverse
        private double _gw_k2k1Ratio;
        private double _gw_k3k1Ratio;
        private double _gw_k1Angle;
        /// <summary>
        /// Flag stored next to _gw_airEntryPressure. Nothing in this class reads it to decide
        /// whether the pressure applies, so both are kept and saved independently.
        /// </summary>
        private bool _gw_useAirEntryPressure;
        private double _gw_airEntryPressure;
        /// <summary>
        /// Values that the display names file under BrooksCorey, FredXing, Gardner and VanGnu. All
        /// are plain doubles defaulting to 1.0.
        /// </summary>
        private double _gw_poreSizeIndex;
        private double _gw_bubblingPressure;
        private double _gw_fredXingA;
        private double _gw_fredXingB;
        private double _gw_fredXingC;
        private double _gw_gardnerA;
        private double _gw_gardnerN;
        private double _gw_vanGnuAlpha;
        private double _gw_vanGnuN;
        /// <summary>
        /// Flag paired with _gw_vanGnuM. As with the air-entry flag, the pair is stored as given
        /// and this class never reads one to alter the other.
        /// </summary>
        private bool _gw_useCustomM;
        private double _gw_vanGnuM;

        /// <summary>
        /// restoreDefault runs first so every field holds its default before the phreatic condition
        /// is settled. A non-null pc is stored as the same instance, with no copy made here.
        /// </summary>
        public MaterialStageFactors(PhreaticCondition pc) {
            restoreDefault();
            // Either branch replaces the PhreaticCondition that restoreDefault just created. A
            // null argument still ends with a fresh instance, keeping the field non-null.
            if (pc == null)
                _phreaticCondition = new PhreaticCondition();
            else
                _phreaticCondition = pc;
        }

        /// <summary>
        /// Chains to the main constructor with null, so the result is all defaults plus a new
        /// PhreaticCondition.
        /// </summary>
        public MaterialStageFactors() : this(null) {
        }

        /// <summary>
        /// Returns a new instance with every listed field copied. The copy is made by direct field
        /// assignment, so no change notification fires on the new object. rspile_assignments is not
        /// among the copied fields, so a clone starts with it null.
        /// </summary>
        public MaterialStageFactors clone() {
            // The null-argument constructor runs restoreDefault, and the assignments below then
            // overwrite each of those defaults.
            MaterialStageFactors factors = new MaterialStageFactors(null);
            // Copying the stage makes the clone belong to the same Stage object as this one.
            factors._stage = this._stage;
            // These fields are written directly rather than through the properties, so the clone
            // raises no PropertyChanged events while it is filled.
            factors._mohrCoulomb_TensileStrength = this._mohrCoulomb_TensileStrength;
            factors._mohrCoulomb_FrictionAngle = this._mohrCoulomb_FrictionAngle;
            factors._mohrCoulomb_Cohesion = this._mohrCoulomb_Cohesion;
            factors._mohrCoulomb_TensileStrengthResidual = this._mohrCoulomb_TensileStrengthResidual;
            factors._mohrCoulomb_FrictionAngleResidual = this._mohrCoulomb_FrictionAngleResidual;
            factors._mohrCoulomb_CohesionResidual = this._mohrCoulomb_CohesionResidual;
            factors._mohrCoulomb_DilationAngle = this._mohrCoulomb_DilationAngle;
            factors._mohrCoulomb_ResetYield = this._mohrCoulomb_ResetYield;
            factors._mohrCoulomb_UnsaturatedAirEntry = this._mohrCoulomb_UnsaturatedAirEntry;
            factors._mohrCoulomb_UnsaturatedPhiB = this._mohrCoulomb_UnsaturatedPhiB;
            factors._hoekBrown_IntactCompressiveStrength = this._hoekBrown_IntactCompressiveStrength;
            factors._hoekBrown_mbParameterPeak = this._hoekBrown_mbParameterPeak;
            factors._hoekBrown_sParameterPeak = this._hoekBrown_sParameterPeak;
            factors._hoekBrown_DilationParameter = this._hoekBrown_DilationParameter;
            factors._hoekBrown_mbParameterResidual = this._hoekBrown_mbParameterResidual;
            factors._hoekBrown_sParameterResidual = this._hoekBrown_sParameterResidual;
            factors._druckerPrager_TensileStrength = this._druckerPrager_TensileStrength;
            factors._druckerPrager_qParameterPeak = this._druckerPrager_qParameterPeak;
            factors._druckerPrager_kParameterPeak = this._druckerPrager_kParameterPeak;
            factors._druckerPrager_TensileStrengthResidual = this._druckerPrager_TensileStrengthResidual;
            factors._druckerPrager_qParameterResidual = this._druckerPrager_qParameterResidual;
            factors._druckerPrager_kParameterResidual = this._druckerPrager_kParameterResidual;
            factors._druckerPrager_DilationParameter = this._druckerPrager_DilationParameter;
            factors._genHoekBrown_IntactCompressiveStrength = this._genHoekBrown_IntactCompressiveStrength;
            factors._genHoekBrown_mbParameterPeak = this._genHoekBrown_mbParameterPeak;
            factors._genHoekBrown_aParameterPeak = this._genHoekBrown_aParameterPeak;
            factors._genHoekBrown_sParameterPeak = this._genHoekBrown_sParameterPeak;
            factors._genHoekBrown_DilationParameter = this._genHoekBrown_DilationParameter;
            factors._genHoekBrown_mbParameterResidual = this._genHoekBrown_mbParameterResidual;
            factors._genHoekBrown_aParameterResidual = this._genHoekBrown_aParameterResidual;
            factors._genHoekBrown_sParameterResidual = this._genHoekBrown_sParameterResidual;
            factors._camClay_CriticalStateLineSlope = this._camClay_CriticalStateLineSlope;
            factors._camClay_Lambda = this._camClay_Lambda;
            factors._camClay_Kappa = this._camClay_Kappa;
            factors._camClay_Gamma = this._camClay_Gamma;
            factors._camClay_N = this._camClay_N;
            factors._camClay_OCR = this._camClay_OCR;
            factors._camClay_Po = this._camClay_Po;
            factors._mohrCoulombWithCap_TensileStrength = this._mohrCoulombWithCap_TensileStrength;
            factors._mohrCoulombWithCap_FrictionAngle = this._mohrCoulombWithCap_FrictionAngle;
            factors._mohrCoulombWithCap_Cohesion = this._mohrCoulombWithCap_Cohesion;
            factors._mohrCoulombWithCap_DilationAngle = this._mohrCoulombWithCap_DilationAngle;
            factors._softeningHardeningModel_TensileStrength = this._softeningHardeningModel_TensileStrength;
            factors._softeningHardeningModel_FrictionAngle = this._softeningHardeningModel_FrictionAngle;
            factors._softeningHardeningModel_Cohesion = this._softeningHardeningModel_Cohesion;
            factors._softeningHardeningModel_DilationAngle = this._softeningHardeningModel_DilationAngle;
            factors._softeningHardeningModel_HardeningProperty = this._softeningHardeningModel_HardeningProperty;
            factors._isotropic_YoungsModulus = this._isotropic_YoungsModulus;
            factors._isotropic_PoissonsRatio = this._isotropic_PoissonsRatio;
            factors._isotropic_YoungsModulusResidual = this._isotropic_YoungsModulusResidual;
            factors._transverse_ShearModulus = this._transverse_ShearModulus;
            factors._transverse_Angle = this._transverse_Angle;
            factors._transverse_E1Ez = this._transverse_E1Ez;
            factors._transverse_E2 = this._transverse_E2;
            factors._transverse_v12 = this._transverse_v12;
            factors._transverse_v1z = this._transverse_v1z;
            factors._transverse_ResetYield = this._transverse_ResetYield;
            factors._orthotropic_ShearModulusG12 = this._orthotropic_ShearModulusG12;
            factors._orthotropic_ShearModulusG13 = this._orthotropic_ShearModulusG13;
            factors._orthotropic_ShearModulusG23 = this._orthotropic_ShearModulusG23;
            factors._orthotropic_Angle = this._orthotropic_Angle;
            factors._orthotropic_E1 = this._orthotropic_E1;
            factors._orthotropic_E2 = this._orthotropic_E2;
            factors._orthotropic_Ez = this._orthotropic_Ez;
            factors._orthotropic_v12 = this._orthotropic_v12;
            factors._orthotropic_v1z = this._orthotropic_v1z;
            factors._orthotropic_v2z = this._orthotropic_v2z;
            factors._orthotropic_ResetYield = this._orthotropic_ResetYield;
            factors._duncanChang_ModulusNumber = this._duncanChang_ModulusNumber;
            factors._duncanChang_ModulusExp = this._duncanChang_ModulusExp;
            factors._duncanChang_UnloadingModulusNumber = this._duncanChang_UnloadingModulusNumber;
            factors._duncanChang_FailureRatio = this._duncanChang_FailureRatio;
            factors._duncanChang_AtmosphericPressure = this._duncanChang_AtmosphericPressure;
            factors._duncanChang_PoissonsRatio = this._duncanChang_PoissonsRatio;
            factors._duncanChang_BulkModulusNumber = this._duncanChang_BulkModulusNumber;
            factors._duncanChang_BulkModulusExp = this._duncanChang_BulkModulusExp;
            factors._duncanChang_ResetYield = this._duncanChang_ResetYield;
            factors._nonLinear_YoungsModulusResidual = this._nonLinear_YoungsModulusResidual;
            factors._nonLinear_PoissonsRatio = this._nonLinear_PoissonsRatio;
            factors._nonLinear_ResetYield = this._nonLinear_ResetYield;
            factors._formula1_InitialE = this._formula1_InitialE;
            factors._formula1_Alpha = this._formula1_Alpha;
            factors._formula1_Pref = this._formula1_Pref;
            factors._formula2_InitialE = this._formula2_InitialE;
            factors._formula2_Alpha = this._formula2_Alpha;
            factors._formula2_Pref = this._formula2_Pref;
            factors._formula2_a = this._formula2_a;
            factors._formula2_b = this._formula2_b;
            factors._formula2_m = this._formula2_m;
            factors._formula3_a = this._formula3_a;
            factors._formula3_r = this._formula3_r;
            factors._formula3_TaoY = this._formula3_TaoY;
            factors._formula3_GMax = this._formula3_GMax;
            factors._datumdependent_YoungsModulus = this._datumdependent_YoungsModulus;
            factors._datumdependent_PoissonsRatio = this._datumdependent_PoissonsRatio;
            factors._datumdependent_YoungsModulusResidual = this._datumdependent_YoungsModulusResidual;
            // The clone receives this object's PhreaticCondition as it stands. No copying method
            // of PhreaticCondition is called, and the instance the constructor made for the clone
            // is discarded.
            factors._phreaticCondition = this._phreaticCondition;
            factors._gw_permeability = this._gw_permeability;
            factors._gw_wcSat = this._gw_wcSat;
            factors._gw_wcRes = this._gw_wcRes;
            factors._gw_mv = this._gw_mv;
            factors._gw_k2k1Ratio = this._gw_k2k1Ratio;
            factors._gw_k3k1Ratio = this._gw_k3k1Ratio;
            factors._gw_k1Angle = this._gw_k1Angle;
            factors._gw_useAirEntryPressure = this._gw_useAirEntryPressure;
            factors._gw_airEntryPressure = this._gw_airEntryPressure;
            factors._gw_poreSizeIndex = this._gw_poreSizeIndex;
            factors._gw_bubblingPressure = this._gw_bubblingPressure;
            factors._gw_fredXingA = this._gw_fredXingA;
            factors._gw_fredXingB = this._gw_fredXingB;
            factors._gw_fredXingC = this._gw_fredXingC;
            factors._gw_gardnerA = this._gw_gardnerA;
            factors._gw_gardnerN = this._gw_gardnerN;
            factors._gw_vanGnuAlpha = this._gw_vanGnuAlpha;
            factors._gw_vanGnuN = this._gw_vanGnuN;
            factors._gw_useCustomM = this._gw_useCustomM;
            factors._gw_vanGnuM = this._gw_vanGnuM;
            // The clone is complete only if every field has its line above. A field added later
            // but left out here keeps its 1.0 or false default in the copy.
            return factors;
        }

        /// <summary>
        /// Resets every value field by direct assignment, so no change notifications are raised.
        /// Code bound to the properties is not told about the reset.
        /// </summary>
        public void restoreDefault() {
            // BEFORE_FIRST is also the stage fromXML falls back to when the saved UID is not
            // found.
            _stage = Stage.BEFORE_FIRST;
            // Every double default here is 1.0. For example, a freshly built object has
            // MohrCoulomb_Cohesion equal to 1.0, and fromXML keeps that value when a file has no
            // MohrCoulomb_Cohesion key.
            _mohrCoulomb_TensileStrength = 1.0;
            _mohrCoulomb_FrictionAngle = 1.0;
            _mohrCoulomb_Cohesion = 1.0;
            _mohrCoulomb_TensileStrengthResidual = 1.0;
            _mohrCoulomb_FrictionAngleResidual = 1.0;
            _mohrCoulomb_CohesionResidual = 1.0;
            _mohrCoulomb_DilationAngle = 1.0;
            // Each reset-yield flag defaults to false.
            _mohrCoulomb_ResetYield = false;
            _mohrCoulomb_UnsaturatedPhiB = 1.0;
            _mohrCoulomb_UnsaturatedAirEntry = 1.0;
            _hoekBrown_IntactCompressiveStrength = 1.0;
            _hoekBrown_mbParameterPeak = 1.0;
            _hoekBrown_sParameterPeak = 1.0;
            _hoekBrown_DilationParameter = 1.0;
            _hoekBrown_mbParameterResidual = 1.0;
            _hoekBrown_sParameterResidual = 1.0;
            _druckerPrager_TensileStrength = 1.0;
            _druckerPrager_qParameterPeak = 1.0;
            _druckerPrager_kParameterPeak = 1.0;
            _druckerPrager_TensileStrengthResidual = 1.0;
            _druckerPrager_qParameterResidual = 1.0;
            _druckerPrager_kParameterResidual = 1.0;
            _druckerPrager_DilationParameter = 1.0;
            _genHoekBrown_IntactCompressiveStrength = 1.0;
            _genHoekBrown_mbParameterPeak = 1.0;
            _genHoekBrown_aParameterPeak = 1.0;
            _genHoekBrown_sParameterPeak = 1.0;
            _genHoekBrown_DilationParameter = 1.0;
            _genHoekBrown_mbParameterResidual = 1.0;
            _genHoekBrown_aParameterResidual = 1.0;
            _genHoekBrown_sParameterResidual = 1.0;
            _camClay_CriticalStateLineSlope = 1.0;
            _camClay_Lambda = 1.0;
            _camClay_Kappa = 1.0;
            _camClay_Gamma = 1.0;
            _camClay_N = 1.0;
            _camClay_OCR = 1.0;
            _camClay_Po = 1.0;
            _mohrCoulombWithCap_TensileStrength = 1.0;
            _mohrCoulombWithCap_FrictionAngle = 1.0;
            _mohrCoulombWithCap_Cohesion = 1.0;
            _mohrCoulombWithCap_DilationAngle = 1.0;
            _softeningHardeningModel_TensileStrength = 1.0;
            _softeningHardeningModel_FrictionAngle = 1.0;
            _softeningHardeningModel_Cohesion = 1.0;
            _softeningHardeningModel_DilationAngle = 1.0;
            _softeningHardeningModel_HardeningProperty = 1.0;
            _isotropic_YoungsModulus = 1.0;
            _isotropic_PoissonsRatio = 1.0;
            _isotropic_YoungsModulusResidual = 1.0;
            _transverse_ShearModulus = 1.0;
            _transverse_Angle = 1.0;
            _transverse_E1Ez = 1.0;
            _transverse_E2 = 1.0;
            _transverse_v12 = 1.0;
            _transverse_v1z = 1.0;
            _transverse_ResetYield = false;
            _orthotropic_ShearModulusG12 = 1.0;
            _orthotropic_ShearModulusG13 = 1.0;
            _orthotropic_ShearModulusG23 = 1.0;
            _orthotropic_Angle = 1.0;
            _orthotropic_E1 = 1.0;
            _orthotropic_E2 = 1.0;
            _orthotropic_Ez = 1.0;
            _orthotropic_v12 = 1.0;
            _orthotropic_v1z = 1.0;
            _orthotropic_v2z = 1.0;
            _orthotropic_ResetYield = false;
            _duncanChang_ModulusNumber = 1.0;
            _duncanChang_ModulusExp = 1.0;
            _duncanChang_UnloadingModulusNumber = 1.0;
            _duncanChang_FailureRatio = 1.0;
            _duncanChang_AtmosphericPressure = 1.0;
            _duncanChang_PoissonsRatio = 1.0;
            _duncanChang_BulkModulusNumber = 1.0;
            _duncanChang_BulkModulusExp = 1.0;
            _duncanChang_ResetYield = false;
            _nonLinear_YoungsModulusResidual = 1.0;
            _nonLinear_PoissonsRatio = 1.0;
            _nonLinear_ResetYield = false;
            _formula1_InitialE = 1.0;
            _formula1_Alpha = 1.0;
            _formula1_Pref = 1.0;
            _formula2_InitialE = 1.0;
            _formula2_Alpha = 1.0;
            _formula2_Pref = 1.0;
            _formula2_a = 1.0;
            _formula2_b = 1.0;
            _formula2_m = 1.0;
            _formula3_a = 1.0;
            _formula3_r = 1.0;
            _formula3_TaoY = 1.0;
            _formula3_GMax = 1.0;
            _datumdependent_YoungsModulus = 1.0;
            _datumdependent_PoissonsRatio = 1.0;
            _datumdependent_YoungsModulusResidual = 1.0;
            // A call made after construction replaces any PhreaticCondition that was passed to the
            // constructor or set through the property, leaving a fresh one.
            _phreaticCondition = new PhreaticCondition();
            _gw_permeability = 1.0;
            _gw_wcSat = 1.0;
            _gw_wcRes = 1.0;
            _gw_mv = 1.0;
            _gw_k2k1Ratio = 1.0;
            _gw_k3k1Ratio = 1.0;
            _gw_k1Angle = 1.0;
            // Both groundwater flags, this one and _gw_useCustomM, default to false.
            _gw_useAirEntryPressure = false;
            _gw_airEntryPressure = 1.0;
            _gw_poreSizeIndex = 1.0;
            _gw_bubblingPressure = 1.0;
            _gw_fredXingA = 1.0;
            _gw_fredXingB = 1.0;
            _gw_fredXingC = 1.0;
            _gw_gardnerA = 1.0;
            _gw_gardnerN = 1.0;
            _gw_vanGnuAlpha = 1.0;
            _gw_vanGnuN = 1.0;
            _gw_useCustomM = false;
            _gw_vanGnuM = 1.0;
        }

        #region Factors
        /// <summary>
        /// Only this property carries a DisplayProperty attribute next to its DisplayName; the
        /// attribute gives a label and this property's name. Its residual partner is
        /// MohrCoulomb_TensileStrengthResidual.
        /// </summary>
        [DisplayName("MohrCoulomb : Tensile Strength [peak](%u) : %pressure")] [DisplayProperty("Tensile Strength", "MohrCoulomb_TensileStrength")] public double MohrCoulomb_TensileStrength {
            get => _mohrCoulomb_TensileStrength;
            set {
                // double.Equals treats NaN as equal to NaN, and 0.0 as equal to -0.0. So assigning
                // NaN over NaN, or -0.0 over 0.0, changes nothing and raises no event.
                if (!value.Equals(_mohrCoulomb_TensileStrength)) {
                    _mohrCoulomb_TensileStrength = value;
                    // nameof ties the notification string to the property name. Renaming the
                    // property also renames the event argument that listeners compare against.
                    RaisePropertyChanged(nameof(MohrCoulomb_TensileStrength));
                }
            }
        }

        /// <summary>
        /// Peak friction angle; the label gives degrees. The residual angle is a separate property
        /// further down, so setting this one leaves that one unchanged.
        /// </summary>
        [DisplayName("MohrCoulomb : Friction Angle [peak](°)")] public double MohrCoulomb_FrictionAngle {
            get => _mohrCoulomb_FrictionAngle;
            set {
                if (!value.Equals(_mohrCoulomb_FrictionAngle)) {
                    _mohrCoulomb_FrictionAngle = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_FrictionAngle));
                }
            }
        }

        /// <summary>
        /// Peak cohesion, stored under the key MohrCoulomb_Cohesion. It is independent of
        /// MohrCoulombWithCap_Cohesion and SofteningHardeningModel_Cohesion, which have their own
        /// fields.
        /// </summary>
        [DisplayName("MohrCoulomb : Cohesion [peak](%u) : %pressure")] public double MohrCoulomb_Cohesion {
            get => _mohrCoulomb_Cohesion;
            set {
                if (!value.Equals(_mohrCoulomb_Cohesion)) {
                    _mohrCoulomb_Cohesion = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_Cohesion));
                }
            }
        }

        /// <summary>
        /// Residual tensile strength. Nothing in this class compares it with the peak value, so any
        /// ordering between the two is up to callers.
        /// </summary>
        [DisplayName("MohrCoulomb : Tensile Strength [res](%u) : %pressure")] public double MohrCoulomb_TensileStrengthResidual {
            get => _mohrCoulomb_TensileStrengthResidual;
            set {
                if (!value.Equals(_mohrCoulomb_TensileStrengthResidual)) {
                    _mohrCoulomb_TensileStrengthResidual = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_TensileStrengthResidual));
                }
            }
        }

        /// <summary>
        /// Residual friction angle in degrees per its label, saved under
        /// MohrCoulomb_FrictionAngleResidual.
        /// </summary>
        [DisplayName("MohrCoulomb : Friction Angle [res](°)")] public double MohrCoulomb_FrictionAngleResidual {
            get => _mohrCoulomb_FrictionAngleResidual;
            set {
                if (!value.Equals(_mohrCoulomb_FrictionAngleResidual)) {
                    _mohrCoulomb_FrictionAngleResidual = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_FrictionAngleResidual));
                }
            }
        }

        /// <summary>
        /// Residual cohesion. Like the other residual values it starts at 1.0 and is saved and
        /// cloned alongside its peak value.
        /// </summary>
        [DisplayName("MohrCoulomb : Cohesion [res](%u) : %pressure")] public double MohrCoulomb_CohesionResidual {
            get => _mohrCoulomb_CohesionResidual;
            set {
                if (!value.Equals(_mohrCoulomb_CohesionResidual)) {
                    _mohrCoulomb_CohesionResidual = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_CohesionResidual));
                }
            }
        }

        /// <summary>
        /// A single dilation angle for the group, with no peak/residual split.
        /// </summary>
        [DisplayName("MohrCoulomb : Dilation Angle (°)")] public double MohrCoulomb_DilationAngle {
            get => _mohrCoulomb_DilationAngle;
            set {
                if (!value.Equals(_mohrCoulomb_DilationAngle)) {
                    _mohrCoulomb_DilationAngle = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_DilationAngle));
                }
            }
        }

        /// <summary>
        /// For bools, Equals compares the two truth values, so setting the same flag again raises
        /// nothing.
        /// </summary>
        [DisplayName("MohrCoulomb : Reset Yield")] public bool MohrCoulomb_ResetYield {
            get => _mohrCoulomb_ResetYield;
            set {
                if (!value.Equals(_mohrCoulomb_ResetYield)) {
                    _mohrCoulomb_ResetYield = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_ResetYield));
                }
            }
        }

        /// <summary>
        /// The label says only Phi B, while the field and XML key carry Unsaturated in the name.
        /// </summary>
        [DisplayName("MohrCoulomb : Phi B")] public double MohrCoulomb_UnsaturatedPhiB {
            get => _mohrCoulomb_UnsaturatedPhiB;
            set {
                if (!value.Equals(_mohrCoulomb_UnsaturatedPhiB)) {
                    _mohrCoulomb_UnsaturatedPhiB = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_UnsaturatedPhiB));
                }
            }
        }

        /// <summary>
        /// Unsaturated air-entry value for the Mohr-Coulomb group. It is stored separately from
        /// GW_AirEntryPressure, and nothing here keeps the two in step.
        /// </summary>
        [DisplayName("MohrCoulomb : Air Entry (%u) : %pressure")] public double MohrCoulomb_UnsaturatedAirEntry {
            get => _mohrCoulomb_UnsaturatedAirEntry;
            set {
                if (!value.Equals(_mohrCoulomb_UnsaturatedAirEntry)) {
                    _mohrCoulomb_UnsaturatedAirEntry = value;
                    RaisePropertyChanged(nameof(MohrCoulomb_UnsaturatedAirEntry));
                }
            }
        }

        /// <summary>
        /// Intact compressive strength for the Hoek-Brown group. It is separate from
        /// GenHoekBrown_IntactCompressiveStrength, which has its own field and key.
        /// </summary>
        [DisplayName("HoekBrown : Intact Comp. Strength (%u) : %pressure")] public double HoekBrown_IntactCompressiveStrength {
            get => _hoekBrown_IntactCompressiveStrength;
            set {
                if (!value.Equals(_hoekBrown_IntactCompressiveStrength)) {
                    _hoekBrown_IntactCompressiveStrength = value;
                    RaisePropertyChanged(nameof(HoekBrown_IntactCompressiveStrength));
                }
            }
        }

        /// <summary>
        /// Residual mb, declared ahead of the peak value. Properties, restoreDefault and the XML
        /// keys do not depend on that order.
        /// </summary>
        [DisplayName("HoekBrown : mb Parameter [res]")] public double HoekBrown_mbParameterResidual {
            get => _hoekBrown_mbParameterResidual;
            set {
                if (!value.Equals(_hoekBrown_mbParameterResidual)) {
                    _hoekBrown_mbParameterResidual = value;
                    RaisePropertyChanged(nameof(HoekBrown_mbParameterResidual));
                }
            }
        }

        /// <summary>
        /// Peak s parameter, saved under HoekBrown_sParameterPeak.
        /// </summary>
        [DisplayName("HoekBrown : s Parameter [peak]")] public double HoekBrown_sParameterPeak {
            get => _hoekBrown_sParameterPeak;
            set {
                if (!value.Equals(_hoekBrown_sParameterPeak)) {
                    _hoekBrown_sParameterPeak = value;
                    RaisePropertyChanged(nameof(HoekBrown_sParameterPeak));
                }
            }
        }

        /// <summary>
        /// Hoek-Brown dilation parameter: one value, no peak/residual pair.
        /// </summary>
        [DisplayName("HoekBrown : Dilation Parameter")] public double HoekBrown_DilationParameter {
            get => _hoekBrown_DilationParameter;
            set {
                if (!value.Equals(_hoekBrown_DilationParameter)) {
                    _hoekBrown_DilationParameter = value;
                    RaisePropertyChanged(nameof(HoekBrown_DilationParameter));
                }
            }
        }

        /// <summary>
        /// Peak mb, paired with HoekBrown_mbParameterResidual above.
        /// </summary>
        [DisplayName("HoekBrown : mb Parameter [peak]")] public double HoekBrown_mbParameterPeak {
            get => _hoekBrown_mbParameterPeak;
            set {
                if (!value.Equals(_hoekBrown_mbParameterPeak)) {
                    _hoekBrown_mbParameterPeak = value;
                    RaisePropertyChanged(nameof(HoekBrown_mbParameterPeak));
                }
            }
        }

        /// <summary>
        /// Residual s parameter, the last of the six Hoek-Brown values.
        /// </summary>
        [DisplayName("HoekBrown : s Parameter [res]")] public double HoekBrown_sParameterResidual {
            get => _hoekBrown_sParameterResidual;
            set {
                if (!value.Equals(_hoekBrown_sParameterResidual)) {
                    _hoekBrown_sParameterResidual = value;
                    RaisePropertyChanged(nameof(HoekBrown_sParameterResidual));
                }
            }
        }

        /// <summary>
        /// Despite having no Peak suffix, the label calls this the peak tensile strength. Its XML
        /// key is DruckerPrager_TensileStrength.
        /// </summary>
        [DisplayName("DruckerPrager : Tensile Strength [peak](%u) : %pressure")] public double DruckerPrager_TensileStrength {
            get => _druckerPrager_TensileStrength;
            set {
                if (!value.Equals(_druckerPrager_TensileStrength)) {
                    _druckerPrager_TensileStrength = value;
                    RaisePropertyChanged(nameof(DruckerPrager_TensileStrength));
                }
            }
        }

        /// <summary>
        /// Peak q parameter. Its label has no unit token, unlike the k parameter below.
        /// </summary>
        [DisplayName("DruckerPrager : q Parameter [peak]")] public double DruckerPrager_qParameterPeak {
            get => _druckerPrager_qParameterPeak;
            set {
                if (!value.Equals(_druckerPrager_qParameterPeak)) {
                    _druckerPrager_qParameterPeak = value;
                    RaisePropertyChanged(nameof(DruckerPrager_qParameterPeak));
                }
            }
        }

        /// <summary>
        /// Peak k parameter, whose label carries the same pressure-unit tokens as the strength
        /// values.
        /// </summary>
        [DisplayName("DruckerPrager : k Parameter [peak](%u) : %pressure")] public double DruckerPrager_kParameterPeak {
            get => _druckerPrager_kParameterPeak;
            set {
                if (!value.Equals(_druckerPrager_kParameterPeak)) {
                    _druckerPrager_kParameterPeak = value;
                    RaisePropertyChanged(nameof(DruckerPrager_kParameterPeak));
                }
            }
        }

        /// <summary>
        /// Residual Drucker-Prager tensile strength, stored independently of the peak value.
        /// </summary>
        [DisplayName("DruckerPrager : Tensile Strength [res](%u) : %pressure")] public double DruckerPrager_TensileStrengthResidual {
            get => _druckerPrager_TensileStrengthResidual;
            set {
                if (!value.Equals(_druckerPrager_TensileStrengthResidual)) {
                    _druckerPrager_TensileStrengthResidual = value;
                    RaisePropertyChanged(nameof(DruckerPrager_TensileStrengthResidual));
                }
            }
        }

        /// <summary>
        /// Residual q parameter, saved under DruckerPrager_qParameterResidual.
        /// </summary>
        [DisplayName("DruckerPrager : q Parameter [res]")] public double DruckerPrager_qParameterResidual {
            get => _druckerPrager_qParameterResidual;
            set {
                if (!value.Equals(_druckerPrager_qParameterResidual)) {
                    _druckerPrager_qParameterResidual = value;
                    RaisePropertyChanged(nameof(DruckerPrager_qParameterResidual));
                }
            }
        }

        /// <summary>
        /// Residual k parameter, paired with DruckerPrager_kParameterPeak.
        /// </summary>
        [DisplayName("DruckerPrager : k Parameter [res](%u) : %pressure")] public double DruckerPrager_kParameterResidual {
            get => _druckerPrager_kParameterResidual;
            set {
                if (!value.Equals(_druckerPrager_kParameterResidual)) {
                    _druckerPrager_kParameterResidual = value;
                    RaisePropertyChanged(nameof(DruckerPrager_kParameterResidual));
                }
            }
        }

        /// <summary>
        /// Single Drucker-Prager dilation parameter.
        /// </summary>
        [DisplayName("DruckerPrager : Dilation Parameter")] public double DruckerPrager_DilationParameter {
            get => _druckerPrager_DilationParameter;
            set {
                if (!value.Equals(_druckerPrager_DilationParameter)) {
                    _druckerPrager_DilationParameter = value;
                    RaisePropertyChanged(nameof(DruckerPrager_DilationParameter));
                }
            }
        }

        /// <summary>
        /// Intact strength for the generalised Hoek-Brown group, kept apart from the plain
        /// HoekBrown value of the same name.
        /// </summary>
        [DisplayName("GenHoekBrown : Intact Comp. Strength (%u) : %pressure")] public double GenHoekBrown_IntactCompressiveStrength {
            get => _genHoekBrown_IntactCompressiveStrength;
            set {
                if (!value.Equals(_genHoekBrown_IntactCompressiveStrength)) {
                    _genHoekBrown_IntactCompressiveStrength = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_IntactCompressiveStrength));
                }
            }
        }

        /// <summary>
        /// Peak mb for the generalised group. Changing it raises only GenHoekBrown_mbParameterPeak,
        /// not the HoekBrown notification.
        /// </summary>
        [DisplayName("GenHoekBrown : mb Parameter [peak]")] public double GenHoekBrown_mbParameterPeak {
            get => _genHoekBrown_mbParameterPeak;
            set {
                if (!value.Equals(_genHoekBrown_mbParameterPeak)) {
                    _genHoekBrown_mbParameterPeak = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_mbParameterPeak));
                }
            }
        }

        /// <summary>
        /// Peak a parameter, a value the plain HoekBrown group does not have.
        /// </summary>
        [DisplayName("GenHoekBrown : a Parameter [peak]")] public double GenHoekBrown_aParameterPeak {
            get => _genHoekBrown_aParameterPeak;
            set {
                if (!value.Equals(_genHoekBrown_aParameterPeak)) {
                    _genHoekBrown_aParameterPeak = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_aParameterPeak));
                }
            }
        }

        /// <summary>
        /// Peak s parameter of the generalised group.
        /// </summary>
        [DisplayName("GenHoekBrown : s Parameter [peak]")] public double GenHoekBrown_sParameterPeak {
            get => _genHoekBrown_sParameterPeak;
            set {
                if (!value.Equals(_genHoekBrown_sParameterPeak)) {
                    _genHoekBrown_sParameterPeak = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_sParameterPeak));
                }
            }
        }

        /// <summary>
        /// Generalised Hoek-Brown dilation parameter.
        /// </summary>
        [DisplayName("GenHoekBrown : Dilation Parameter")] public double GenHoekBrown_DilationParameter {
            get => _genHoekBrown_DilationParameter;
            set {
                if (!value.Equals(_genHoekBrown_DilationParameter)) {
                    _genHoekBrown_DilationParameter = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_DilationParameter));
                }
            }
        }

        /// <summary>
        /// Residual mb of the generalised group.
        /// </summary>
        [DisplayName("GenHoekBrown : mb Parameter [res]")] public double GenHoekBrown_mbParameterResidual {
            get => _genHoekBrown_mbParameterResidual;
            set {
                if (!value.Equals(_genHoekBrown_mbParameterResidual)) {
                    _genHoekBrown_mbParameterResidual = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_mbParameterResidual));
                }
            }
        }

        /// <summary>
        /// Residual a parameter, saved under GenHoekBrown_aParameterResidual.
        /// </summary>
        [DisplayName("GenHoekBrown : a Parameter [res]")] public double GenHoekBrown_aParameterResidual {
            get => _genHoekBrown_aParameterResidual;
            set {
                if (!value.Equals(_genHoekBrown_aParameterResidual)) {
                    _genHoekBrown_aParameterResidual = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_aParameterResidual));
                }
            }
        }

        /// <summary>
        /// Residual s parameter, the last generalised Hoek-Brown value.
        /// </summary>
        [DisplayName("GenHoekBrown : s Parameter [res]")] public double GenHoekBrown_sParameterResidual {
            get => _genHoekBrown_sParameterResidual;
            set {
                if (!value.Equals(_genHoekBrown_sParameterResidual)) {
                    _genHoekBrown_sParameterResidual = value;
                    RaisePropertyChanged(nameof(GenHoekBrown_sParameterResidual));
                }
            }
        }

        /// <summary>
        /// Cam-Clay critical state line slope. Like the rest of this group it has no unit token in
        /// its label.
        /// </summary>
        [DisplayName("CamClay : Critical State Line Slope")] public double CamClay_CriticalStateLineSlope {
            get => _camClay_CriticalStateLineSlope;
            set {
                if (!value.Equals(_camClay_CriticalStateLineSlope)) {
                    _camClay_CriticalStateLineSlope = value;
                    RaisePropertyChanged(nameof(CamClay_CriticalStateLineSlope));
                }
            }
        }

        /// <summary>
        /// Cam-Clay Lambda, saved under CamClay_Lambda.
        /// </summary>
        [DisplayName("CamClay : Lambda")] public double CamClay_Lambda {
            get => _camClay_Lambda;
            set {
                if (!value.Equals(_camClay_Lambda)) {
                    _camClay_Lambda = value;
                    RaisePropertyChanged(nameof(CamClay_Lambda));
                }
            }
        }

        /// <summary>
        /// Cam-Clay Kappa. This class places no relation between it and Lambda.
        /// </summary>
        [DisplayName("CamClay : Kappa")] public double CamClay_Kappa {
            get => _camClay_Kappa;
            set {
                if (!value.Equals(_camClay_Kappa)) {
                    _camClay_Kappa = value;
                    RaisePropertyChanged(nameof(CamClay_Kappa));
                }
            }
        }

        /// <summary>
        /// Cam-Clay Gamma.
        /// </summary>
        [DisplayName("CamClay : Gamma")] public double CamClay_Gamma {
            get => _camClay_Gamma;
            set {
                if (!value.Equals(_camClay_Gamma)) {
                    _camClay_Gamma = value;
                    RaisePropertyChanged(nameof(CamClay_Gamma));
                }
            }
        }

        /// <summary>
        /// Cam-Clay N, a one-letter name used as it stands in the field, property and key.
        /// </summary>
        [DisplayName("CamClay : N")] public double CamClay_N {
            get => _camClay_N;
            set {
                if (!value.Equals(_camClay_N)) {
                    _camClay_N = value;
                    RaisePropertyChanged(nameof(CamClay_N));
                }
            }
        }

        /// <summary>
        /// Cam-Clay OCR.
        /// </summary>
        [DisplayName("CamClay : OCR")] public double CamClay_OCR {
            get => _camClay_OCR;
            set {
                if (!value.Equals(_camClay_OCR)) {
                    _camClay_OCR = value;
                    RaisePropertyChanged(nameof(CamClay_OCR));
                }
            }
        }

        /// <summary>
        /// Cam-Clay Po, the last of the seven Cam-Clay values.
        /// </summary>
        [DisplayName("CamClay : Po")] public double CamClay_Po {
            get => _camClay_Po;
            set {
                if (!value.Equals(_camClay_Po)) {
                    _camClay_Po = value;
                    RaisePropertyChanged(nameof(CamClay_Po));
                }
            }
        }

        /// <summary>
        /// Tensile strength of the cap group. The label says peak, and no residual counterpart
        /// exists.
        /// </summary>
        [DisplayName("MohrCoulombWithCap : Tensile Strength [peak](%u) : %pressure")] public double MohrCoulombWithCap_TensileStrength {
            get => _mohrCoulombWithCap_TensileStrength;
            set {
                if (!value.Equals(_mohrCoulombWithCap_TensileStrength)) {
                    _mohrCoulombWithCap_TensileStrength = value;
                    RaisePropertyChanged(nameof(MohrCoulombWithCap_TensileStrength));
                }
            }
        }

        /// <summary>
        /// Friction angle of the cap group in degrees, independent of MohrCoulomb_FrictionAngle.
        /// </summary>
        [DisplayName("MohrCoulombWithCap : Friction Angle [peak](°)")] public double MohrCoulombWithCap_FrictionAngle {
            get => _mohrCoulombWithCap_FrictionAngle;
            set {
                if (!value.Equals(_mohrCoulombWithCap_FrictionAngle)) {
                    _mohrCoulombWithCap_FrictionAngle = value;
                    RaisePropertyChanged(nameof(MohrCoulombWithCap_FrictionAngle));
                }
            }
        }

        /// <summary>
        /// Cohesion of the cap group, saved under MohrCoulombWithCap_Cohesion.
        /// </summary>
        [DisplayName("MohrCoulombWithCap : Cohesion [peak](%u) : %pressure")] public double MohrCoulombWithCap_Cohesion {
            get => _mohrCoulombWithCap_Cohesion;
            set {
                if (!value.Equals(_mohrCoulombWithCap_Cohesion)) {
                    _mohrCoulombWithCap_Cohesion = value;
                    RaisePropertyChanged(nameof(MohrCoulombWithCap_Cohesion));
                }
            }
        }

        /// <summary>
        /// Dilation angle of the cap group.
        /// </summary>
        [DisplayName("MohrCoulombWithCap : Dilation Angle (°)")] public double MohrCoulombWithCap_DilationAngle {
            get => _mohrCoulombWithCap_DilationAngle;
            set {
                if (!value.Equals(_mohrCoulombWithCap_DilationAngle)) {
                    _mohrCoulombWithCap_DilationAngle = value;
                    RaisePropertyChanged(nameof(MohrCoulombWithCap_DilationAngle));
                }
            }
        }

        /// <summary>
        /// Tensile strength for the softening/hardening group, labelled peak.
        /// </summary>
        [DisplayName("SofteningHardeningModel : Tensile Strength [peak](%u) : %pressure")] public double SofteningHardeningModel_TensileStrength {
            get => _softeningHardeningModel_TensileStrength;
            set {
                if (!value.Equals(_softeningHardeningModel_TensileStrength)) {
                    _softeningHardeningModel_TensileStrength = value;
                    RaisePropertyChanged(nameof(SofteningHardeningModel_TensileStrength));
                }
            }
        }

        /// <summary>
        /// Friction angle for the softening/hardening group, in degrees per its label.
        /// </summary>
        [DisplayName("SofteningHardeningModel : Friction Angle [peak](°)")] public double SofteningHardeningModel_FrictionAngle {
            get => _softeningHardeningModel_FrictionAngle;
            set {
                if (!value.Equals(_softeningHardeningModel_FrictionAngle)) {
                    _softeningHardeningModel_FrictionAngle = value;
                    RaisePropertyChanged(nameof(SofteningHardeningModel_FrictionAngle));
                }
            }
        }

        /// <summary>
        /// Cohesion for the softening/hardening group.
        /// </summary>
        [DisplayName("SofteningHardeningModel : Cohesion [peak](%u) : %pressure")] public double SofteningHardeningModel_Cohesion {
            get => _softeningHardeningModel_Cohesion;
            set {
                if (!value.Equals(_softeningHardeningModel_Cohesion)) {
                    _softeningHardeningModel_Cohesion = value;
                    RaisePropertyChanged(nameof(SofteningHardeningModel_Cohesion));
                }
            }
        }

        /// <summary>
        /// Dilation angle for the softening/hardening group.
        /// </summary>
        [DisplayName("SofteningHardeningModel : Dilation Angle (°)")] public double SofteningHardeningModel_DilationAngle {
            get => _softeningHardeningModel_DilationAngle;
            set {
                if (!value.Equals(_softeningHardeningModel_DilationAngle)) {
                    _softeningHardeningModel_DilationAngle = value;
                    RaisePropertyChanged(nameof(SofteningHardeningModel_DilationAngle));
                }
            }
        }

        /// <summary>
        /// Hardening property, the one value this group has beyond the cap group's four.
        /// </summary>
        [DisplayName("SofteningHardeningModel : Hardening Property")] public double SofteningHardeningModel_HardeningProperty {
            get => _softeningHardeningModel_HardeningProperty;
            set {
                if (!value.Equals(_softeningHardeningModel_HardeningProperty)) {
                    _softeningHardeningModel_HardeningProperty = value;
                    RaisePropertyChanged(nameof(SofteningHardeningModel_HardeningProperty));
                }
            }
        }

        /// <summary>
        /// Isotropic Young's modulus, with pressure-unit tokens in its label.
        /// </summary>
        [DisplayName("Isotropic : Young's Modulus (%u) : %pressure")] public double Isotropic_YoungsModulus {
            get => _isotropic_YoungsModulus;
            set {
                if (!value.Equals(_isotropic_YoungsModulus)) {
                    _isotropic_YoungsModulus = value;
                    RaisePropertyChanged(nameof(Isotropic_YoungsModulus));
                }
            }
        }

        /// <summary>
        /// Isotropic Poisson's ratio. It defaults to 1.0 like every other double, and no range
        /// check is applied here.
        /// </summary>
        [DisplayName("Isotropic : Poisson's Ratio")] public double Isotropic_PoissonsRatio {
            get => _isotropic_PoissonsRatio;
            set {
                if (!value.Equals(_isotropic_PoissonsRatio)) {
                    _isotropic_PoissonsRatio = value;
                    RaisePropertyChanged(nameof(Isotropic_PoissonsRatio));
                }
            }
        }

        /// <summary>
        /// Residual isotropic modulus. Unlike the peak modulus, its label has no unit token.
        /// </summary>
        [DisplayName("Isotropic : Young's Modulus [res]")] public double Isotropic_YoungsModulusResidual {
            get => _isotropic_YoungsModulusResidual;
            set {
                if (!value.Equals(_isotropic_YoungsModulusResidual)) {
                    _isotropic_YoungsModulusResidual = value;
                    RaisePropertyChanged(nameof(Isotropic_YoungsModulusResidual));
                }
            }
        }

        /// <summary>
        /// The property name has no G12, but the label identifies this value as shear modulus G12.
        /// </summary>
        [DisplayName("Transverse : Shear Modulus G12 (%u) : %pressure")] public double Transverse_ShearModulus {
            get => _transverse_ShearModulus;
            set {
                if (!value.Equals(_transverse_ShearModulus)) {
                    _transverse_ShearModulus = value;
                    RaisePropertyChanged(nameof(Transverse_ShearModulus));
                }
            }
        }

        /// <summary>
        /// Angle from x to E1, in degrees per its label.
        /// </summary>
        [DisplayName("Transverse : Angle x to E1 (°)")] public double Transverse_Angle {
            get => _transverse_Angle;
            set {
                if (!value.Equals(_transverse_Angle)) {
                    _transverse_Angle = value;
                    RaisePropertyChanged(nameof(Transverse_Angle));
                }
            }
        }

        /// <summary>
        /// One value labelled E1 = Ez, so the transverse group holds a single field for both.
        /// </summary>
        [DisplayName("Transverse : E1 = Ez (%u) : %pressure")] public double Transverse_E1Ez {
            get => _transverse_E1Ez;
            set {
                if (!value.Equals(_transverse_E1Ez)) {
                    _transverse_E1Ez = value;
                    RaisePropertyChanged(nameof(Transverse_E1Ez));
                }
            }
        }

        /// <summary>
        /// Transverse E2, stored independently of E1Ez.
        /// </summary>
        [DisplayName("Transverse : E2 (%u) : %pressure")] public double Transverse_E2 {
            get => _transverse_E2;
            set {
                if (!value.Equals(_transverse_E2)) {
                    _transverse_E2 = value;
                    RaisePropertyChanged(nameof(Transverse_E2));
                }
            }
        }

        /// <summary>
        /// Transverse v12.
        /// </summary>
        [DisplayName("Transverse : v12")] public double Transverse_v12 {
            get => _transverse_v12;
            set {
                if (!value.Equals(_transverse_v12)) {
                    _transverse_v12 = value;
                    RaisePropertyChanged(nameof(Transverse_v12));
                }
            }
        }

        /// <summary>
        /// The label reads v=v1z, and the field, property and key all use v1z.
        /// </summary>
        [DisplayName("Transverse : v=v1z")] public double Transverse_v1z {
            get => _transverse_v1z;
            set {
                if (!value.Equals(_transverse_v1z)) {
                    _transverse_v1z = value;
                    RaisePropertyChanged(nameof(Transverse_v1z));
                }
            }
        }

        /// <summary>
        /// Reset flag for the transverse group, saved under Transverse_ResetYield.
        /// </summary>
        [DisplayName("Transverse : Reset Yield")] public bool Transverse_ResetYield {
            get => _transverse_ResetYield;
            set {
                if (!value.Equals(_transverse_ResetYield)) {
                    _transverse_ResetYield = value;
                    RaisePropertyChanged(nameof(Transverse_ResetYield));
                }
            }
        }

        /// <summary>
        /// The property is Orthotropic_ShearModulus12, but its field is
        /// _orthotropic_ShearModulusG12, and the XML key follows the property name.
        /// </summary>
        [DisplayName("Orthotropic : Shear Modulus G12 (%u) : %pressure")] public double Orthotropic_ShearModulus12 {
            get => _orthotropic_ShearModulusG12;
            set {
                if (!value.Equals(_orthotropic_ShearModulusG12)) {
                    _orthotropic_ShearModulusG12 = value;
                    RaisePropertyChanged(nameof(Orthotropic_ShearModulus12));
                }
            }
        }

        /// <summary>
        /// G13 shear modulus. As with G12, the property and key drop the G that the field keeps.
        /// </summary>
        [DisplayName("Orthotropic : Shear Modulus G13 (%u) : %pressure")] public double Orthotropic_ShearModulus13 {
            get => _orthotropic_ShearModulusG13;
            set {
                if (!value.Equals(_orthotropic_ShearModulusG13)) {
                    _orthotropic_ShearModulusG13 = value;
                    RaisePropertyChanged(nameof(Orthotropic_ShearModulus13));
                }
            }
        }

        /// <summary>
        /// G23 shear modulus, the third orthotropic shear value.
        /// </summary>
        [DisplayName("Orthotropic : Shear Modulus G23 (%u) : %pressure")] public double Orthotropic_ShearModulus23 {
            get => _orthotropic_ShearModulusG23;
            set {
                if (!value.Equals(_orthotropic_ShearModulusG23)) {
                    _orthotropic_ShearModulusG23 = value;
                    RaisePropertyChanged(nameof(Orthotropic_ShearModulus23));
                }
            }
        }

        /// <summary>
        /// Orthotropic angle from x to E1 in degrees. It is separate from Transverse_Angle.
        /// </summary>
        [DisplayName("Orthotropic : Angle x to E1 (°)")] public double Orthotropic_Angle {
            get => _orthotropic_Angle;
            set {
                if (!value.Equals(_orthotropic_Angle)) {
                    _orthotropic_Angle = value;
                    RaisePropertyChanged(nameof(Orthotropic_Angle));
                }
            }
        }

        /// <summary>
        /// Orthotropic E1, independent of Transverse_E1Ez.
        /// </summary>
        [DisplayName("Orthotropic : E1 (%u) : %pressure")] public double Orthotropic_E1 {
            get => _orthotropic_E1;
            set {
                if (!value.Equals(_orthotropic_E1)) {
                    _orthotropic_E1 = value;
                    RaisePropertyChanged(nameof(Orthotropic_E1));
                }
            }
        }

        /// <summary>
        /// Orthotropic E2.
        /// </summary>
        [DisplayName("Orthotropic : E2 (%u) : %pressure")] public double Orthotropic_E2 {
            get => _orthotropic_E2;
            set {
                if (!value.Equals(_orthotropic_E2)) {
                    _orthotropic_E2 = value;
                    RaisePropertyChanged(nameof(Orthotropic_E2));
                }
            }
        }

        /// <summary>
        /// Orthotropic Ez. Unlike the transverse group, the orthotropic group keeps it apart from
        /// E1.
        /// </summary>
        [DisplayName("Orthotropic : Ez (%u) : %pressure")] public double Orthotropic_Ez {
            get => _orthotropic_Ez;
            set {
                if (!value.Equals(_orthotropic_Ez)) {
                    _orthotropic_Ez = value;
                    RaisePropertyChanged(nameof(Orthotropic_Ez));
                }
            }
        }

        /// <summary>
        /// Orthotropic v12.
        /// </summary>
        [DisplayName("Orthotropic : v12")] public double Orthotropic_v12 {
            get => _orthotropic_v12;
            set {
                if (!value.Equals(_orthotropic_v12)) {
                    _orthotropic_v12 = value;
                    RaisePropertyChanged(nameof(Orthotropic_v12));
                }
            }
        }

        /// <summary>
        /// Orthotropic v1z.
        /// </summary>
        [DisplayName("Orthotropic : v1z")] public double Orthotropic_v1z {
            get => _orthotropic_v1z;
            set {
                if (!value.Equals(_orthotropic_v1z)) {
                    _orthotropic_v1z = value;
                    RaisePropertyChanged(nameof(Orthotropic_v1z));
                }
            }
        }

        /// <summary>
        /// Orthotropic v2z, the third Poisson-type value of this group.
        /// </summary>
        [DisplayName("Orthotropic : v2z")] public double Orthotropic_v2z {
            get => _orthotropic_v2z;
            set {
                if (!value.Equals(_orthotropic_v2z)) {
                    _orthotropic_v2z = value;
                    RaisePropertyChanged(nameof(Orthotropic_v2z));
                }
            }
        }

        /// <summary>
        /// Reset flag for the orthotropic group.
        /// </summary>
        [DisplayName("Orthotropic : Reset Yield")] public bool Orthotropic_ResetYield {
            get => _orthotropic_ResetYield;
            set {
                if (!value.Equals(_orthotropic_ResetYield)) {
                    _orthotropic_ResetYield = value;
                    RaisePropertyChanged(nameof(Orthotropic_ResetYield));
                }
            }
        }

        /// <summary>
        /// Duncan-Chang loading modulus number. The unloading number is a separate property below.
        /// </summary>
        [DisplayName("DuncanChang : Modulus Number")] public double DuncanChang_ModulusNumber {
            get => _duncanChang_ModulusNumber;
            set {
                if (!value.Equals(_duncanChang_ModulusNumber)) {
                    _duncanChang_ModulusNumber = value;
                    RaisePropertyChanged(nameof(DuncanChang_ModulusNumber));
                }
            }
        }

        /// <summary>
        /// Modulus exponent, labelled n.
        /// </summary>
        [DisplayName("DuncanChang : Modulus exp (n)")] public double DuncanChang_ModulusExp {
            get => _duncanChang_ModulusExp;
            set {
                if (!value.Equals(_duncanChang_ModulusExp)) {
                    _duncanChang_ModulusExp = value;
                    RaisePropertyChanged(nameof(DuncanChang_ModulusExp));
                }
            }
        }

        /// <summary>
        /// Unloading modulus number, saved under DuncanChang_UnloadingModulusNumber.
        /// </summary>
        [DisplayName("DuncanChang : Unloading Modulus Number")] public double DuncanChang_UnloadingModulusNumber {
            get => _duncanChang_UnloadingModulusNumber;
            set {
                if (!value.Equals(_duncanChang_UnloadingModulusNumber)) {
                    _duncanChang_UnloadingModulusNumber = value;
                    RaisePropertyChanged(nameof(DuncanChang_UnloadingModulusNumber));
                }
            }
        }

        /// <summary>
        /// Duncan-Chang failure ratio. No range is enforced here, and the default is 1.0.
        /// </summary>
        [DisplayName("DuncanChang : Failure Ratio")] public double DuncanChang_FailureRatio {
            get => _duncanChang_FailureRatio;
            set {
                if (!value.Equals(_duncanChang_FailureRatio)) {
                    _duncanChang_FailureRatio = value;
                    RaisePropertyChanged(nameof(DuncanChang_FailureRatio));
                }
            }
        }

        /// <summary>
        /// Atmospheric pressure used by this group, with pressure-unit tokens in its label.
        /// </summary>
        [DisplayName("DuncanChang : Atmospheric Pressure (%u) : %pressure")] public double DuncanChang_AtmosphericPressure {
            get => _duncanChang_AtmosphericPressure;
            set {
                if (!value.Equals(_duncanChang_AtmosphericPressure)) {
                    _duncanChang_AtmosphericPressure = value;
                    RaisePropertyChanged(nameof(DuncanChang_AtmosphericPressure));
                }
            }
        }

        /// <summary>
        /// Duncan-Chang Poisson's ratio, separate from the other groups' Poisson's ratios.
        /// </summary>
        [DisplayName("DuncanChang : Poisson's Ratio")] public double DuncanChang_PoissonsRatio {
            get => _duncanChang_PoissonsRatio;
            set {
                if (!value.Equals(_duncanChang_PoissonsRatio)) {
                    _duncanChang_PoissonsRatio = value;
                    RaisePropertyChanged(nameof(DuncanChang_PoissonsRatio));
                }
            }
        }

        /// <summary>
        /// Bulk modulus number, paired with the exponent labelled m below.
        /// </summary>
        [DisplayName("DuncanChang : Bulk Modulus Number")] public double DuncanChang_BulkModulusNumber {
            get => _duncanChang_BulkModulusNumber;
            set {
                if (!value.Equals(_duncanChang_BulkModulusNumber)) {
                    _duncanChang_BulkModulusNumber = value;
                    RaisePropertyChanged(nameof(DuncanChang_BulkModulusNumber));
                }
            }
        }

        /// <summary>
        /// Bulk modulus exponent, labelled m.
        /// </summary>
        [DisplayName("DuncanChang : Bulk Modulus exp (m)")] public double DuncanChang_BulkModulusExp {
            get => _duncanChang_BulkModulusExp;
            set {
                if (!value.Equals(_duncanChang_BulkModulusExp)) {
                    _duncanChang_BulkModulusExp = value;
                    RaisePropertyChanged(nameof(DuncanChang_BulkModulusExp));
                }
            }
        }

        /// <summary>
        /// Reset flag for the Duncan-Chang group.
        /// </summary>
        [DisplayName("DuncanChang : Reset Yield")] public bool DuncanChang_ResetYield {
            get => _duncanChang_ResetYield;
            set {
                if (!value.Equals(_duncanChang_ResetYield)) {
                    _duncanChang_ResetYield = value;
                    RaisePropertyChanged(nameof(DuncanChang_ResetYield));
                }
            }
        }

        /// <summary>
        /// Residual Young's modulus for the NonLinear group.
        /// </summary>
        [DisplayName("NonLinear : Young's Modulus [res]")] public double NonLinear_YoungsModulusResidual {
            get => _nonLinear_YoungsModulusResidual;
            set {
                if (!value.Equals(_nonLinear_YoungsModulusResidual)) {
                    _nonLinear_YoungsModulusResidual = value;
                    RaisePropertyChanged(nameof(NonLinear_YoungsModulusResidual));
                }
            }
        }

        /// <summary>
        /// NonLinear Poisson's ratio, saved under NonLinear_PoissonsRatio.
        /// </summary>
        [DisplayName("NonLinear : Poisson's Ratio")] public double NonLinear_PoissonsRatio {
            get => _nonLinear_PoissonsRatio;
            set {
                if (!value.Equals(_nonLinear_PoissonsRatio)) {
                    _nonLinear_PoissonsRatio = value;
                    RaisePropertyChanged(nameof(NonLinear_PoissonsRatio));
                }
            }
        }

        /// <summary>
        /// Reset flag for the NonLinear group, the last of the five reset flags.
        /// </summary>
        [DisplayName("NonLinear : Reset Yield")] public bool NonLinear_ResetYield {
            get => _nonLinear_ResetYield;
            set {
                if (!value.Equals(_nonLinear_ResetYield)) {
                    _nonLinear_ResetYield = value;
                    RaisePropertyChanged(nameof(NonLinear_ResetYield));
                }
            }
        }

        /// <summary>
        /// Initial E for Formula1, with pressure-unit tokens in its label.
        /// </summary>
        [DisplayName("Formula1 : Initial E (%u) : %pressure")] public double Formula1_InitialE {
            get => _formula1_InitialE;
            set {
                if (!value.Equals(_formula1_InitialE)) {
                    _formula1_InitialE = value;
                    RaisePropertyChanged(nameof(Formula1_InitialE));
                }
            }
        }

        /// <summary>
        /// Formula1 Alpha, independent of Formula2_Alpha.
        /// </summary>
        [DisplayName("Formula1 : Alpha")] public double Formula1_Alpha {
            get => _formula1_Alpha;
            set {
                if (!value.Equals(_formula1_Alpha)) {
                    _formula1_Alpha = value;
                    RaisePropertyChanged(nameof(Formula1_Alpha));
                }
            }
        }

        /// <summary>
        /// Formula1 Pref, a pressure-unit value per its label.
        /// </summary>
        [DisplayName("Formula1 : Pref (%u) : %pressure")] public double Formula1_Pref {
            get => _formula1_Pref;
            set {
                if (!value.Equals(_formula1_Pref)) {
                    _formula1_Pref = value;
                    RaisePropertyChanged(nameof(Formula1_Pref));
                }
            }
        }

        /// <summary>
        /// Initial E for Formula2.
        /// </summary>
        [DisplayName("Formula2 : Initial E (%u) : %pressure")] public double Formula2_InitialE {
            get => _formula2_InitialE;
            set {
                if (!value.Equals(_formula2_InitialE)) {
                    _formula2_InitialE = value;
                    RaisePropertyChanged(nameof(Formula2_InitialE));
                }
            }
        }

        /// <summary>
        /// Formula2 Alpha.
        /// </summary>
        [DisplayName("Formula2 : Alpha")] public double Formula2_Alpha {
            get => _formula2_Alpha;
            set {
                if (!value.Equals(_formula2_Alpha)) {
                    _formula2_Alpha = value;
                    RaisePropertyChanged(nameof(Formula2_Alpha));
                }
            }
        }

        /// <summary>
        /// Formula2 Pref.
        /// </summary>
        [DisplayName("Formula2 : Pref (%u) : %pressure")] public double Formula2_Pref {
            get => _formula2_Pref;
            set {
                if (!value.Equals(_formula2_Pref)) {
                    _formula2_Pref = value;
                    RaisePropertyChanged(nameof(Formula2_Pref));
                }
            }
        }

        /// <summary>
        /// Formula2 a. It shares a name with Formula3_a, but the two are separate fields with
        /// separate keys.
        /// </summary>
        [DisplayName("Formula2 : a")] public double Formula2_a {
            get => _formula2_a;
            set {
                if (!value.Equals(_formula2_a)) {
                    _formula2_a = value;
                    RaisePropertyChanged(nameof(Formula2_a));
                }
            }
        }

        /// <summary>
        /// Formula2 b.
        /// </summary>
        [DisplayName("Formula2 : b")] public double Formula2_b {
            get => _formula2_b;
            set {
                if (!value.Equals(_formula2_b)) {
                    _formula2_b = value;
                    RaisePropertyChanged(nameof(Formula2_b));
                }
            }
        }

        /// <summary>
        /// Formula2 m, the sixth and last Formula2 value.
        /// </summary>
        [DisplayName("Formula2 : m")] public double Formula2_m {
            get => _formula2_m;
            set {
                if (!value.Equals(_formula2_m)) {
                    _formula2_m = value;
                    RaisePropertyChanged(nameof(Formula2_m));
                }
            }
        }

        /// <summary>
        /// Formula3 a.
        /// </summary>
        [DisplayName("Formula3 : a")] public double Formula3_a {
            get => _formula3_a;
            set {
                if (!value.Equals(_formula3_a)) {
                    _formula3_a = value;
                    RaisePropertyChanged(nameof(Formula3_a));
                }
            }
        }

        /// <summary>
        /// Formula3 r.
        /// </summary>
        [DisplayName("Formula3 : r")] public double Formula3_r {
            get => _formula3_r;
            set {
                if (!value.Equals(_formula3_r)) {
                    _formula3_r = value;
                    RaisePropertyChanged(nameof(Formula3_r));
                }
            }
        }

        /// <summary>
        /// The label reads Tao YFactor, while the field, property and key use TaoY.
        /// </summary>
        [DisplayName("Formula3 : Tao YFactor (%u) : %pressure")] public double Formula3_TaoY {
            get => _formula3_TaoY;
            set {
                if (!value.Equals(_formula3_TaoY)) {
                    _formula3_TaoY = value;
                    RaisePropertyChanged(nameof(Formula3_TaoY));
                }
            }
        }

        /// <summary>
        /// Formula3 G Max, a pressure-unit value per its label.
        /// </summary>
        [DisplayName("Formula3 : G Max (%u) : %pressure")] public double Formula3_GMax {
            get => _formula3_GMax;
            set {
                if (!value.Equals(_formula3_GMax)) {
                    _formula3_GMax = value;
                    RaisePropertyChanged(nameof(Formula3_GMax));
                }
            }
        }

        /// <summary>
        /// DatumDependent Young's modulus. Its label has pressure-unit tokens, which the residual
        /// modulus label lacks.
        /// </summary>
        [DisplayName("DatumDependent : Young's Modulus (%u) : %pressure")] public double DatumDependent_YoungsModulus {
            get => _datumdependent_YoungsModulus;
            set {
                if (!value.Equals(_datumdependent_YoungsModulus)) {
                    _datumdependent_YoungsModulus = value;
                    RaisePropertyChanged(nameof(DatumDependent_YoungsModulus));
                }
            }
        }

        /// <summary>
        /// DatumDependent Poisson's ratio.
        /// </summary>
        [DisplayName("DatumDependent : Poisson's Ratio")] public double DatumDependent_PoissonsRatio {
            get => _datumdependent_PoissonsRatio;
            set {
                if (!value.Equals(_datumdependent_PoissonsRatio)) {
                    _datumdependent_PoissonsRatio = value;
                    RaisePropertyChanged(nameof(DatumDependent_PoissonsRatio));
                }
            }
        }

        /// <summary>
        /// DatumDependent residual modulus.
        /// </summary>
        [DisplayName("DatumDependent : Young's Modulus [res]")] public double DatumDependent_YoungsModulusResidual {
            get => _datumdependent_YoungsModulusResidual;
            set {
                if (!value.Equals(_datumdependent_YoungsModulusResidual)) {
                    _datumdependent_YoungsModulusResidual = value;
                    RaisePropertyChanged(nameof(DatumDependent_YoungsModulusResidual));
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this one holds an object and not a number or flag. Its
        /// value is read and written as a nested XML element.
        /// </summary>
        [DisplayName("GW : Water Condition")] public PhreaticCondition PhreaticCondition {
            get => _phreaticCondition;
            set {
                // Equals is called on the incoming value, so a null value fails there before the
                // field changes, which keeps the field non-null. Whether two conditions count as
                // equal is decided by PhreaticCondition's Equals.
                if (!value.Equals(_phreaticCondition)) {
                    // The given instance is stored without copying, so later edits made through
                    // the caller's reference show up here.
                    _phreaticCondition = value;
                    RaisePropertyChanged(nameof(PhreaticCondition));
                }
            }
        }

        /// <summary>
        /// Groundwater permeability K. Its label carries a permeability-unit token instead of a
        /// pressure one.
        /// </summary>
        [DisplayName("GW : K (%u) : %permeability")] public double GW_Permeability {
            get => _gw_permeability;
            set {
                // NaN != NaN is true, so assigning NaN over NaN raises an event every time here.
                // The Equals-based setters above stay silent in that case, and for all other
                // values the two checks agree.
                if (_gw_permeability != value) {
                    _gw_permeability = value;
                    RaisePropertyChanged(nameof(GW_Permeability));
                }
            }
        }

        /// <summary>
        /// Saturated water content. Its label carries length-unit tokens.
        /// </summary>
        [DisplayName("GW : WC sat (%u3/%u3) : %length")] public double GW_WCSat {
            get => _gw_wcSat;
            set {
                if (_gw_wcSat != value) {
                    _gw_wcSat = value;
                    RaisePropertyChanged(nameof(GW_WCSat));
                }
            }
        }

        /// <summary>
        /// Residual water content, stored independently of the saturated value.
        /// </summary>
        [DisplayName("GW : WC res (%u3/%u3) : %length")] public double GW_WCRes {
            get => _gw_wcRes;
            set {
                if (_gw_wcRes != value) {
                    _gw_wcRes = value;
                    RaisePropertyChanged(nameof(GW_WCRes));
                }
            }
        }

        /// <summary>
        /// The label shows mv with an inverse pressure unit, matching the field's comment.
        /// </summary>
        [DisplayName("GW : mv (1/%u) : %pressure")] public double GW_MV {
            get => _gw_mv;
            set {
                if (_gw_mv != value) {
                    _gw_mv = value;
                    RaisePropertyChanged(nameof(GW_MV));
                }
            }
        }

        /// <summary>
        /// Ratio of K2 to K1. No relation to GW_Permeability is kept here.
        /// </summary>
        [DisplayName("GW : K2/K1")] public double GW_K2K1Ratio {
            get => _gw_k2k1Ratio;
            set {
                if (_gw_k2k1Ratio != value) {
                    _gw_k2k1Ratio = value;
                    RaisePropertyChanged(nameof(GW_K2K1Ratio));
                }
            }
        }

        /// <summary>
        /// Ratio of K3 to K1.
        /// </summary>
        [DisplayName("GW : K3/K1")] public double GW_K3K1Ratio {
            get => _gw_k3k1Ratio;
            set {
                if (_gw_k3k1Ratio != value) {
                    _gw_k3k1Ratio = value;
                    RaisePropertyChanged(nameof(GW_K3K1Ratio));
                }
            }
        }

        /// <summary>
        /// Angle of K1, saved under GW_K1Angle.
        /// </summary>
        [DisplayName("GW : K1 Angle")] public double GW_K1Angle {
            get => _gw_k1Angle;
            set {
                if (_gw_k1Angle != value) {
                    _gw_k1Angle = value;
                    RaisePropertyChanged(nameof(GW_K1Angle));
                }
            }
        }

        /// <summary>
        /// Flag shown as Use AEP. Setting it does not change GW_AirEntryPressure.
        /// </summary>
        [DisplayName("GW : Use AEP")] public bool GW_UseAirEntryPressure {
            get => _gw_useAirEntryPressure;
            set {
                if (_gw_useAirEntryPressure != value) {
                    _gw_useAirEntryPressure = value;
                    RaisePropertyChanged(nameof(GW_UseAirEntryPressure));
                }
            }
        }

        /// <summary>
        /// Groundwater air entry pressure. It is kept and saved whether or not
        /// GW_UseAirEntryPressure is set.
        /// </summary>
        [DisplayName("GW : Air Entry Pressure")] public double GW_AirEntryPressure {
            get => _gw_airEntryPressure;
            set {
                if (_gw_airEntryPressure != value) {
                    _gw_airEntryPressure = value;
                    RaisePropertyChanged(nameof(GW_AirEntryPressure));
                }
            }
        }

        /// <summary>
        /// Pore size index, listed under BrooksCorey in its label.
        /// </summary>
        [DisplayName("GWBrooksCorey : Pore Size Index")] public double GW_PoreSizeIndex {
            get => _gw_poreSizeIndex;
            set {
                if (_gw_poreSizeIndex != value) {
                    _gw_poreSizeIndex = value;
                    RaisePropertyChanged(nameof(GW_PoreSizeIndex));
                }
            }
        }

        /// <summary>
        /// Bubbling pressure, the second BrooksCorey value, with pressure-unit tokens.
        /// </summary>
        [DisplayName("GWBrooksCorey : Bubbling Pressure (%u) : %pressure")] public double GW_BubblingPressure {
            get => _gw_bubblingPressure;
            set {
                if (_gw_bubblingPressure != value) {
                    _gw_bubblingPressure = value;
                    RaisePropertyChanged(nameof(GW_BubblingPressure));
                }
            }
        }

        /// <summary>
        /// FredXing A, the only FredXing value with a unit token.
        /// </summary>
        [DisplayName("GWFredXing : A (%u) : %pressure")] public double GW_FredXingA {
            get => _gw_fredXingA;
            set {
                if (_gw_fredXingA != value) {
                    _gw_fredXingA = value;
                    RaisePropertyChanged(nameof(GW_FredXingA));
                }
            }
        }

        /// <summary>
        /// FredXing B.
        /// </summary>
        [DisplayName("GWFredXing : B")] public double GW_FredXingB {
            get => _gw_fredXingB;
            set {
                if (_gw_fredXingB != value) {
                    _gw_fredXingB = value;
                    RaisePropertyChanged(nameof(GW_FredXingB));
                }
            }
        }

        /// <summary>
        /// FredXing C.
        /// </summary>
        [DisplayName("GWFredXing : C")] public double GW_FredXingC {
            get => _gw_fredXingC;
            set {
                if (_gw_fredXingC != value) {
                    _gw_fredXingC = value;
                    RaisePropertyChanged(nameof(GW_FredXingC));
                }
            }
        }

        /// <summary>
        /// Gardner a, saved under GW_GardnerA.
        /// </summary>
        [DisplayName("GWGardner : a")] public double GW_GardnerA {
            get => _gw_gardnerA;
            set {
                if (_gw_gardnerA != value) {
                    _gw_gardnerA = value;
                    RaisePropertyChanged(nameof(GW_GardnerA));
                }
            }
        }

        /// <summary>
        /// Gardner n.
        /// </summary>
        [DisplayName("GWGardner : n")] public double GW_GardnerN {
            get => _gw_gardnerN;
            set {
                if (_gw_gardnerN != value) {
                    _gw_gardnerN = value;
                    RaisePropertyChanged(nameof(GW_GardnerN));
                }
            }
        }

        /// <summary>
        /// VanGnu Alpha, whose label carries an inverse length unit.
        /// </summary>
        [DisplayName("GWVanGnu : Alpha (1/%u) : %length")] public double GW_VanGnuAlpha {
            get => _gw_vanGnuAlpha;
            set {
                if (_gw_vanGnuAlpha != value) {
                    _gw_vanGnuAlpha = value;
                    RaisePropertyChanged(nameof(GW_VanGnuAlpha));
                }
            }
        }

        /// <summary>
        /// VanGnu n.
        /// </summary>
        [DisplayName("GWVanGnu : n")] public double GW_VanGnuN {
            get => _gw_vanGnuN;
            set {
                if (_gw_vanGnuN != value) {
                    _gw_vanGnuN = value;
                    RaisePropertyChanged(nameof(GW_VanGnuN));
                }
            }
        }

        /// <summary>
        /// Flag shown as Use m. It is stored apart from GW_VanGnuM, and neither setter touches the
        /// other.
        /// </summary>
        [DisplayName("GWVanGnu : Use m")] public bool GW_UseCustomM {
            get => _gw_useCustomM;
            set {
                if (_gw_useCustomM != value) {
                    _gw_useCustomM = value;
                    RaisePropertyChanged(nameof(GW_UseCustomM));
                }
            }
        }

        /// <summary>
        /// VanGnu m. It is kept and saved whatever GW_UseCustomM holds.
        /// </summary>
        [DisplayName("GWVanGnu : m")] public double GW_VanGnuM {
            get => _gw_vanGnuM;
            set {
                if (_gw_vanGnuM != value) {
                    _gw_vanGnuM = value;
                    RaisePropertyChanged(nameof(GW_VanGnuM));
                }
            }
        }

        #endregion //Factors

        #region Remap from Data
        /// <summary>
        /// Public map that starts null. restoreDefault, clone, fromXML and toXML never touch it, so
        /// it is not saved or loaded, and a clone holds null.
        /// </summary>
        public Dictionary<string, int> rspile_assignments = null;
        #endregion //Remap

        #region IO
        /// <summary>
        /// Loads this object from its XML element by writing fields directly, so no change
        /// notifications are raised during loading.
        /// </summary>
        public override void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc) {
            // Reads the saved stage UID. The empty string is only the default handed to Item when
            // no Stage entry is present.
            string stageUID = xStageFactors.Item("Stage", "");
            // Stage objects are resolved through the document's ArbitraryData map. That map must
            // already hold the stage under this UID, or the stage falls back below.
            if (xDoc.ArbitraryData.ContainsKey(stageUID))
                _stage = xDoc.ArbitraryData[stageUID] as Stage;
            else
                _stage = Stage.BEFORE_FIRST;
            // Each read passes the field's current value as the default. On a fresh object that
            // default is 1.0, so a file lacking MohrCoulomb_TensileStrength leaves 1.0, while on a
            // reused object the previous value survives.
            _mohrCoulomb_TensileStrength = xStageFactors.Item("MohrCoulomb_TensileStrength", _mohrCoulomb_TensileStrength);
            _mohrCoulomb_FrictionAngle = xStageFactors.Item("MohrCoulomb_FrictionAngle", _mohrCoulomb_FrictionAngle);
            _mohrCoulomb_Cohesion = xStageFactors.Item("MohrCoulomb_Cohesion", _mohrCoulomb_Cohesion);
            _mohrCoulomb_TensileStrengthResidual = xStageFactors.Item("MohrCoulomb_TensileStrengthResidual", _mohrCoulomb_TensileStrengthResidual);
            _mohrCoulomb_FrictionAngleResidual = xStageFactors.Item("MohrCoulomb_FrictionAngleResidual", _mohrCoulomb_FrictionAngleResidual);
            _mohrCoulomb_CohesionResidual = xStageFactors.Item("MohrCoulomb_CohesionResidual", _mohrCoulomb_CohesionResidual);
            _mohrCoulomb_DilationAngle = xStageFactors.Item("MohrCoulomb_DilationAngle", _mohrCoulomb_DilationAngle);
            // Flags are read the same way, with the current value as the default, so a missing key
            // keeps the flag unchanged.
            _mohrCoulomb_ResetYield = xStageFactors.Item("MohrCoulomb_ResetYield", _mohrCoulomb_ResetYield);
            _mohrCoulomb_UnsaturatedPhiB = xStageFactors.Item("MohrCoulomb_UnsaturatedPhiB", _mohrCoulomb_UnsaturatedPhiB);
            _mohrCoulomb_UnsaturatedAirEntry = xStageFactors.Item("MohrCoulomb_UnsaturatedAirEntry", _mohrCoulomb_UnsaturatedAirEntry);
            _hoekBrown_IntactCompressiveStrength = xStageFactors.Item("HoekBrown_IntactCompressiveStrength", _hoekBrown_IntactCompressiveStrength);
            _hoekBrown_mbParameterPeak = xStageFactors.Item("HoekBrown_mbParameterPeak", _hoekBrown_mbParameterPeak);
            _hoekBrown_sParameterPeak = xStageFactors.Item("HoekBrown_sParameterPeak", _hoekBrown_sParameterPeak);
            _hoekBrown_DilationParameter = xStageFactors.Item("HoekBrown_DilationParameter", _hoekBrown_DilationParameter);
            _hoekBrown_mbParameterResidual = xStageFactors.Item("HoekBrown_mbParameterResidual", _hoekBrown_mbParameterResidual);
            _hoekBrown_sParameterResidual = xStageFactors.Item("HoekBrown_sParameterResidual", _hoekBrown_sParameterResidual);
            _druckerPrager_TensileStrength = xStageFactors.Item("DruckerPrager_TensileStrength", _druckerPrager_TensileStrength);
            _druckerPrager_qParameterPeak = xStageFactors.Item("DruckerPrager_qParameterPeak", _druckerPrager_qParameterPeak);
            _druckerPrager_kParameterPeak = xStageFactors.Item("DruckerPrager_kParameterPeak", _druckerPrager_kParameterPeak);
            _druckerPrager_TensileStrengthResidual = xStageFactors.Item("DruckerPrager_TensileStrengthResidual", _druckerPrager_TensileStrengthResidual);
            _druckerPrager_qParameterResidual = xStageFactors.Item("DruckerPrager_qParameterResidual", _druckerPrager_qParameterResidual);
            _druckerPrager_kParameterResidual = xStageFactors.Item("DruckerPrager_kParameterResidual", _druckerPrager_kParameterResidual);
            _druckerPrager_DilationParameter = xStageFactors.Item("DruckerPrager_DilationParameter", _druckerPrager_DilationParameter);
            _genHoekBrown_IntactCompressiveStrength = xStageFactors.Item("GenHoekBrown_IntactCompressiveStrength", _genHoekBrown_IntactCompressiveStrength);
            _genHoekBrown_mbParameterPeak = xStageFactors.Item("GenHoekBrown_mbParameterPeak", _genHoekBrown_mbParameterPeak);
            _genHoekBrown_aParameterPeak = xStageFactors.Item("GenHoekBrown_aParameterPeak", _genHoekBrown_aParameterPeak);
            _genHoekBrown_sParameterPeak = xStageFactors.Item("GenHoekBrown_sParameterPeak", _genHoekBrown_sParameterPeak);
            _genHoekBrown_DilationParameter = xStageFactors.Item("GenHoekBrown_DilationParameter", _genHoekBrown_DilationParameter);
            _genHoekBrown_mbParameterResidual = xStageFactors.Item("GenHoekBrown_mbParameterResidual", _genHoekBrown_mbParameterResidual);
            _genHoekBrown_aParameterResidual = xStageFactors.Item("GenHoekBrown_aParameterResidual", _genHoekBrown_aParameterResidual);
            _genHoekBrown_sParameterResidual = xStageFactors.Item("GenHoekBrown_sParameterResidual", _genHoekBrown_sParameterResidual);
            _camClay_CriticalStateLineSlope = xStageFactors.Item("CamClay_CriticalStateLineSlope", _camClay_CriticalStateLineSlope);
            _camClay_Lambda = xStageFactors.Item("CamClay_Lambda", _camClay_Lambda);
            _camClay_Kappa = xStageFactors.Item("CamClay_Kappa", _camClay_Kappa);
            _camClay_Gamma = xStageFactors.Item("CamClay_Gamma", _camClay_Gamma);
            _camClay_N = xStageFactors.Item("CamClay_N", _camClay_N);
            _camClay_OCR = xStageFactors.Item("CamClay_OCR", _camClay_OCR);
            _camClay_Po = xStageFactors.Item("CamClay_Po", _camClay_Po);
            _mohrCoulombWithCap_TensileStrength = xStageFactors.Item("MohrCoulombWithCap_TensileStrength", _mohrCoulombWithCap_TensileStrength);
            _mohrCoulombWithCap_FrictionAngle = xStageFactors.Item("MohrCoulombWithCap_FrictionAngle", _mohrCoulombWithCap_FrictionAngle);
            _mohrCoulombWithCap_Cohesion = xStageFactors.Item("MohrCoulombWithCap_Cohesion", _mohrCoulombWithCap_Cohesion);
            _mohrCoulombWithCap_DilationAngle = xStageFactors.Item("MohrCoulombWithCap_DilationAngle", _mohrCoulombWithCap_DilationAngle);
            _softeningHardeningModel_TensileStrength = xStageFactors.Item("SofteningHardeningModel_TensileStrength", _softeningHardeningModel_TensileStrength);
            _softeningHardeningModel_FrictionAngle = xStageFactors.Item("SofteningHardeningModel_FrictionAngle", _softeningHardeningModel_FrictionAngle);
            _softeningHardeningModel_Cohesion = xStageFactors.Item("SofteningHardeningModel_Cohesion", _softeningHardeningModel_Cohesion);
            _softeningHardeningModel_DilationAngle = xStageFactors.Item("SofteningHardeningModel_DilationAngle", _softeningHardeningModel_DilationAngle);
            _softeningHardeningModel_HardeningProperty = xStageFactors.Item("SofteningHardeningModel_HardeningProperty", _softeningHardeningModel_HardeningProperty);
            _isotropic_YoungsModulus = xStageFactors.Item("Isotropic_YoungsModulus", _isotropic_YoungsModulus);
            _isotropic_PoissonsRatio = xStageFactors.Item("Isotropic_PoissonsRatio", _isotropic_PoissonsRatio);
            _isotropic_YoungsModulusResidual = xStageFactors.Item("Isotropic_YoungsModulusResidual", _isotropic_YoungsModulusResidual);
            _transverse_ShearModulus = xStageFactors.Item("Transverse_ShearModulus", _transverse_ShearModulus);
            _transverse_Angle = xStageFactors.Item("Transverse_Angle", _transverse_Angle);
            _transverse_E1Ez = xStageFactors.Item("Transverse_E1Ez", _transverse_E1Ez);
            _transverse_E2 = xStageFactors.Item("Transverse_E2", _transverse_E2);
            _transverse_v12 = xStageFactors.Item("Transverse_v12", _transverse_v12);
            _transverse_v1z = xStageFactors.Item("Transverse_v1z", _transverse_v1z);
            _transverse_ResetYield = xStageFactors.Item("Transverse_ResetYield", _transverse_ResetYield);
            // These three keys drop the G that the fields keep and match what toXML writes. A key
            // changed on only one side breaks the round trip.
            _orthotropic_ShearModulusG12 = xStageFactors.Item("Orthotropic_ShearModulus12", _orthotropic_ShearModulusG12);
            _orthotropic_ShearModulusG13 = xStageFactors.Item("Orthotropic_ShearModulus13", _orthotropic_ShearModulusG13);
            _orthotropic_ShearModulusG23 = xStageFactors.Item("Orthotropic_ShearModulus23", _orthotropic_ShearModulusG23);
            _orthotropic_Angle = xStageFactors.Item("Orthotropic_Angle", _orthotropic_Angle);
            _orthotropic_E1 = xStageFactors.Item("Orthotropic_E1", _orthotropic_E1);
            _orthotropic_E2 = xStageFactors.Item("Orthotropic_E2", _orthotropic_E2);
            _orthotropic_Ez = xStageFactors.Item("Orthotropic_Ez", _orthotropic_Ez);
            _orthotropic_v12 = xStageFactors.Item("Orthotropic_v12", _orthotropic_v12);
            _orthotropic_v1z = xStageFactors.Item("Orthotropic_v1z", _orthotropic_v1z);
            _orthotropic_v2z = xStageFactors.Item("Orthotropic_v2z", _orthotropic_v2z);
            _orthotropic_ResetYield = xStageFactors.Item("Orthotropic_ResetYield", _orthotropic_ResetYield);
            _duncanChang_ModulusNumber = xStageFactors.Item("DuncanChang_ModulusNumber", _duncanChang_ModulusNumber);
            _duncanChang_ModulusExp = xStageFactors.Item("DuncanChang_ModulusExp", _duncanChang_ModulusExp);
            _duncanChang_UnloadingModulusNumber = xStageFactors.Item("DuncanChang_UnloadingModulusNumber", _duncanChang_UnloadingModulusNumber);
            _duncanChang_FailureRatio = xStageFactors.Item("DuncanChang_FailureRatio", _duncanChang_FailureRatio);
            _duncanChang_AtmosphericPressure = xStageFactors.Item("DuncanChang_AtmosphericPressure", _duncanChang_AtmosphericPressure);
            _duncanChang_PoissonsRatio = xStageFactors.Item("DuncanChang_PoissonsRatio", _duncanChang_PoissonsRatio);
            _duncanChang_BulkModulusNumber = xStageFactors.Item("DuncanChang_BulkModulusNumber", _duncanChang_BulkModulusNumber);
            _duncanChang_BulkModulusExp = xStageFactors.Item("DuncanChang_BulkModulusExp", _duncanChang_BulkModulusExp);
            _duncanChang_ResetYield = xStageFactors.Item("DuncanChang_ResetYield", _duncanChang_ResetYield);
            _nonLinear_YoungsModulusResidual = xStageFactors.Item("NonLinear_YoungsModulusResidual", _nonLinear_YoungsModulusResidual);
            _nonLinear_PoissonsRatio = xStageFactors.Item("NonLinear_PoissonsRatio", _nonLinear_PoissonsRatio);
            _nonLinear_ResetYield = xStageFactors.Item("NonLinear_ResetYield", _nonLinear_ResetYield);
            _formula1_InitialE = xStageFactors.Item("Formula1_InitialE", _formula1_InitialE);
            _formula1_Alpha = xStageFactors.Item("Formula1_Alpha", _formula1_Alpha);
            _formula1_Pref = xStageFactors.Item("Formula1_Pref", _formula1_Pref);
            _formula2_InitialE = xStageFactors.Item("Formula2_InitialE", _formula2_InitialE);
            _formula2_Alpha = xStageFactors.Item("Formula2_Alpha", _formula2_Alpha);
            _formula2_Pref = xStageFactors.Item("Formula2_Pref", _formula2_Pref);
            _formula2_a = xStageFactors.Item("Formula2_a", _formula2_a);
            _formula2_b = xStageFactors.Item("Formula2_b", _formula2_b);
            _formula2_m = xStageFactors.Item("Formula2_m", _formula2_m);
            _formula3_a = xStageFactors.Item("Formula3_a", _formula3_a);
            _formula3_r = xStageFactors.Item("Formula3_r", _formula3_r);
            _formula3_TaoY = xStageFactors.Item("Formula3_TaoY", _formula3_TaoY);
            _formula3_GMax = xStageFactors.Item("Formula3_GMax", _formula3_GMax);
            _datumdependent_YoungsModulus = xStageFactors.Item("DatumDependent_YoungsModulus", _datumdependent_YoungsModulus);
            _datumdependent_PoissonsRatio = xStageFactors.Item("DatumDependent_PoissonsRatio", _datumdependent_PoissonsRatio);
            _datumdependent_YoungsModulusResidual = xStageFactors.Item("DatumDependent_YoungsModulusResidual", _datumdependent_YoungsModulusResidual);
            // The held PhreaticCondition is filled from the nested element in place; the field is
            // not replaced. The element name must match the one toXML adds.
            _phreaticCondition.fromXML(xStageFactors.ObjectElement("PhreaticCondition"), xDoc);
            // Groundwater values are read after the phreatic element, in the same order toXML
            // writes them. The order does not matter for keyed reads.
            _gw_permeability = xStageFactors.Item("GW_Permeability", _gw_permeability);
            _gw_wcSat = xStageFactors.Item("GW_WCSat", _gw_wcSat);
            _gw_wcRes = xStageFactors.Item("GW_WCRes", _gw_wcRes);
            _gw_mv = xStageFactors.Item("GW_MV", _gw_mv);
            _gw_k2k1Ratio = xStageFactors.Item("GW_K2K1Ratio", _gw_k2k1Ratio);
            _gw_k3k1Ratio = xStageFactors.Item("GW_K3K1Ratio", _gw_k3k1Ratio);
            _gw_k1Angle = xStageFactors.Item("GW_K1Angle", _gw_k1Angle);
            _gw_useAirEntryPressure = xStageFactors.Item("GW_UseAirEntryPressure", _gw_useAirEntryPressure);
            _gw_airEntryPressure = xStageFactors.Item("GW_AirEntryPressure", _gw_airEntryPressure);
            _gw_poreSizeIndex = xStageFactors.Item("GW_PoreSizeIndex", _gw_poreSizeIndex);
            _gw_bubblingPressure = xStageFactors.Item("GW_BubblingPressure", _gw_bubblingPressure);
            _gw_fredXingA = xStageFactors.Item("GW_FredXingA", _gw_fredXingA);
            _gw_fredXingB = xStageFactors.Item("GW_FredXingB", _gw_fredXingB);
            _gw_fredXingC = xStageFactors.Item("GW_FredXingC", _gw_fredXingC);
            _gw_gardnerA = xStageFactors.Item("GW_GardnerA", _gw_gardnerA);
            _gw_gardnerN = xStageFactors.Item("GW_GardnerN", _gw_gardnerN);
            _gw_vanGnuAlpha = xStageFactors.Item("GW_VanGnuAlpha", _gw_vanGnuAlpha);
            _gw_vanGnuN = xStageFactors.Item("GW_VanGnuN", _gw_vanGnuN);
            _gw_useCustomM = xStageFactors.Item("GW_UseCustomM", _gw_useCustomM);
            _gw_vanGnuM = xStageFactors.Item("GW_VanGnuM", _gw_vanGnuM);
        }

        /// <summary>
        /// Writes the stage UID, every value under the same keys fromXML reads, and a nested
        /// PhreaticCondition element. It then returns the element it was given.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc) {
            // Only the UID is written, not the stage itself. On load it is turned back into a
            // Stage through xDoc.ArbitraryData.
            xStageFactors.Item("Stage", Stage.UID);
            // Each key here must equal the corresponding key in fromXML. For example,
            // MohrCoulomb_TensileStrength written here is read back into
            // _mohrCoulomb_TensileStrength there.
            xStageFactors.Item("MohrCoulomb_TensileStrength", _mohrCoulomb_TensileStrength);
            xStageFactors.Item("MohrCoulomb_FrictionAngle", _mohrCoulomb_FrictionAngle);
            xStageFactors.Item("MohrCoulomb_Cohesion", _mohrCoulomb_Cohesion);
            xStageFactors.Item("MohrCoulomb_TensileStrengthResidual", _mohrCoulomb_TensileStrengthResidual);
            xStageFactors.Item("MohrCoulomb_FrictionAngleResidual", _mohrCoulomb_FrictionAngleResidual);
            xStageFactors.Item("MohrCoulomb_CohesionResidual", _mohrCoulomb_CohesionResidual);
            xStageFactors.Item("MohrCoulomb_DilationAngle", _mohrCoulomb_DilationAngle);
            xStageFactors.Item("MohrCoulomb_ResetYield", _mohrCoulomb_ResetYield);
            xStageFactors.Item("MohrCoulomb_UnsaturatedPhiB", _mohrCoulomb_UnsaturatedPhiB);
            xStageFactors.Item("MohrCoulomb_UnsaturatedAirEntry", _mohrCoulomb_UnsaturatedAirEntry);
            xStageFactors.Item("HoekBrown_IntactCompressiveStrength", _hoekBrown_IntactCompressiveStrength);
            xStageFactors.Item("HoekBrown_mbParameterPeak", _hoekBrown_mbParameterPeak);
            xStageFactors.Item("HoekBrown_sParameterPeak", _hoekBrown_sParameterPeak);
            xStageFactors.Item("HoekBrown_DilationParameter", _hoekBrown_DilationParameter);
            xStageFactors.Item("HoekBrown_mbParameterResidual", _hoekBrown_mbParameterResidual);
            xStageFactors.Item("HoekBrown_sParameterResidual", _hoekBrown_sParameterResidual);
            xStageFactors.Item("DruckerPrager_TensileStrength", _druckerPrager_TensileStrength);
            xStageFactors.Item("DruckerPrager_qParameterPeak", _druckerPrager_qParameterPeak);
            xStageFactors.Item("DruckerPrager_kParameterPeak", _druckerPrager_kParameterPeak);
            xStageFactors.Item("DruckerPrager_TensileStrengthResidual", _druckerPrager_TensileStrengthResidual);
            xStageFactors.Item("DruckerPrager_qParameterResidual", _druckerPrager_qParameterResidual);
            xStageFactors.Item("DruckerPrager_kParameterResidual", _druckerPrager_kParameterResidual);
            xStageFactors.Item("DruckerPrager_DilationParameter", _druckerPrager_DilationParameter);
            xStageFactors.Item("GenHoekBrown_IntactCompressiveStrength", _genHoekBrown_IntactCompressiveStrength);
            xStageFactors.Item("GenHoekBrown_mbParameterPeak", _genHoekBrown_mbParameterPeak);
            xStageFactors.Item("GenHoekBrown_aParameterPeak", _genHoekBrown_aParameterPeak);
            xStageFactors.Item("GenHoekBrown_sParameterPeak", _genHoekBrown_sParameterPeak);
            xStageFactors.Item("GenHoekBrown_DilationParameter", _genHoekBrown_DilationParameter);
            xStageFactors.Item("GenHoekBrown_mbParameterResidual", _genHoekBrown_mbParameterResidual);
            xStageFactors.Item("GenHoekBrown_aParameterResidual", _genHoekBrown_aParameterResidual);
            xStageFactors.Item("GenHoekBrown_sParameterResidual", _genHoekBrown_sParameterResidual);
            xStageFactors.Item("CamClay_CriticalStateLineSlope", _camClay_CriticalStateLineSlope);
            xStageFactors.Item("CamClay_Lambda", _camClay_Lambda);
            xStageFactors.Item("CamClay_Kappa", _camClay_Kappa);
            xStageFactors.Item("CamClay_Gamma", _camClay_Gamma);
            xStageFactors.Item("CamClay_N", _camClay_N);
            xStageFactors.Item("CamClay_OCR", _camClay_OCR);
            xStageFactors.Item("CamClay_Po", _camClay_Po);
            xStageFactors.Item("MohrCoulombWithCap_TensileStrength", _mohrCoulombWithCap_TensileStrength);
            xStageFactors.Item("MohrCoulombWithCap_FrictionAngle", _mohrCoulombWithCap_FrictionAngle);
            xStageFactors.Item("MohrCoulombWithCap_Cohesion", _mohrCoulombWithCap_Cohesion);
            xStageFactors.Item("MohrCoulombWithCap_DilationAngle", _mohrCoulombWithCap_DilationAngle);
            xStageFactors.Item("SofteningHardeningModel_TensileStrength", _softeningHardeningModel_TensileStrength);
            xStageFactors.Item("SofteningHardeningModel_FrictionAngle", _softeningHardeningModel_FrictionAngle);
            xStageFactors.Item("SofteningHardeningModel_Cohesion", _softeningHardeningModel_Cohesion);
            xStageFactors.Item("SofteningHardeningModel_DilationAngle", _softeningHardeningModel_DilationAngle);
            xStageFactors.Item("SofteningHardeningModel_HardeningProperty", _softeningHardeningModel_HardeningProperty);
            xStageFactors.Item("Isotropic_YoungsModulus", _isotropic_YoungsModulus);
            xStageFactors.Item("Isotropic_PoissonsRatio", _isotropic_PoissonsRatio);
            xStageFactors.Item("Isotropic_YoungsModulusResidual", _isotropic_YoungsModulusResidual);
            xStageFactors.Item("Transverse_ShearModulus", _transverse_ShearModulus);
            xStageFactors.Item("Transverse_Angle", _transverse_Angle);
            xStageFactors.Item("Transverse_E1Ez", _transverse_E1Ez);
            xStageFactors.Item("Transverse_E2", _transverse_E2);
            xStageFactors.Item("Transverse_v12", _transverse_v12);
            xStageFactors.Item("Transverse_v1z", _transverse_v1z);
            xStageFactors.Item("Transverse_ResetYield", _transverse_ResetYield);
            xStageFactors.Item("Orthotropic_ShearModulus12", _orthotropic_ShearModulusG12);
            xStageFactors.Item("Orthotropic_ShearModulus13", _orthotropic_ShearModulusG13);
            xStageFactors.Item("Orthotropic_ShearModulus23", _orthotropic_ShearModulusG23);
            xStageFactors.Item("Orthotropic_Angle", _orthotropic_Angle);
            xStageFactors.Item("Orthotropic_E1", _orthotropic_E1);
            xStageFactors.Item("Orthotropic_E2", _orthotropic_E2);
            xStageFactors.Item("Orthotropic_Ez", _orthotropic_Ez);
            xStageFactors.Item("Orthotropic_v12", _orthotropic_v12);
            xStageFactors.Item("Orthotropic_v1z", _orthotropic_v1z);
            xStageFactors.Item("Orthotropic_v2z", _orthotropic_v2z);
            xStageFactors.Item("Orthotropic_ResetYield", _orthotropic_ResetYield);
            xStageFactors.Item("DuncanChang_ModulusNumber", _duncanChang_ModulusNumber);
            xStageFactors.Item("DuncanChang_ModulusExp", _duncanChang_ModulusExp);
            xStageFactors.Item("DuncanChang_UnloadingModulusNumber", _duncanChang_UnloadingModulusNumber);
            xStageFactors.Item("DuncanChang_FailureRatio", _duncanChang_FailureRatio);
            xStageFactors.Item("DuncanChang_AtmosphericPressure", _duncanChang_AtmosphericPressure);
            xStageFactors.Item("DuncanChang_PoissonsRatio", _duncanChang_PoissonsRatio);
            xStageFactors.Item("DuncanChang_BulkModulusNumber", _duncanChang_BulkModulusNumber);
            xStageFactors.Item("DuncanChang_BulkModulusExp", _duncanChang_BulkModulusExp);
            xStageFactors.Item("DuncanChang_ResetYield", _duncanChang_ResetYield);
            xStageFactors.Item("NonLinear_YoungsModulusResidual", _nonLinear_YoungsModulusResidual);
            xStageFactors.Item("NonLinear_PoissonsRatio", _nonLinear_PoissonsRatio);
            xStageFactors.Item("NonLinear_ResetYield", _nonLinear_ResetYield);
            xStageFactors.Item("Formula1_InitialE", _formula1_InitialE);
            xStageFactors.Item("Formula1_Alpha", _formula1_Alpha);
            xStageFactors.Item("Formula1_Pref", _formula1_Pref);
            xStageFactors.Item("Formula2_InitialE", _formula2_InitialE);
            xStageFactors.Item("Formula2_Alpha", _formula2_Alpha);
            xStageFactors.Item("Formula2_Pref", _formula2_Pref);
            xStageFactors.Item("Formula2_a", _formula2_a);
            xStageFactors.Item("Formula2_b", _formula2_b);
            xStageFactors.Item("Formula2_m", _formula2_m);
            xStageFactors.Item("Formula3_a", _formula3_a);
            xStageFactors.Item("Formula3_r", _formula3_r);
            xStageFactors.Item("Formula3_TaoY", _formula3_TaoY);
            xStageFactors.Item("Formula3_GMax", _formula3_GMax);
            xStageFactors.Item("DatumDependent_YoungsModulus", _datumdependent_YoungsModulus);
            xStageFactors.Item("DatumDependent_PoissonsRatio", _datumdependent_PoissonsRatio);
            xStageFactors.Item("DatumDependent_YoungsModulusResidual", _datumdependent_YoungsModulusResidual);
            // The nested element is named PhreaticCondition and created with the condition's
            // runtime type, then filled by the condition's own toXML before being added.
            xStageFactors.Add(_phreaticCondition.toXML(new XObjectElement("PhreaticCondition", _phreaticCondition.GetType()), xDoc));
            // The groundwater values follow the nested element, under keys identical to their
            // property names.
            xStageFactors.Item("GW_Permeability", _gw_permeability);
            xStageFactors.Item("GW_WCSat", _gw_wcSat);
            xStageFactors.Item("GW_WCRes", _gw_wcRes);
            xStageFactors.Item("GW_MV", _gw_mv);
            xStageFactors.Item("GW_K2K1Ratio", _gw_k2k1Ratio);
            xStageFactors.Item("GW_K3K1Ratio", _gw_k3k1Ratio);
            xStageFactors.Item("GW_K1Angle", _gw_k1Angle);
            xStageFactors.Item("GW_UseAirEntryPressure", _gw_useAirEntryPressure);
            xStageFactors.Item("GW_AirEntryPressure", _gw_airEntryPressure);
            xStageFactors.Item("GW_PoreSizeIndex", _gw_poreSizeIndex);
            xStageFactors.Item("GW_BubblingPressure", _gw_bubblingPressure);
            xStageFactors.Item("GW_FredXingA", _gw_fredXingA);
            xStageFactors.Item("GW_FredXingB", _gw_fredXingB);
            xStageFactors.Item("GW_FredXingC", _gw_fredXingC);
            xStageFactors.Item("GW_GardnerA", _gw_gardnerA);
            xStageFactors.Item("GW_GardnerN", _gw_gardnerN);
            xStageFactors.Item("GW_VanGnuAlpha", _gw_vanGnuAlpha);
            xStageFactors.Item("GW_VanGnuN", _gw_vanGnuN);
            xStageFactors.Item("GW_UseCustomM", _gw_useCustomM);
            xStageFactors.Item("GW_VanGnuM", _gw_vanGnuM);

            // Returns the same element that was passed in, now holding every value.
            return xStageFactors;
        }
        #endregion //IO

    }
}
