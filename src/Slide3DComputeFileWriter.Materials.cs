/*
 * Writes the materials part of the Slide 3D compute file as plain text through fw. write_materials
 * emits a "material types:" section with one "soilN = ..." line per entry of usedSolidMaterials:
 * the strength type and its parameters, a water-table reference, and then properties shared by all
 * materials. write_material_functions scans the same list to decide which function tables are
 * needed. It then writes those tables from project.functionLibrary in a fixed order: discrete, c
 * phi, anisotropic, shear normal, then SHANSEP. Both methods return before writing anything when
 * usedSolidMaterials is empty, and every section they write ends with a blank line.
 */
using System;
using System.Linq;
using RFC;
using Slide3.PropertyDefinitions;

namespace Slide3
{
    // class that takes care of writing the Slide 3D Analysis file
    public partial class Slide3DComputeFileWriter
    {
        /// <summary>
        /// Builds each material line from left to right: tab, "soilN = ", "type:", the water part,
        /// the strength parameters, then the common tail. Keys are written in a fixed order, and
        /// several are optional depending on flags. Water surfaces and pwp grids are referenced by
        /// their one-based position in waterSurfaceNodes or pwpPointSetNodes, and functions by
        /// get_index_of_function.
        /// </summary>
        private void write_materials()
        {
            SlideProject project = this.project;

            // Returning here means not even the "material types:" header or the closing blank line
            // is written.
            if(!usedSolidMaterials.Any()) // no materials in the model
            {
                return;
            }

            fw.WriteLine("material types:");

            foreach (MaterialData md in usedSolidMaterials)
            {
                // Soil numbers are one-based positions in usedSolidMaterials. The first material
                // is soil1, so its line starts "\tsoil1 = type: ...", and the third is soil3.
                int materialNumber = usedSolidMaterials.IndexOf(md) + 1;

                string line = "soil" + materialNumber.ToString() + " = ";

                RFC.GeometryNode waterLine = null;

                // The water type starts as DRY and stays DRY when the referenced water surface or
                // pwp grid is not found. The line then falls back to " wtable: 0".
                PhreaticCondition.WaterType waterType = PhreaticCondition.WaterType.DRY;

                // check if the water setting is Ru Coefficient, and hence User Defined:
                if (md.groundwaterMethod == GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT)
                {
                    waterType = PhreaticCondition.WaterType.USER_DEFINED_VALUE;
                }
                // check if the defined water surface actually exists
                else if (md.groundwaterMethod == GroundwaterSettings.GroundwaterMethod.WATER_SURFACES)
                {
                    // The water surface is matched by comparing the node UID with the material's
                    // WaterSurfaceID. Any groundwater method other than RU_COEFFICIENT or
                    // WATER_SURFACES takes the pwp grid branch below.
                    waterLine = waterSurfaceNodes.Find((GeometryNode g) => g.UID == md.WaterSurfaceID);

                    if(waterLine != null)
                    {
                        waterType = PhreaticCondition.WaterType.WATER_SURFACE;
                    }
                }
                else // must be a pwp point set
                {
                    waterLine = pwpPointSetNodes.Find((GeometryNode g) => g.UID == md.WaterGridID);

                    if (waterLine != null)
                    {
                        waterType = PhreaticCondition.WaterType.PWP_POINT_SET;
                    }
                }

                // Default water text, used for DRY and for any water type the switch below does
                // not name.
                string waterPartOfLine = " wtable: " + 0.ToString();

                switch (waterType)
                {
                    case PhreaticCondition.WaterType.DRY:
                        {
                            waterPartOfLine = " wtable: " + 0.ToString();
                        }
                        break;
                    case PhreaticCondition.WaterType.WATER_SURFACE:
                        {
                            if (waterLine != null)
                            {
                                // Water surfaces are numbered from one by list position. A
                                // material on the second surface in waterSurfaceNodes gets "
                                // wtable: 2".
                                waterPartOfLine = " wtable: " + (waterSurfaceNodes.IndexOf(waterLine) + 1).ToString();
                            }

                            // huvalue is written only for the custom Hu method. hutype is always
                            // written later, so the solver can tell which applies.
                            if(md.huType == MaterialData.HuType.CUSTOM)
                            {
                                waterPartOfLine += " huvalue: " + md.HuValue.ToString();
                            }
                        }
                        break;
                    case PhreaticCondition.WaterType.PWP_POINT_SET:
                        {
                            if (waterLine != null)
                            {
                                // The pwp grid key replaces wtable entirely, and again uses a
                                // one-based list position. A material on the first pwp point set
                                // gets " wgrid: 1".
                                waterPartOfLine = " wgrid: " + (pwpPointSetNodes.IndexOf(waterLine) + 1).ToString();
                            }
                        }
                        break;
                    case PhreaticCondition.WaterType.USER_DEFINED_VALUE:
                        {
                            // With an Ru coefficient, the Ru value is written instead of any
                            // wtable or wgrid reference.
                            waterPartOfLine = " ru: " + md.RuValue.ToString();
                        }
                        break;
                }

                string strLine = "\t" + line;

                // The strength type is written as the integer value of the MaterialStrengthType
                // enum. Reordering that enum would change the numbers in the file.
                strLine += "type: " + ((int)md.StrengthType).ToString();
                strLine += waterPartOfLine;

                switch (md.StrengthType)
                {
                    case MaterialStrengthType.MOHR_COULOMB:
                        {
                            MohrCoulombStrength mcs = md.Strength as MohrCoulombStrength;

                            // Each value is read through data.GetUnderDefaultContext(). The
                            // use_block flags are 1 when the property's data provider is a
                            // BlockModelDataProvider and 0 otherwise, so the solver can tell when
                            // to take the value from a block model.
                            strLine = strLine + " c: " + mcs.Cohesion.data.GetUnderDefaultContext().ToString() +
                                " phi: " + mcs.Phi.data.GetUnderDefaultContext().ToString() + 
                                " use_block_c: " + (mcs.Cohesion.data is BlockModelDataProvider ? 1 : 0).ToString() +
                                " use_block_phi: " + (mcs.Phi.data is BlockModelDataProvider ? 1 : 0).ToString();
                        }
                        break;
                    case MaterialStrengthType.GENERALIZED_HOEK_BROWN:
                        {
                            GeneralizedHoekBrownStrength ghb = md.Strength as GeneralizedHoekBrownStrength;

                            // With the GSI definition, sigc, gsi, mi and d are written. Otherwise
                            // sigc and the mb, s and a parameters are written directly.
                            if (ghb.defineType == GeneralizedHoekBrownStrength.eGHBDefineType.DEFINE_USING_GSI)
                            {
                                strLine = strLine + " sigc: " + ghb.IntactCompressiveStrength.data.GetUnderDefaultContext().ToString() + " gsi: " + ghb.GsiParameters.GSI.data.GetUnderDefaultContext().ToString() +
                                    " mi: " + ghb.GsiParameters.IntactRockConstantMI.data.GetUnderDefaultContext().ToString() + 
                                    " d: " + ghb.GsiParameters.DisturbanceFactorD.data.GetUnderDefaultContext().ToString();
                            }
                            else
                            {
                                strLine = strLine + " sigc: " + ghb.IntactCompressiveStrength.data.GetUnderDefaultContext().ToString() + " mb: " + ghb.MbParameter.ToString() +
                                    " s: " + ghb.SParameter.ToString() + " a: " + ghb.AParameter.ToString();
                            }

                            // All four use_block flags are written in both GHB branches. The
                            // GSI-related flags are still read from GsiParameters when the mb/s/a
                            // definition is chosen.
                            strLine = strLine + " use_block_sigc: " + (ghb.IntactCompressiveStrength.data is BlockModelDataProvider ? 1 : 0).ToString() +
                                " use_block_gsi: " + (ghb.GsiParameters.GSI.data is BlockModelDataProvider ? 1 : 0).ToString() +
                                " use_block_mi: " + (ghb.GsiParameters.IntactRockConstantMI.data is BlockModelDataProvider ? 1 : 0).ToString() +
                                " use_block_d: " + (ghb.GsiParameters.DisturbanceFactorD.data is BlockModelDataProvider ? 1 : 0).ToString();
                        }
                        break;
                    case MaterialStrengthType.UNDRAINED:
                        {
                            UndrainedPhi0Strength ups = md.Strength as UndrainedPhi0Strength;

                            // ctype is the integer value of the cohesion type, and c comes from
                            // GetStandardCohesion.
                            strLine += " ctype: " + ((int)ups.cohesionType).ToString() +
                                " c: " + ups.GetStandardCohesion().ToString() +
                                " use_block_c: " + (ups.Cohesion.data is BlockModelDataProvider ? 1 : 0).ToString();


                            // Only depth- or datum-varying cohesion adds the change rate and
                            // cutoff keys. Datum cohesion also writes zdatum before them, so a
                            // datum material gets "zdatum: ... deltac: ... cutflag: ... cutoff:
                            // ...".
                            if ((ups.cohesionType == MaterialData.CohesionType.DEPTH) || (ups.cohesionType == MaterialData.CohesionType.DATUM))
                            {
                                if (ups.cohesionType == MaterialData.CohesionType.DATUM)
                                {
                                    strLine = strLine + " zdatum: " + ups.Datum.ToString();
                                }

                                strLine = strLine + " deltac: " + ups.CohesionChange.ToString() + " cutflag: " + (ups.IsCutoff ? 1 : 0).ToString() +
                                    " cutoff: " + ups.Cutoff.ToString();
                            }
                        }
                        break;
                    case MaterialStrengthType.INFINITE_STRENGTH:
                        {
                            InfiniteStrength fs = md.Strength as InfiniteStrength;

                            // iac is 1 when sliding is allowed along the infinite-strength
                            // material and 0 otherwise.
                            strLine = strLine + " iac: " + (fs.AllowSliding ? 1 : 0).ToString();
                        }
                        break;
                    case MaterialStrengthType.ANISOTROPIC_STRENGTH:
                        {
                            AnisotropicStrength an = md.Strength as AnisotropicStrength;

                            // The two cohesion and friction pairs are written as plain values.
                            // Only dip and dipdir are read through the data provider, and no
                            // use_block flags are written for this type.
                            strLine = strLine + " c: " + an.Cohesion1.ToString() + " phi: " + an.Phi1.ToString() +
                                " c2: " + an.Cohesion2.ToString() + " phi2: " + an.Phi2.ToString() +
                                " dip: " + an.Dip.data.GetUnderDefaultContext().ToString() + " dipdir: " + an.DipDirection.data.GetUnderDefaultContext().ToString();
                        }
                        break;
                    case MaterialStrengthType.SHEAR_NORMAL_FUNCTION:
                        {
                            ShearNormalStrength snf = md.Strength as ShearNormalStrength;

                            // The function is referenced by the index get_index_of_function
                            // returns for the selected function ID. The same lookup is used for
                            // the c phi, discrete and generalized anisotropic types and for
                            // non-linear rapid drawdown.
                            strLine = strLine + " fnid: " + project.functionLibrary.get_index_of_function(snf.SelectedFunctionID).ToString();
                        }
                        break;
                    case MaterialStrengthType.C_PHI_FUNCTION:
                        {
                            CPhiStrength cpf = md.Strength as CPhiStrength;

                            strLine = strLine + " fnid: " + project.functionLibrary.get_index_of_function(cpf.SelectedFunctionID).ToString();
                        }
                        break;
                    case MaterialStrengthType.VERTICAL_STRESS_RATIO:
                        {
                            VerticalStressRatioStrength vsrs = md.Strength as VerticalStressRatioStrength;
                           
                            // maxshear is written only when isMaxShear is set. The minimum shear
                            // is always written.
                            strLine = strLine + " vsr: " + vsrs.VericalStressRatio.ToString() + " minshear: " + vsrs.MinShear.ToString();

                            if(vsrs.isMaxShear)
                            {
                                strLine = strLine + " maxshear: " + vsrs.MaxShear.ToString();
                            }
                        }
                        break;
                    case MaterialStrengthType.BARTON_BANDIS:
                        {
                            BartonBandisStrength bbs = md.Strength as BartonBandisStrength;

                            strLine = strLine + " jrc: " + bbs.Jrc.ToString() + " jcs: " + bbs.Jcs.ToString() + " phir: " + bbs.Phir.ToString();
                        }
                        break;
                    case MaterialStrengthType.POWER_CURVE:
                        {
                            PowerCurveStrength pcs = md.Strength as PowerCurveStrength;

                            strLine = strLine + " pca: " + pcs.PC_a.ToString() + " pcb: " + pcs.PC_b.ToString() +
                                " pcc: " + pcs.PC_c.ToString() + " pcd: " + pcs.PC_d.ToString() + " wav: " + pcs.Waviness.ToString();
                        }
                        break;
                    case MaterialStrengthType.HYPERBOLIC:
                        {
                            HyperbolicStrength hs = md.Strength as HyperbolicStrength;

                            strLine = strLine + " hypc: " + hs.Cohesion.ToString() + " hypphi: " + hs.Phi.ToString();
                        }
                        break;
                    case MaterialStrengthType.DISCRETE_FUNCTION:
                        {
                            DiscreteFunctionStrength dfs = md.Strength as DiscreteFunctionStrength;

                            strLine = strLine + " fnid: " + project.functionLibrary.get_index_of_function(dfs.SelectedFunctionID).ToString();
                        }
                        break;
                    case MaterialStrengthType.DRAINED_UNDRAINED:
                        {
                            DrainedUndrainedStrength duf = md.Strength as DrainedUndrainedStrength;

                            // The "vd" flag selects the format. With vd 1, the fixed keys p1 to
                            // p12 follow, mixing undrained and drained sub-strength values, and
                            // both cohesion types are written as enum integers. With vd 0, only
                            // Cu, cCu and dphi are written, and dphi comes from duf.Phi rather
                            // than the drained sub-strength.
                            if(duf.isCohesionVariesWithDepth)
                            {
                                strLine = strLine + " vd: 1 Cu: " + duf.Cu.ToString() + " cCu: " + duf.C_Cu_Ratio.ToString() + " dphi: " + duf.drainedStrength.Phi.ToString();

                                strLine = strLine + " p1: " + ((int)duf.undrainedStrength.cohesionType).ToString();
                                strLine = strLine + " p2: " + ((int)duf.drainedStrength.cohesionType).ToString();

                                strLine = strLine + " p3: " + duf.undrainedStrength.Cu.ToString();
                                strLine = strLine + " p4: " + duf.drainedStrength.CPrime.ToString();

                                strLine = strLine + " p5: " + duf.undrainedStrength.CuChange.ToString();
                                strLine = strLine + " p6: " + duf.drainedStrength.CPrimeChange.ToString();
                                strLine = strLine + " p7: " + duf.drainedStrength.CPrimeCuRatio.ToString();

                                strLine = strLine + " p8: " + duf.undrainedStrength.Cutoff.ToString();
                                strLine = strLine + " p9: " + (duf.undrainedStrength.IsCutoff ? 1 : 0).ToString();

                                strLine = strLine + " p10: " + duf.drainedStrength.Datum.ToString();
                                strLine = strLine + " p11: " + duf.undrainedStrength.Datum.ToString();

                                strLine = strLine + " p12: " + duf.drainedStrength.Phi.ToString();
                            }
                            else
                            {
                                strLine = strLine + " vd: 0 Cu: " + duf.Cu.ToString() + " cCu: " + duf.C_Cu_Ratio.ToString() + " dphi: " + duf.Phi.ToString();
                            }
                        }
                        break;
                    case MaterialStrengthType.GENERALIZED_ANISOTROPIC:
                        {
                            GeneralizedAnisotropicStrength gas = md.Strength as GeneralizedAnisotropicStrength;

                            strLine = strLine + " fnid: " + project.functionLibrary.get_index_of_function(gas.SelectedFunctionID).ToString();
                        }
                        break;
                    case MaterialStrengthType.SHANSEP:
                        {
                            SHANSEPStrength sfs = md.Strength as SHANSEPStrength;

                            // histype and shansepht are the integer values of the stress history
                            // type and method enums. These also decide which columns the SHANSEP
                            // function table uses in write_material_functions.
                            strLine = strLine + 
                                " shansepA: " + sfs.SHANSEP_a.ToString() +
                                " shansepS: " + sfs.SHANSEP_s.ToString() +
                                " shansepm: " + sfs.SHANSEP_m.ToString() +
                                " histype: " + ((int)sfs.stressHistoryType).ToString() +
                                " shansepmd: " + (sfs.isMaterialDependentVerticalStress ? 1 : 0).ToString() +
                                " shansepht: " + ((int)sfs.stressHistoryTypeMethod).ToString() +
                                " shansepcon: " + sfs.Constant.ToString();

                            if(sfs.isMaxShear)
                            {
                                strLine = strLine + " mat_maxshear: " + sfs.MaxShear.ToString();
                            }
                        }
                        break;
                    case MaterialStrengthType.BLOCK_MODEL:
                        {
                            BlockModelStrength bms = md.Strength as BlockModelStrength;

                            // A block model material writes only whether it overrides the water
                            // parameters. Its other values are left to the block model.
                            strLine = strLine + " wt_override: " + (bms.override_water_parameters ? 1 : 0).ToString();
                        }
                        break;
                    default:
                        {
                            strLine += "unhandled material";
                        }
                        break;
                }

                // these also apply to all materials
                
                double tensileStrength = 0.0;
                // IsTensileStrengthInUse supplies the tensile value through its out parameter.
                // mat_tensile is written only when it returns true.
                if (MaterialData.IsTensileStrengthInUse(md, out tensileStrength))
                {
                    strLine = strLine + " mat_tensile: " + tensileStrength.ToString();
                }

                // From here on, the keys apply to every strength type. phib, aev, uw and hutype
                // are always written, and uwsat only when a saturated weight is defined.
                strLine = strLine + " gw_phib: " + md.UnsaturatedShearStrengthPhiB.ToString();

                strLine = strLine + " gw_aev: " + md.UnsaturatedShearStrengthAirEntry.ToString();

                strLine = strLine + " uw: " + md.UnitWeight.ToString();

                if (md.DefineSaturatedWeight)
                {
                    strLine = strLine + " uwsat: " + md.SaturatedWeight.ToString();
                }

                // hutype is written as the enum integer for every material. huvalue appears
                // earlier only for CUSTOM on a water surface.
                strLine = strLine + " hutype: " + ((int)md.huType).ToString();

                // When rapid drawdown is on, each material gets rd_undrained and rd_type. Linear
                // envelopes add their two parameters. The two non-linear envelopes add a shear
                // normal function index, which is why write_material_functions then writes the
                // shear normal table.
                if (project.GWSetting.IsRapidDrawdownOn) // write out the rapid drawdown setting for this material
                {
                    strLine = strLine + " rd_undrained: " + ((md.rddEnabled) ? 1 : 0).ToString() + " rd_type: " + ((int)md.rddEnvelopeType).ToString();

                    if (md.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_LINEAR)
                    {
                        strLine = strLine + " rd_cr: " + md.rdd_CR.ToString() + " rd_phir: " + md.rdd_PhiR.ToString();
                    }
                    else if (md.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.KC_LINEAR)
                    {
                        strLine = strLine + " rd_d: " + md.rdd_d.ToString() + " rd_psi: " + md.rdd_Psi.ToString();
                    }
                    else if (md.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_NONLINEAR)
                    {
                        strLine = strLine + " rd_fnid: " + project.functionLibrary.get_index_of_function(md.rdd_ShearNormalFunctionID).ToString();
                    }
                    else if (md.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.KC_NONLINEAR)
                    {
                        strLine = strLine + " rd_fnid: " + project.functionLibrary.get_index_of_function(md.rdd_ShearNormalFunctionID).ToString();
                    }
                }

                // stg2 and bbar are needed when excess pore pressure is on, or when rapid drawdown
                // uses the effective stress method. In both cases the same two keys are written.
                if (project.GWSetting.IsExcessPPOn || (project.GWSetting.IsRapidDrawdownOn && project.GWSetting.RapidDrawdownMethod == GroundwaterSettings.RapidDrawdownMethodOption.EFFECTIVE_STRESS))
                {
                    strLine = strLine + " stg2: " + ((md.UseMatWeightExcessPP) ? 1 : 0).ToString() + " bbar: " + md.BBar.ToString();
                }

                // The flag is written whenever the option is defined, even if the alternate
                // material index below is then omitted.
                strLine = strLine + " use_alternate_strength: " + ((md.DefineAlternateStrengthType) ? 1 : 0).ToString();

                if (md.DefineAlternateStrengthType)
                {
                    // The alternate material is looked up by ID among the used materials only.
                    // When it is not found, or is the project's excavated material object, no
                    // alternate_mat_index key follows the flag.
                    MaterialData altMat = this.usedSolidMaterials.Find((MaterialData matsoil) => matsoil.ID == md.AlternateMaterialID);
                    if (altMat != null && altMat != project.ExcavatedMaterialOb())
                    {
                        int altMatIndex = usedSolidMaterials.IndexOf(altMat);

                        // The index is zero-based, unlike the one-based soil
                        // numbers; for the third used material it prints 2, not 3.
                        if (altMatIndex >= 0)
                        {
                            strLine = strLine + " alternate_mat_index: " + altMatIndex.ToString();
                        }
                    }
                }

                // The flag is always written. The maximum value follows only when the option is
                // on.
                strLine = strLine + " use_max_negative_pore_pressure: " + ((md.DefineNegativePorePressure) ? 1 : 0).ToString();

                if (md.DefineNegativePorePressure)
                {
                    strLine = strLine + " max_negative_pore_pressure: " + md.NegativePorePressure.ToString();
                }

                // One line per material is written, in usedSolidMaterials order. Soil numbers,
                // alternate indices and SHANSEP soil numbers all depend on that order.
                fw.WriteLine(strLine);
            }

            // A blank line closes the material types section.
            fw.WriteLine();
        }

