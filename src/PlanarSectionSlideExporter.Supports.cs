/*
 * Writes the anchor (support) definitions of the project's bolt library into the Slide export
 * text, one block per section. WriteSupports builds one line of space-separated "key: value" pairs
 * per bolt. Each key set depends on the bolt type, and capacities are converted from the project's
 * units into SI or English units chosen by GetUnitsType. It then writes the per-soil bond
 * strengths and the adhesion and friction values for material-dependent bolts.
 * WriteRSPileMatAssignments and WriteRSPilePileData write RSPile blocks for the same library. All
 * sections walk the library in the same order, so "anchorN" and the Nth entry always refer to the
 * same bolt. The two string helpers turn text fields into single tokens with no spaces.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using RFC;

namespace Slide3
{
    /// <summary>
    /// Provides the methods necessary to export project input data to Slide
    /// </summary>
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        /// <summary>
        /// Writes three sections in order: "anchor types", "bond strengths" and "pullout
        /// strengths". Each is a header, then indented entries, then a blank line. The shown code
        /// always returns true.
        /// </summary>
        private bool WriteSupports(SimpleFileWriter fileWriter)
        {
            //anchor types
            fileWriter.WriteLine("anchor types:");
            // Every AddOneIndent in this method is matched by a RemoveOneIndent before the next
            // header, so each header starts at the indent the caller had.
            fileWriter.AddOneIndent();

            // The order of this list fixes the anchor numbering for every section below and for
            // the RSPile writers, which rebuild it the same way.
            List<SlideBoltData> lstBoltData = new List<SlideBoltData>(from RFC.BoltData bolt_data in _project.BoltPropsLibrary select (SlideBoltData)bolt_data);

            // Target unit system for conversions. "metric" selects SI, and any other result of
            // GetUnitsType selects English.
            RFC.Units SLIDE_holder_units = new RFC.Units();             // For use in SpecialConversions calls
            SLIDE_holder_units.Unit_System = (GetUnitsType() == "metric") ? Units.UnitSystem.SI : Units.UnitSystem.English;

            // One-based anchor number. It is incremented once per bolt whatever its type, so the
            // Nth bolt in the library is always "anchorN".
            int bolt_index = 1;
            foreach (SlideBoltData tag_struct in lstBoltData)
            {
                // Accumulates the whole anchor line. Each appended pair ends in a space. If the
                // bolt type matches no case, this stays empty until the shared flags block below
                // adds the ds_flag, ct_flag and applied_factor keys.
                string str_to_add = "";
                int slide_anchor_num = 0;
                // Engine type numbers are chosen here: GroutedTieback 1, Grouted 2, SoilNail 3,
                // Geocomposite 4, GroutedTiebackWithFriction 5, MicroPile 6, RSPile 7, UserDefined
                // 9.
                switch (tag_struct.BoltType)
                {
                    //grouted having special properties
                    case BoltType.GroutedTieback:
                        slide_anchor_num = 1;
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        // The flag is inverted: ActiveApplication true writes "fa: 0" and false
                        // writes "fa: 1". The same mapping is used in every case below.
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " ";
                        // Relies on BoltTypeProps holding an RFC.EndAnchoredBolt for this bolt
                        // type. Any other object makes the as-cast yield null, and the next member
                        // access throws.
                        RFC.EndAnchoredBolt slide_anchor = tag_struct.BoltTypeProps as RFC.EndAnchoredBolt;
                        // The helper's returned text is appended exactly as returned, with no
                        // separator added here.
                        str_to_add += ForceOrientationToEngineFlag(slide_anchor.ForceOrientation);
                        str_to_add += "sp: 1 ";
                        // Only the anchor capacity is converted for this type. It is converted
                        // with the UDL unit type from project units to the target system.
                        str_to_add += "cap: " + RFC.Units.SpecialConversions(slide_anchor.AnchorCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        break;
                    case BoltType.Geocomposite: //BoltType = Geocomposite   
                        slide_anchor_num = 4;   //Geocomp
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " ";
                        // Geocomposite properties come from a GeoTextile. As with the other cases,
                        // a BoltTypeProps of another type gives null here.
                        GeoTextile geo_anchor = tag_struct.BoltTypeProps as GeoTextile;
                        str_to_add += ForceOrientationToEngineFlag(geo_anchor.ForceOrientation);
                        str_to_add += "ts: " + RFC.Units.SpecialConversions(geo_anchor.TensileStrengthMax, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        // The force orientation angle and the anch value are fixed constants,
                        // written as "fo_ang: 30" and "anch: 1" for every geocomposite.
                        str_to_add += "fo_ang: " + 30 + " ";
                        str_to_add += "anch: " + 1 + " ";
                        // po_type is 1 when MaterialDependent is set, otherwise 0. The po_adh and
                        // po_fric values are written in both cases.
                        str_to_add += "po_type: " + (geo_anchor.MaterialDependent ? 1 : 0).ToString() + " ";

                        // Adhesion is converted with the PSF unit type. The friction angle on the
                        // next line is written as stored, with no conversion.
                        str_to_add += "po_adh: " + RFC.Units.SpecialConversions(geo_anchor.Adhesion, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.PSF, 3).ToString() + " ";
                        str_to_add += "po_fric: " + geo_anchor.FrictionAngle.ToString() + " ";

                        str_to_add += "cov_perc: " + geo_anchor.StripCoverage.ToString() + " ";

                        // Undefined writes "ss_mod: 2" and Unconfined writes "ss_mod: 1". Any
                        // other model value adds no ss_mod key to the line.
                        switch (geo_anchor.ShearStrengthModel)
                        {
                            case BoltShearStrengthModel.Undefined:
                                str_to_add += "ss_mod: 2 ";
                                break;
                            case BoltShearStrengthModel.Unconfined:
                                str_to_add += "ss_mod: 1 ";
                                break;
                        }

                        str_to_add += "gg_ue: 1 ";

                        // Only the Constant input gives 0. Every other input gives 1. The constant
                        // connection strength is still written in both cases.
                        str_to_add += "conn_strength_depth_dep: " + ((geo_anchor.ConnectionStrengthInput == GeosyntheticConnectionStrengthInput.Constant) ? "0" : "1") + " ";
                        str_to_add += "conn_strength: " + geo_anchor.ConstantConnectionStrength.ToString() + " ";

                        str_to_add += "gg_ref_height: " + geo_anchor.ReferenceElevation.ToString() + " ";

                        str_to_add += "gg_unit_weight: " + geo_anchor.MaterialUnitWeight.ToString() + " ";

                        // Interaction, FrictionAngle and FrictionFactor map to 0, 1 and 2. Any
                        // other input type writes no ss_input key.
                        switch (geo_anchor.ShearStrengthInputType)
                        {
                            case GeosyntheticShearStrengthInputType.Interaction:
                                str_to_add += "ss_input: 0 ";
                                break;
                            case GeosyntheticShearStrengthInputType.FrictionAngle:
                                str_to_add += "ss_input: 1 ";
                                break;
                            case GeosyntheticShearStrengthInputType.FrictionFactor:
                                str_to_add += "ss_input: 2 ";
                                break;
                        }

                        // From here to the end of this case, the values are written with their
                        // default ToString and no unit conversion.
                        str_to_add += "coeff_interaction: " + geo_anchor.CoefficientOfInteraction.ToString() + " ";
                        str_to_add += "friction_factor: " + geo_anchor.FrictionFactor.ToString() + " ";
                        str_to_add += "gg_override: " + geo_anchor.IgnoreOtherPartialFactors.ToString() + " ";
                        // An empty or "None" common type becomes the token "empty". Otherwise
                        // spaces become underscores, so "Type A" is written as "Type_A".
                        str_to_add += "gg_common_type: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(geo_anchor.CommonType) + " ";
                        str_to_add += "gg_short_description: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(geo_anchor.ShortCommonType) + " ";
                        str_to_add += "gg_creep: " + geo_anchor.Creep.ToString() + " ";
                        str_to_add += "gg_installation: " + geo_anchor.Installation.ToString() + " ";
                        str_to_add += "gg_deterioration: " + geo_anchor.Deterioration.ToString() + " ";
                        str_to_add += "gg_factor_of_safety: " + geo_anchor.FactorOfSafety.ToString() + " ";
                        str_to_add += "gg_long_term_strength: " + geo_anchor.LongTermStrength.ToString() + " ";
                        str_to_add += "gg_allowable_strength: " + geo_anchor.AllowableStrength.ToString() + " ";
                        str_to_add += "gg_chem: " + geo_anchor.Chem.ToString() + " ";
                        str_to_add += "gg_connections: " + geo_anchor.Connections.ToString() + " ";
                        str_to_add += "gg_extrap: " + geo_anchor.Extrap.ToString() + " ";
                        str_to_add += "gg_weather: " + geo_anchor.Weather.ToString() + " ";
                        break;
                    case BoltType.Grouted: //BoltType = Grouted
                        slide_anchor_num = 2;
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " ";
                        // BoltType.Grouted reads its properties as an RFC.GroutedTieback. A
                        // different props type gives null from the as-cast.
                        RFC.GroutedTieback grouted_anchor = tag_struct.BoltTypeProps as RFC.GroutedTieback;
                        str_to_add += ForceOrientationToEngineFlag(grouted_anchor.ForceOrientation);
                        str_to_add += "sp: 1 ";
                        str_to_add += "cap: " + RFC.Units.SpecialConversions(grouted_anchor.TensileCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "pc: " + RFC.Units.SpecialConversions(grouted_anchor.PlateCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "bst: " + ((grouted_anchor.MaterialDependent == true) ? 1 : 0).ToString() + " ";
                        // Bond strength is converted with the AreaMoment unit type, unlike the
                        // capacities, which use UDL.
                        str_to_add += "bs: " + RFC.Units.SpecialConversions(grouted_anchor.BondStrength, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.AreaMoment, 3).ToString() + " ";
                        // bt selects the meaning of bl. With UsePercentOfLength true and
                        // PercentOfLength 50, the line gets "bt: 1 bl: 50". Otherwise bl carries
                        // BondLength. Neither value is unit converted.
                        str_to_add += "bt: " + ((grouted_anchor.UsePercentOfLength == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "bl: " + (grouted_anchor.UsePercentOfLength == true ? grouted_anchor.PercentOfLength : grouted_anchor.BondLength) + " ";
                        str_to_add += "shear_cap_flag: " + ((grouted_anchor.UseShearCapacity == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "shear_cap: " + RFC.Units.SpecialConversions(grouted_anchor.ShearCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "comp_cap_flag: " + ((grouted_anchor.UseCompressionCapacity == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "comp_cap: " + RFC.Units.SpecialConversions(grouted_anchor.CompressionCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        // The gt_ keys repeat the tensile and plate capacities already written as
                        // cap and pc, using the same conversion.
                        str_to_add += "gt_common_type: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(grouted_anchor.CommonType) + " ";
                        str_to_add += "gt_short_description: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(grouted_anchor.ShortCommonType) + " ";
                        // The nut and plate type names only have their spaces replaced. Unlike the
                        // common type, an empty string or "None" is written as it is.
                        str_to_add += "gt_nut_type: " + ReplaceSpacesWithUnderscores(grouted_anchor.NutCapacityType) + " ";
                        str_to_add += "gt_plate_type: " + ReplaceSpacesWithUnderscores(grouted_anchor.PlateCapacityType) + " ";
                        str_to_add += "gt_tensile_capacity: " + RFC.Units.SpecialConversions(grouted_anchor.TensileCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "gt_plate_capacity: " + RFC.Units.SpecialConversions(grouted_anchor.PlateCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        break;
                    case BoltType.GroutedTiebackWithFriction: //BoltType = GroutedWithFriction
                        // This type combines the bond-length keys of the grouted anchor with the
                        // po_ pullout keys and the ss_mod mapping used for geocomposites.
                        slide_anchor_num = 5;
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " ";
                        RFC.GroutedTiebackWithFriction grouted_fric_anchor = tag_struct.BoltTypeProps as RFC.GroutedTiebackWithFriction;
                        str_to_add += ForceOrientationToEngineFlag(grouted_fric_anchor.ForceOrientation);
                        str_to_add += "sp: 1 ";
                        str_to_add += "cap: " + RFC.Units.SpecialConversions(grouted_fric_anchor.TensileCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "pc: " + RFC.Units.SpecialConversions(grouted_fric_anchor.PlateCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "bt: " + ((grouted_fric_anchor.UsePercentOfLength == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "bl: " + (grouted_fric_anchor.UsePercentOfLength == true ? grouted_fric_anchor.PercentOfLength : grouted_fric_anchor.BondLength) + " ";
                        str_to_add += "po_type: " + ((grouted_fric_anchor.MaterialDependent == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "po_adh: " + RFC.Units.SpecialConversions(grouted_fric_anchor.Adhesion, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.PSF, 3).ToString() + " ";
                        str_to_add += "po_fric: " + grouted_fric_anchor.FrictionAngle.ToString() + " ";
                        // Grout diameter goes through SpecialConversions with the Force unit type
                        // and the same target units as the other values.
                        str_to_add += "g_diam: " + RFC.Units.SpecialConversions(grouted_fric_anchor.GroutDiameter, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.Force, 3).ToString() + " ";
                        switch (grouted_fric_anchor.ShearStrengthModel)
                        {
                            case BoltShearStrengthModel.Undefined:
                                str_to_add += "ss_mod: 2 ";
                                break;
                            case BoltShearStrengthModel.Unconfined:
                                str_to_add += "ss_mod: 1 ";
                                break;
                        }
                        str_to_add += "shear_cap_flag: " + ((grouted_fric_anchor.UseShearCapacity == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "shear_cap: " + RFC.Units.SpecialConversions(grouted_fric_anchor.ShearCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "comp_cap_flag: " + ((grouted_fric_anchor.UseCompressionCapacity == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "comp_cap: " + RFC.Units.SpecialConversions(grouted_fric_anchor.CompressionCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        // gg_ue is written as the fixed value 1, as in the geocomposite case.
                        str_to_add += "gg_ue: 1 ";
                        str_to_add += "fa_common_type: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(grouted_fric_anchor.CommonType) + " ";
                        str_to_add += "fa_short_description: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(grouted_fric_anchor.ShortCommonType) + " ";
                        str_to_add += "fa_nut_type: " + ReplaceSpacesWithUnderscores(grouted_fric_anchor.NutCapacityType) + " ";
                        str_to_add += "fa_plate_type: " + ReplaceSpacesWithUnderscores(grouted_fric_anchor.PlateCapacityType) + " ";
                        str_to_add += "fa_tensile_capacity: " + RFC.Units.SpecialConversions(grouted_fric_anchor.TensileCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "fa_plate_capacity: " + RFC.Units.SpecialConversions(grouted_fric_anchor.PlateCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        break;
                    // The micro pile case writes no force orientation fragment. It writes only the
                    // shear strength and the force direction.
                    case BoltType.MicroPile:
                        slide_anchor_num = 6;
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " "; ;
                        RFC.MicroPile micro_pile_anchor = tag_struct.BoltTypeProps as RFC.MicroPile;
                        str_to_add += "sp: 1 ";
                        // Pile shear strength is converted with the UDL unit type.
                        str_to_add += "mpss: " + RFC.Units.SpecialConversions(micro_pile_anchor.PileShearStrength, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        switch (micro_pile_anchor.ForceDirection)
                        {
                            case MicroPileForceDirection.Compressive:
                                // A direction with no case writes nothing.
                                str_to_add += "mpforcedirection: 0 ";
                                break;
                            case MicroPileForceDirection.Tensile:
                                str_to_add += "mpforcedirection: 1 ";
                                break;
                        }
                        break;
                    // Soil nails write the same capacity, bond strength and shear/compression keys
                    // as BoltType.Grouted, with sn_ prefixes, but no bond length keys.
                    case BoltType.SoilNail:
                        slide_anchor_num = 3;
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " ";
                        RFC.SoilNail soil_nail = tag_struct.BoltTypeProps as RFC.SoilNail;
                        str_to_add += ForceOrientationToEngineFlag(soil_nail.ForceOrientation);
                        str_to_add += "sp: 1 ";
                        str_to_add += "cap: " + RFC.Units.SpecialConversions(soil_nail.TensileCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "pc: " + RFC.Units.SpecialConversions(soil_nail.PlateCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "bst: " + ((soil_nail.MaterialDependent == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "bs: " + RFC.Units.SpecialConversions(soil_nail.BondStrength, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.AreaMoment, 3).ToString() + " ";
                        str_to_add += "shear_cap_flag: " + ((soil_nail.UseShearCapacity == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "shear_cap: " + RFC.Units.SpecialConversions(soil_nail.ShearCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "comp_cap_flag: " + ((soil_nail.UseCompressionCapacity == true) ? 1 : 0).ToString() + " ";
                        str_to_add += "comp_cap: " + RFC.Units.SpecialConversions(soil_nail.CompressionCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "sn_common_type: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(soil_nail.CommonType) + " ";
                        str_to_add += "sn_short_description: " + ChangeEmptyStringOrReplaceSpacesWithUnderscores(soil_nail.ShortCommonType) + " ";
                        str_to_add += "sn_nut_type: " + ReplaceSpacesWithUnderscores(soil_nail.NutCapacityType) + " ";
                        str_to_add += "sn_plate_type: " + ReplaceSpacesWithUnderscores(soil_nail.PlateCapacityType) + " ";
                        str_to_add += "sn_tensile_capacity: " + RFC.Units.SpecialConversions(soil_nail.TensileCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        str_to_add += "sn_plate_capacity: " + RFC.Units.SpecialConversions(soil_nail.PlateCapacity, _project.Units, SLIDE_holder_units, RFC.Unit.UnitType.UDL, 3).ToString() + " ";
                        break;
                    // RSPile values are read through GetRSPileBolt rather than BoltTypeProps. The
                    // maximum soil displacement is written as stored, with no conversion.
                    case BoltType.RSPile:
                        slide_anchor_num = 7;
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " "; 
                        str_to_add += "soil_disp: " + tag_struct.GetRSPileBolt.MaximumSoilDisplacement + " ";
                        // Both flags here are inverted. UseMaximumSoilDisplacement true writes
                        // "0", and ApplyBatter true writes "0".
                        str_to_add += "soil_type_disp: " + (tag_struct.GetRSPileBolt.UseMaximumSoilDisplacement ? "0" : "1") + " ";
                        str_to_add += "use_battered_config: " + (tag_struct.GetRSPileBolt.ApplyBatter ? "0" : "1") + " ";
                        // ValuesLocation is written as its underlying integer value.
                        str_to_add += "include_slope_batter_settings: " + ((int)tag_struct.GetRSPileBolt.ValuesLocation).ToString() + " ";
                        // The file name is written raw. Unlike the type names, its spaces are not
                        // replaced.
                        str_to_add += "rspile_filename: " + tag_struct.GetRSPileBolt.RSPileFileName + " ";
                        break;
                    case BoltType.UserDefined:
                        // UserDefined anchors use a separate orientation helper and a fixed
                        // "udfo_ang: 30". They also skip the shared flag block after the switch.
                        slide_anchor_num = 9;   // UserDefined Anchor
                        str_to_add += "anchor" + bolt_index.ToString() + " = type: " + slide_anchor_num.ToString() + " ";
                        str_to_add += "fa: " + ((tag_struct.ActiveApplication == true) ? 0 : 1).ToString() + " ";
                        RFC.UserDefinedBolt ud_anchor = tag_struct.BoltTypeProps as RFC.UserDefinedBolt;
                        str_to_add += UserDefinedForceOrientationToEngineFlag(ud_anchor.ForceOrientation);
                        str_to_add += "udfo_ang: " + 30 + " ";
                        // Finds the function whose UUID equals the anchor's UserDefSupportID and
                        // appends its name with no trailing space. If none matches, no name key is
                        // written. If several match, each name is appended in turn.
                        foreach (RFC.UserDefinedSupport func in _project.functionLibrary.UserDefinedSupportFunctions)
                        {
                            if (ud_anchor.UserDefSupportID == func.UUID)
                            {
                                str_to_add += "name: " + func.Name;
                            }
                        }
                        break;
                }

                // The ds_flag, ct_flag and applied_factor keys are appended for every bolt type
                // except UserDefined, including a type that matched no case above.
                if (tag_struct.BoltType != BoltType.UserDefined)                // Slide engine doesn't need any of these
                {
                    // A project-wide setting, so every anchor line gets the same ds_flag value.
                    bool ds_flag_is_on = _project.DesignStandardSetting.DesignStandardInUse;
                    str_to_add += "ds_flag: " + String.Format("{0}", ds_flag_is_on ? 1 : 0) + " ";

                    // Only Geocomposite bolts can set this flag. The && short-circuit means
                    // GetGeoTextile is read only for them. It is on when CommonType is non-blank
                    // and not "None", or when custom manufacturer factors are defined. For
                    // example, CommonType "" with DefineCustomManufacturerFactors true gives
                    // ct_flag 1.
                    bool ct_flag_is_on = tag_struct.BoltType == BoltType.Geocomposite && ((!String.IsNullOrWhiteSpace(tag_struct.GetGeoTextile.CommonType) && tag_struct.GetGeoTextile.CommonType != "None") || tag_struct.GetGeoTextile.DefineCustomManufacturerFactors);
                    str_to_add += "ct_flag: " + String.Format("{0}", ct_flag_is_on ? 1 : 0) + " ";

                    // Custom factors take precedence over the design standard. A geocomposite with
                    // both ct_flag and ds_flag on gets 2, one with only ds_flag on gets 1, and one
                    // with neither gets 0.
                    int applied_factor = 0;
                    if (ct_flag_is_on)
                    {
                        applied_factor = 2; // User defined factors
                    } 
                    else if (ds_flag_is_on)
                    {
                        applied_factor = 1; // Design standard factors
                    }
                    
                    str_to_add += "applied_factor: " + applied_factor.ToString() + " "; // can be either 0: none, 1: design standards, or 2: custom
                }

                bolt_index++;
                // The line is written only after all pairs are appended, so moving the increment
                // above it does not change this anchor's number.
                fileWriter.WriteLine(str_to_add);
            }
            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");

            //define bonding strength values for all bolt types that need it & have 'material dependence' checked
            fileWriter.WriteLine("bond strengths:");
            fileWriter.AddOneIndent();

            // The numbering restarts at 1 and advances for every bolt, including bolts that write
            // nothing here. This keeps "anchorN" aligned with the anchor types section, even when
            // only some anchors appear.
            bolt_index = 1;
            foreach (SlideBoltData tag_struct in lstBoltData)
            {
                // Passing true selects bolts for the bond strength list. The pullout section below
                // makes the same call with false.
                if (tag_struct.IsMaterialDependentPulloutStrength(true) == true)
                {
                    fileWriter.WriteLine("anchor" + bolt_index.ToString() + ":");
                    fileWriter.AddOneIndent();
                    foreach (RFC.AnchorPulloutStrength anchor_pullout_strength in tag_struct.anchor_pullout_strengths)
                    {
                        // The soil number is looked up from the soil's ID in
                        // _lstMaterialsToExport, so it refers to the list of exported materials,
                        // not to the project's own material order.
                        int soil_index = GetOneBasedPropertyIndexFromLst(anchor_pullout_strength.soilID, _lstMaterialsToExport);
                        // The bond strength is written as stored in the pullout record, with no
                        // unit conversion, unlike the bs value on the anchor line.
                        fileWriter.WriteLine("soil" + soil_index.ToString() + " = " + anchor_pullout_strength.bond_strength.ToString());
                    }
                    fileWriter.RemoveOneIndent();
                }
                bolt_index++;
            }

            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");

            //define adhesion values for all bolt types that need it & have 'material dependence' checked
            fileWriter.WriteLine("pullout strengths:");
            fileWriter.AddOneIndent();

            bolt_index = 1;
            foreach (SlideBoltData tag_struct in lstBoltData)
            {
                // This uses the same per-bolt numbering rule as the bond strengths section. Bolts
                // that fail the check still advance bolt_index.
                if (tag_struct.IsMaterialDependentPulloutStrength(false) == true)
                {
                    fileWriter.WriteLine("anchor" + bolt_index.ToString() + ":");
                    fileWriter.AddOneIndent();
                    foreach (RFC.AnchorPulloutStrength anchor_pullout_strength in tag_struct.anchor_pullout_strengths)
                    {
                        int soil_index = GetOneBasedPropertyIndexFromLst(anchor_pullout_strength.soilID, _lstMaterialsToExport);
                        // Each soil line carries two values, adhesion then friction angle,
                        // separated by a space and written without unit conversion.
                        fileWriter.WriteLine("soil" + soil_index.ToString() + " = " +
                            anchor_pullout_strength.adhesion.ToString() + " " + anchor_pullout_strength.friction_angle.ToString());
                    }
                    fileWriter.RemoveOneIndent();
                }
                bolt_index++;
            }

            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");

            return true;
        }

        /// <summary>
        /// Writes nothing when the library is empty. Otherwise it writes the anchor count, then for
        /// each bolt in library order a num_mat_assign count followed by one line per assignment
        /// integer. The shown code always returns true.
        /// </summary>
        private bool WriteRSPileMatAssignments(SimpleFileWriter fileWriter)
        {
            List<SlideBoltData> lstBoltData = new List<SlideBoltData>(from RFC.BoltData bolt_data in _project.BoltPropsLibrary select (SlideBoltData)bolt_data);
            int num_bolts = lstBoltData.Count;

            if (num_bolts > 0)
            {
                fileWriter.WriteLine("anchor_rspile_assignments:");
                // The count is written before AddOneIndent, so it sits at the same level as the
                // header. The entries below also carry a literal two-space prefix on top of the
                // writer's indent.
                fileWriter.WriteLine("num_anchors: " + num_bolts.ToString());
                fileWriter.AddOneIndent();

                foreach (SlideBoltData tag_struct in lstBoltData)
                {
                    // Bolts of any type other than RSPile report a count of 0. This keeps exactly
                    // one count entry per anchor, so the reader can match entries to anchor
                    // numbers by position.
                    int num_mat_assign = 0;
                    if (tag_struct.BoltType == BoltType.RSPile)
                    {
                        num_mat_assign = tag_struct.GetRSPileBolt.RSPileMaterialAssignments.Count;
                    }
                    fileWriter.WriteLine("  num_mat_assign: " + num_mat_assign.ToString());

                    foreach (int mat_assign in tag_struct.GetRSPileBolt.RSPileMaterialAssignments)
                    {
                        fileWriter.WriteLine("  " + mat_assign.ToString());
                    }
                }
                fileWriter.RemoveOneIndent();
                fileWriter.WriteLine("");
            }
            return true;
        }

        /// <summary>
        /// Writes nothing when the library is empty. Otherwise it writes two lines for every bolt
        /// in library order: the RSPile file version with the analysis mode as an integer, then the
        /// selected pile ID.
        /// </summary>
        private bool WriteRSPilePileData(SimpleFileWriter fileWriter)
        {
            List<SlideBoltData> lstBoltData = new List<SlideBoltData>(from RFC.BoltData bolt_data in _project.BoltPropsLibrary select (SlideBoltData)bolt_data);
            int num_bolts = lstBoltData.Count;

            if (num_bolts > 0)
            {
                fileWriter.WriteLine("anchor_rspile_pile_data:");
                fileWriter.WriteLine("num_anchors: " + num_bolts.ToString());
                fileWriter.AddOneIndent();

                foreach (SlideBoltData tag_struct in lstBoltData)
                {
                    // Both values share one line, so a reader takes the version number and the
                    // analysis mode from the same entry.
                    fileWriter.WriteLine("  rspile_version_num: " + tag_struct.GetRSPileBolt.RSPileFileVersion.ToString() + " rspile_analysis_mode: " + ((int)tag_struct.GetRSPileBolt.AnalysisMode).ToString());
                    fileWriter.WriteLine("  rspile_guid: " + tag_struct.GetRSPileBolt.RSPileSelectedPileID);
                }
                fileWriter.RemoveOneIndent();
                fileWriter.WriteLine("");
            }
            return true;
        }


        /// <summary>
        /// Only the space character is replaced. Tabs and other whitespace are left as they are,
        /// and an empty string comes back empty.
        /// </summary>
        private string ReplaceSpacesWithUnderscores(string str_to_replace)
        {
            return str_to_replace.Replace(' ', '_');
        }

        /// <summary>
        /// Both "" and "None" collapse to the token "empty", so an unset type still yields a
        /// non-empty value on the line. The comparison is case-sensitive, so "none" is kept as
        /// "none".
        /// </summary>
        private string ChangeEmptyStringOrReplaceSpacesWithUnderscores(string str_to_replace)
        {
            if (str_to_replace == "" || str_to_replace == "None")
            {
                return "empty";
            }
            else
            {
                // Any other value keeps its text with spaces turned into underscores, for example
                // "Type A" becomes "Type_A".
                return str_to_replace.Replace(' ', '_');
            }
        }
    }
}