        /// <summary>
        /// A first pass over the used materials sets one flag per table type and counts SHANSEP
        /// materials that have a stress history function or material-dependent vertical stress. A
        /// second stage writes each needed table. Every table except SHANSEP lists all functions in
        /// the library in library order, not only those the materials use.
        /// </summary>
        private void write_material_functions()
        {
            SlideProject project = this.project;

            if (!usedSolidMaterials.Any()) // no materials in the model
            {
                return;
            }

            bool writeDiscrete = false;
            bool writeCPhi = false;
            bool writeAnisotropic = false;
            bool writeShearNormal = false;
            bool writeSHANSEP = false;

            // These counts are written as "numfunctions" in the SHANSEP sections. Each must equal
            // the number of soil entries written in that section.
            int num_shansep_svr = 0;
            int num_shansep_material_dependent_svr = 0;

            // A table is written if any used material needs it. One discrete-strength material is
            // enough to emit every discrete function in the library.
            foreach (MaterialData md in usedSolidMaterials)
            {
                switch (md.StrengthType)
                {
                    case MaterialStrengthType.DISCRETE_FUNCTION:
                        writeDiscrete = true;
                        break;
                    case MaterialStrengthType.SHEAR_NORMAL_FUNCTION:
                        writeShearNormal = true;
                        break;
                    case MaterialStrengthType.GENERALIZED_ANISOTROPIC:
                        writeAnisotropic = true;
                        break;
                    case MaterialStrengthType.C_PHI_FUNCTION:
                        writeCPhi = true;
                        break;
                    case MaterialStrengthType.SHANSEP:
                        {
                            writeSHANSEP = true;

                            SHANSEPStrength sfs = md.Strength as SHANSEPStrength;

                            // A material counts towards the variable-function section only if
                            // IsStressHistoryFunctionDefined is true. This is the same test used
                            // when the entries are written below, so the count matches the
                            // entries.
                            if(sfs.IsStressHistoryFunctionDefined())
                            {
                                ++num_shansep_svr;
                            }

                            if(sfs.isMaterialDependentVerticalStress)
                            {
                                ++num_shansep_material_dependent_svr;
                            }
                        }
                        break;
                    default:
                        break;
                }

                // The non-linear rapid drawdown envelopes point rd_fnid into the shear normal table.
                if (project.GWSetting.IsRapidDrawdownOn && (md.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_NONLINEAR || md.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.KC_NONLINEAR))
                {
                    // Rapid drawdown non-linear envelopes need the shear normal table even when no
                    // material uses the shear normal strength type.
                    writeShearNormal = true;
                }
            }

            if (writeDiscrete)
            {
                fw.WriteLine("discrete strength functions:");

                int numDis = project.functionLibrary.DiscreteFunctions.Count;
                for (int dIndex = 0; dIndex < numDis; ++dIndex)
                {
                    DiscreteFunctionStrengthFunction dis = project.functionLibrary.DiscreteFunctions[dIndex];

                    int interp_method_engine = 0;

                    // The interpolation enum is converted to the solver's code through a lookup
                    // array indexed by the enum's integer value. 3D and 2D functions use separate
                    // maps.
                    if(dis.Is3D)
                    {
                        interp_method_engine = map_interpolation3D_to_engine[(int)dis.InterpolationMethod];
                    }
                    else
                    {
                        interp_method_engine = map_interpolation2D_to_engine[(int)dis.InterpolationMethod];
                    }

                    // The header carries a one-based number, the point count, a zero-based id, the
                    // dim flag and the strength type integer. For the first library function, a 2D
                    // one with 4 points, it begins "1 num: 4 id: 0 dim: 0".
                    string lin = string.Format("{0} num: {1} id: {2} dim: {3} strength: {4} interp: {5}", dIndex + 1, (dis.DataPoints.Count),
                        dIndex, (dis.Is3D ? 1 : 0), (int)dis.DiscreteFunctionType, interp_method_engine);
                    fw.WriteLine(lin);

                    // For cohesion-type discrete functions, the coh column is filled from Cu. For
                    // all other types it is filled from C.
                    bool isCohesion = dis.DiscreteFunctionType == DiscreteFunctionStrengthFunction.eDiscreteFunctionType.COHESION;

                    if (dis.Is3D == false)
                    {
                        // A 2D function lies in a vertical section, so only the in-plane
                        // horizontal coordinate is written. It is labelled x for sections on the X
                        // axis and y otherwise, followed by z.
                        bool is2DSectionOnXAxis = dis.Plane2D_type == RFCInterpolation.Plane2DType.ON_X_AXIS;
                        for (int pIndex = 0; pIndex < dis.DataPoints.Count; ++pIndex)
                        {
                            lin = string.Format("\t{0}: {1} z: {2} coh: {3} phi: {4} gsi: {5} mi: {6} d: {7} ucs: {8}", (is2DSectionOnXAxis ? "x" : "y"),
                            (is2DSectionOnXAxis ? dis.DataPoints[pIndex].X : dis.DataPoints[pIndex].Y), dis.DataPoints[pIndex].Z, (isCohesion == true) ? dis.DataPoints[pIndex].Cu : dis.DataPoints[pIndex].C, dis.DataPoints[pIndex].Phi,
                            dis.DataPoints[pIndex].Gsi, dis.DataPoints[pIndex].Mi, dis.DataPoints[pIndex].D, dis.DataPoints[pIndex].UCS);
                            fw.WriteLine(lin);
                        }
                    }
                    else
                    {
                        for (int pIndex = 0; pIndex < dis.DataPoints.Count; ++pIndex)
                        {
                            lin = string.Format("\tx: {0} y: {1} z: {2} coh: {3} phi: {4} gsi: {5} mi: {6} d: {7} ucs: {8}", dis.DataPoints[pIndex].X, dis.DataPoints[pIndex].Y, dis.DataPoints[pIndex].Z, (isCohesion == true) ? dis.DataPoints[pIndex].Cu : dis.DataPoints[pIndex].C, dis.DataPoints[pIndex].Phi,
                            dis.DataPoints[pIndex].Gsi, dis.DataPoints[pIndex].Mi, dis.DataPoints[pIndex].D, dis.DataPoints[pIndex].UCS);
                            fw.WriteLine(lin);
                        }
                    }
                }

                fw.WriteLine();
            }

            if (writeCPhi)
            {
                fw.WriteLine("c phi functions:");

                // Each c phi function has a header with a one-based number, point count and
                // zero-based id, then one line per point with a one-based point number, normal
                // stress, phi and cohesion.
                int numCPhi = project.functionLibrary.CPhiFunctions.Count;
                for (int cIndex = 0; cIndex < numCPhi; ++cIndex)
                {
                    CPhiStrengthFunction cpf = project.functionLibrary.CPhiFunctions[cIndex];

                    string lin = string.Format("{0} num: {1} id: {2}", cIndex + 1, cpf.DataPoints.Count,
                        cIndex);
                    fw.WriteLine(lin);

                    for (int pIndex = 0; pIndex < cpf.DataPoints.Count; ++pIndex)
                    {
                        lin = string.Format("\tpt: {0} n: {1} phi: {2} c: {3}",pIndex + 1, cpf.DataPoints[pIndex].Normal, 
                            cpf.DataPoints[pIndex].Phi, cpf.DataPoints[pIndex].Cohesion);
                        fw.WriteLine(lin);
                    }
                }

                fw.WriteLine();
            }

            if (writeAnisotropic)
            {
                fw.WriteLine("anisotropic strength functions:");

                int numAniso = project.functionLibrary.GeneralizedAnisotropicFunctions.Count;

                for (int aIndex = 0; aIndex < numAniso; ++aIndex)
                {
                    GeneralizedAnisotropicStrengthFunction gas = project.functionLibrary.GeneralizedAnisotropicFunctions[aIndex];

                    // basematid and every matid pass material IDs through GetSoilNumber.
                    // mapping_type is the integer value of the anisotropy mapping function enum.
                    string lin = string.Format("{0} num: {1} id: {2} basematid: {3} mapping_type: {4}", aIndex + 1, gas.DataPoints.Count,
                        aIndex, GetSoilNumber(gas.BaseMaterialID), (int)gas.anisotropyMappingFunction);
                    fw.WriteLine(lin);

                    for (int pIndex = 0; pIndex < gas.DataPoints.Count; ++pIndex)
                    {
                        // The definition type decides each point's format. Surface definitions
                        // reference a geometry node through GetGeometryNodeIdentifier. Other
                        // definitions write dip and dip direction from their data providers, with
                        // use_block flags set to 1 for BlockModelDataProvider values.
                        if (gas.anisotropyDefinition == AnisotropyDefinition.SURFACE)
                        {
                            int surfaceID = GetGeometryNodeIdentifier(gas.DataPoints[pIndex].SurfaceID);

                            lin = string.Format("\tsurfid: {0} A1: {1} A2: {2} B1: {3} B2: {4} matid: {5}", surfaceID, 
                                gas.DataPoints[pIndex].A1, gas.DataPoints[pIndex].A2, gas.DataPoints[pIndex].B1,
                                gas.DataPoints[pIndex].B2, GetSoilNumber(gas.DataPoints[pIndex].MaterialID));
                        }
                        else
                        {
                            lin = string.Format("\tdip: {0} dipdir: {1} A1: {2} A2: {3} B1: {4} B2: {5} matid: {6} use_block_dip: {7} use_block_dip_dir: {8}", 
                                gas.DataPoints[pIndex].Dip.data.GetUnderDefaultContext(), gas.DataPoints[pIndex].DipDir.data.GetUnderDefaultContext(), 
                                gas.DataPoints[pIndex].A1, gas.DataPoints[pIndex].A2, gas.DataPoints[pIndex].B1,
                                gas.DataPoints[pIndex].B2, GetSoilNumber(gas.DataPoints[pIndex].MaterialID),
                                (gas.DataPoints[pIndex].Dip.data is BlockModelDataProvider ? 1 : 0), (gas.DataPoints[pIndex].DipDir.data is BlockModelDataProvider ? 1 : 0));
                        }

                        fw.WriteLine(lin);
                    }
                }

                fw.WriteLine();
            }

            if (writeShearNormal)
            {
                // Each shear normal function is written as a header followed by one normal/shear
                // pair per point.
                fw.WriteLine("shear normal functions:");

                int numShearNormal = project.functionLibrary.ShearNormalFunctions.Count;

                for (int shearNormalIndex = 0; shearNormalIndex < numShearNormal; ++shearNormalIndex)
                {
                    ShearNormalStrengthFunction sffn = project.functionLibrary.ShearNormalFunctions[shearNormalIndex];
                    
                    string lin = string.Format("{0} num: {1} id: {2}", shearNormalIndex + 1, sffn.DataPoints.Count,
                        shearNormalIndex);
                    fw.WriteLine(lin);
                
                    for (int pointIndex = 0; pointIndex < sffn.DataPoints.Count; ++pointIndex)
                    {
                        lin = string.Format("\tn: {0} s: {1}", sffn.DataPoints[pointIndex].Normal, sffn.DataPoints[pointIndex].Shear);
                        fw.WriteLine(lin);
                    }
                }

                fw.WriteLine();
            }

            if(writeSHANSEP == true)
            {
                // numfunctions is written before the entries, so it comes from the first-pass
                // count. Soil numbers keep their one-based list positions. If soils 1 and 3 have
                // functions, the section reads "numfunctions: 2" followed by "soil: 1" and "soil:
                // 3" entries.
                if(num_shansep_svr > 0)
                {
                    fw.WriteLine("shansep variable functions:");
                    fw.WriteLine("\tnumfunctions: " + num_shansep_svr.ToString());

                    foreach (MaterialData md in usedSolidMaterials)
                    {
                        int materialNumber = usedSolidMaterials.IndexOf(md) + 1;

                        string line = "\t\tsoil: " + materialNumber.ToString();

                        SHANSEPStrength sfs = md.Strength as SHANSEPStrength;

                        // Materials whose strength is not SHANSEP give null from the cast and are
                        // skipped. So are SHANSEP materials without a stress history function.
                        if (sfs != null && sfs.IsStressHistoryFunctionDefined())
                        {
                            // The x column holds depth or elevation depending on the method; the y
                            // column holds the OCR or Pc depending on the type.
                            bool isDepthEngineMethod = (sfs.stressHistoryTypeMethod == eStressHistoryTypeMethod.DEPTH) ? true : false; // depth, not elevation

                            fw.WriteLine(line + " numdata: " + sfs.DataPoints.Count.ToString());

                            for (int i = 0; i < sfs.DataPoints.Count; ++i)
                            {
                                // The x column is depth when the method is DEPTH and elevation
                                // otherwise. The y column is the overconsolidation ratio for
                                // UNIFORM_OCR_RATIO and Pc otherwise. Points are numbered from one
                                // through id1.
                                string strLine = string.Format("\t\t\tid1: {0} x: {1} y: {2}", i + 1,
                                    ((isDepthEngineMethod == true) ? sfs.DataPoints[i].Depth : sfs.DataPoints[i].Elevation), (sfs.stressHistoryType == eStressHistoryType.UNIFORM_OCR_RATIO) ? sfs.DataPoints[i].OverconsolidationRatio : sfs.DataPoints[i].Pc);
                                fw.WriteLine(strLine);
                            }
                        }
                    }
                }

                if (num_shansep_material_dependent_svr > 0)
                {
                    // The empty line separates the two SHANSEP sections. It is written only when
                    // the variable-function section was written above.
                    if(num_shansep_svr > 0)
                    {
                        fw.WriteLine(""); // separate the sections
                    }

                    fw.WriteLine("shansep material dependent functions:");
                    fw.WriteLine("\tnumfunctions: " + num_shansep_material_dependent_svr.ToString());

                    foreach (MaterialData md in usedSolidMaterials)
                    {
                        int materialNumber = usedSolidMaterials.IndexOf(md) + 1;

                        string line = "\t\tsoil: " + materialNumber.ToString();

                        SHANSEPStrength sfs = md.Strength as SHANSEPStrength;

                        // Only SHANSEP materials with material-dependent vertical stress write
                        // entries. Their count matches the num_shansep_material_dependent_svr
                        // tally from the first pass.
                        if (sfs != null && sfs.isMaterialDependentVerticalStress)
                        {
                            fw.WriteLine(line + " numdata: " + sfs.MaterialStressDataPoints.Count.ToString());

                            for (int i = 0; i < sfs.MaterialStressDataPoints.Count; ++i)
                            {
                                // Each point pairs a material, passed through GetSoilNumber and
                                // written under the key "invalidid", with its vertical stress
                                // factor. Points are numbered from one.
                                string strLine = string.Format("\t\t\tid1: {0} invalidid: {1} shfactor: {2}", i + 1,
                                    GetSoilNumber(sfs.MaterialStressDataPoints[i].MaterialID), sfs.MaterialStressDataPoints[i].VerticalStressFactor);
                                fw.WriteLine(strLine);
                            }
                        }
                    }
                }

                // A blank line ends the SHANSEP block. It is written even when neither count is
                // above zero, in which case it is the only output of this block.
                fw.WriteLine();
            }
        }
    }
}
