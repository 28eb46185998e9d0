using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;
using RFC.PropertyDefinitions;
using RFC.StageFactors;
using RFCInterpolation;
using Slide3.PropertyDefinitions;
using Point = System.Windows.Point;

namespace Slide3
{
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        /// <summary>
        /// I 3D discrete function is being used we need to interpolate grid data for non-3d plane before running "tsurf" command.
        /// </summary>
        /// <param name="oldFunction">3d function used by the material</param>
        /// <param name="lstGridPts">points for new grid</param>
        private void Interpolate2DDiscFnGridFrom3DFn(DiscreteFunctionStrengthFunction oldFunction, ObservableCollection<DiscreteFunctionPoints> lstGridPts, RFCBackgroundWorker bw)
        {
            // Three parallel lists hold the same source locations, each paired with one strength
            // parameter (C, Cu or Phi), because each parameter gets its own interpolator.
            List<InterpolationPoint3DData> cohesions = new List<InterpolationPoint3DData>();
            List<InterpolationPoint3DData> cohesionsCu = new List<InterpolationPoint3DData>();
            List<InterpolationPoint3DData> phis = new List<InterpolationPoint3DData>();
            foreach (DiscreteFunctionPoints item in oldFunction.DataPoints)
            {
                // Source points are shifted by subtracting the model's GlobalOffset before they
                // feed the interpolators; the grid points queried later are built from item.X,
                // item.Y and item.Z as given.
                Point3D tempPt = item.GetAsPoint() - _project.SlideModelGraph.GlobalOffset;

                cohesions.Add(new InterpolationPoint3DData(tempPt.X, tempPt.Y, tempPt.Z, item.C));
                cohesionsCu.Add(new InterpolationPoint3DData(tempPt.X, tempPt.Y, tempPt.Z, item.Cu));
                phis.Add(new InterpolationPoint3DData(tempPt.X, tempPt.Y, tempPt.Z, item.Phi));
            }
            // KeepAlive is called after each interpolator setup and after each grid point, so no
            // single setup step or point runs between two calls.
            bw.LongActionHandler.KeepAlive(1000);
            // All three interpolators share the old function's 3D flag, 2D plane type,
            // interpolation method and the model box; only the data values they are initialised
            // with differ.
            Interpolator intCs = new Interpolator(oldFunction.Is3D, oldFunction.Plane2D_type, oldFunction.InterpolationMethod, _project.SlideModelGraph.BoxMin, _project.SlideModelGraph.BoxMax);
            intCs.InitializeInterpolation(cohesions);
            bw.LongActionHandler.KeepAlive(1000);
            Interpolator intCsCu = new Interpolator(oldFunction.Is3D, oldFunction.Plane2D_type, oldFunction.InterpolationMethod, _project.SlideModelGraph.BoxMin, _project.SlideModelGraph.BoxMax);
            intCsCu.InitializeInterpolation(cohesionsCu);
            bw.LongActionHandler.KeepAlive(1000);
            Interpolator intPhis = new Interpolator(oldFunction.Is3D, oldFunction.Plane2D_type, oldFunction.InterpolationMethod, _project.SlideModelGraph.BoxMin, _project.SlideModelGraph.BoxMax);
            intPhis.InitializeInterpolation(phis);
            bw.LongActionHandler.KeepAlive(1000);
            // One flag collects failures across every grid point, so the message box appears at
            // most once per call, after the loop, however many points fail.
            bool failedToInterpolate = false;
            foreach (DiscreteFunctionPoints item in lstGridPts)
            {
                Point3D pt = new Point3D(item.X, item.Y, item.Z);
                try
                {
                    // The three values are assigned in order, so if the Cu interpolation throws, C
                    // already holds its new value while Cu and Phi keep whatever they held before.
                    // The loop then moves on to the next point rather than stopping.
                    item.C = intCs.InterpolateAtPoint(pt);
                    item.Cu = intCsCu.InterpolateAtPoint(pt);
                    item.Phi = intPhis.InterpolateAtPoint(pt);
                }
                catch (Interpolator.InterpolationFailedException)
                {
                    failedToInterpolate = true;
                }
                bw.LongActionHandler.KeepAlive(1000);
            }

            if (failedToInterpolate)
            {
                // The grid is left partly filled when this shows: points that interpolated keep
                // their new values and points that failed keep their previous ones.
                MessageBox.Show("Interpolation of the discrete function failed. Please define your discrete function in Slide2.");
            }
        }

        /// <summary>
        /// Find the bounding box of the extrusion excluding its holes.
        /// Those are the only coordinates that we care about since
        /// holes should have zero coverage, therefore no discrete 
        /// strength function grid should cross them.
        /// </summary>
        /// <param name="polygonRegionsForGridCoverage">the regions of the extrusion to run the bounding box on.</param>
        /// <param name="minX">A reference to the min X value for the bounding box.</param>
        /// <param name="minY">A reference to the min Y value for the bounding box.</param>
        /// <param name="maxX">A reference to the max X value for the bounding box.</param>
        /// <param name="maxY">A reference to the max Y value for the bounding box.</param>
        private void GetBoundingBoxForPolygonRegions(List<PolygonWithHoles> polygonRegionsForGridCoverage, ref double minX, ref double minY, ref double maxX, ref double maxY)
        {
            // Boundary and hole vertices from every region are pooled into one list, so the box
            // covers all of them together.
            List<Point> allPoints = new List<Point>();
            foreach (PolygonWithHoles polygonWithHoles in polygonRegionsForGridCoverage)
            {
                allPoints.AddRange(polygonWithHoles.Boundary);
                foreach (List<Point> hole in polygonWithHoles.Holes)
                {
                    allPoints.AddRange(hole);
                }
            }

            // The ref values are only ever widened from what the caller passed in, so an empty
            // region list returns the seeds unchanged. Example: seeds minX = minY = +infinity and
            // maxX = maxY = -infinity with points (2,5) and (7,1) give minX 2, maxX 7, minY 1,
            // maxY 5.
            foreach (Point point in allPoints)
            {
                // Min and max are tested independently, so one point can move both in the same
                // axis (as the first point does with seeds at infinity).
                if (point.X < minX)
                    minX = point.X;
                if (point.X > maxX)
                    maxX = point.X;
                if (point.Y < minY)
                    minY = point.Y;
                if (point.Y > maxY)
                    maxY = point.Y;
            }
        }

        /// <summary>
        /// Finds the section geometry that the current selected stageData instance covers.
        /// </summary>
        /// <param name="oldMat">Material (stage instance) we are looking for.</param>
        /// <param name="sectionData">SlideSection plane data for section that we are exporting.</param>
        /// <returns>the section of the extrusion that uses the given stage instance</returns>
        private List<PolygonWithHoles> GetMaterialCoverageFromSectionData(MaterialData oldMat, SlideSectionPlaneNodeData sectionData)
        {
            // Contours are gathered from every geometry node whose material in the current stage
            // is oldMat, so several nodes can add to one result; with no match the list comes back
            // empty.
            List<PolygonWithHoles> polygonRegionsForGridCoverage = new List<PolygonWithHoles>();
            foreach (KeyValuePair<GeometryNode, List<PolygonWithHoles>> nodeToClippedGraph in sectionData.GeometryTo2DContoursInWorldSpace())
            {
                // Add each list mapped from a node to the old list.
                GeometryNode node = nodeToClippedGraph.Key;
                MaterialData materialData = null;
                // The stage is checked before indexing AppliedProperties. The "as" cast gives null
                // when the applied property is not a MaterialData, and such nodes are then skipped
                // by the null test below.
                if (node.AppliedProperties.ProjectContainsStage(_currentStage))
                    materialData = node.AppliedProperties[_currentStage] as MaterialData;
                // The match uses == between the node's material and oldMat; a node whose material
                // is null never matches, even when oldMat is null.
                if (materialData != null && materialData == oldMat)
                {
                    polygonRegionsForGridCoverage.AddRange(nodeToClippedGraph.Value);
                }
            }
            return polygonRegionsForGridCoverage;
        }

        /// <summary>
        /// Write the project description to the file
        /// </summary>
        /// <param name="fileWriter">File to write the description to</param>
        /// <returns>bool. True if the description was written.</returns>
        private bool WriteSharedModelDescription(SimpleFileWriter fileWriter)
        {
            // A null writer makes the method return false without writing anything.
            if (fileWriter != null)
            {

                fileWriter.WriteLine("");
                fileWriter.WriteLine("shared model description:");
                // The indent is added before the key lines and removed before the closing blank
                // line, so only the keys under the header are indented.
                fileWriter.AddOneIndent();
                // The version is written from a fixed literal, not read from the project.
                fileWriter.WriteLine("version: " + 9.033.ToString());
                // GetUnitsType is also called in WriteMaterialShared, where the string "metric"
                // selects the SI system for converting material values, so the units declared here
                // match the converted numbers written later.
                fileWriter.WriteLine("units: " + GetUnitsType());
                fileWriter.WriteLine("time_units: " + _project.Units.TimeUnit.GetDisplayName().ToLower());
                fileWriter.WriteLine("permeability_units_imperial: " + GetPermeabilityImp());
                fileWriter.WriteLine("permeability_units_metric: " + GetPermeabilityMet());
                // These borehole, profile and surface settings are written as fixed values for
                // every export, whatever the project holds.
                fileWriter.WriteLine("use_profile: 0");
                fileWriter.WriteLine("borehole_num_div: 20");
                fileWriter.WriteLine("borehole_define_by_thickness: 1");
                fileWriter.WriteLine("surface_interp_method: 5");
                fileWriter.WriteLine("interpolate_top_borehole_surface: 0");
                fileWriter.WriteLine("excavate_above_borehole_top_surface: 1");

                //materials
                fileWriter.WriteLine("nummaterials: " + _lstMaterialsToExport.Count.ToString());

                //anchors
                List<SlideBoltData> lstBolts = _project.BoltPropsLibrary.Cast<SlideBoltData>().ToList();
                // "nummaterials" above is taken from _lstMaterialsToExport, the same list
                // WriteMaterialsShared iterates. Cast<SlideBoltData> throws InvalidCastException
                // if any bolt library entry is not a SlideBoltData, which stops the description
                // partway through.
                fileWriter.WriteLine("numanchors: " + lstBolts.Count.ToString());
                fileWriter.RemoveOneIndent();
                fileWriter.WriteLine("");

                // True is returned only after the whole block, including the closing blank line,
                // has been written.
                return true;

            }
            return false;
        }

        /// <summary>
        /// Write the materials to the file
        /// </summary>
        /// <param name="fileWriter">File to write the materials to</param>
        /// <returns>bool. True if the materials were written.</returns>
        private bool WriteMaterialsShared(SimpleFileWriter fileWriter)
        {
            if (fileWriter != null)
            {
                // Numbering starts at 1, so the first material is written as "soil1", the second
                // as "soil2", and so on, in list order.
                int count = 1;
                fileWriter.WriteLine("material types:");
                foreach (MaterialData mat in _lstMaterialsToExport)
                {
                    // Every material in the list is written; the bool result is not checked
                    // because WriteMaterialShared returns true on every path that completes.
                    WriteMaterialShared(fileWriter, mat, count);
                    count++;
                }
                fileWriter.WriteLine("");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Write a single material to the file
        /// </summary>
        /// <param name="fileWriter">File to write the material to</param>
        /// <returns>bool. Always true.</returns>
        private bool WriteMaterialShared(SimpleFileWriter fileWriter, MaterialData mat, int count)
        {
            // The name stays empty unless the shear-normal or generalized-anisotropic branch sets
            // it, and an empty name means no "name:" key is written at the end of the line.
            string name = "";

            // Each material becomes one line shaped like "  soilN = type: T water: W uw: U ..."
            // that ends with a newline; the keys that follow the type code depend on the strength
            // type and on the groundwater settings.
            fileWriter.Write("  ");
            fileWriter.Write("soil" + count.ToString() + " = type: ");

            //write opts: // 0: mohr coulomb, 1: undrained, 2: curved, 3: infinite, 4: anisotropic,  5: normal 6: elastic, FEMDefined
            switch (mat.StrengthType)
            {
                // C_PHI_FUNCTION shares type code 0 with Mohr-Coulomb; its c and phi are taken
                // later from the first entry in mat.Strengths rather than from mat.Strength.
                case MaterialStrengthType.MOHR_COULOMB:
                case MaterialStrengthType.C_PHI_FUNCTION:
                    fileWriter.Write("0");
                    break;
                case MaterialStrengthType.UNDRAINED:
                    fileWriter.Write("1");
                    break;
                case MaterialStrengthType.INFINITE_STRENGTH:
                    fileWriter.Write("3");
                    break;
                case MaterialStrengthType.ANISOTROPIC_STRENGTH:
                    fileWriter.Write("4");
                    break;
                case MaterialStrengthType.SHEAR_NORMAL_FUNCTION:
                    fileWriter.Write("5");
                    break;
                case MaterialStrengthType.GENERALIZED_HOEK_BROWN:
                    fileWriter.Write("8");
                    break;
                case MaterialStrengthType.VERTICAL_STRESS_RATIO:
                    fileWriter.Write("9");
                    break;
                case MaterialStrengthType.BARTON_BANDIS:
                    fileWriter.Write("10");
                    break;
                case MaterialStrengthType.POWER_CURVE:
                    fileWriter.Write("11");
                    break;
                case MaterialStrengthType.HYPERBOLIC:
                    fileWriter.Write("12");
                    break;
                case MaterialStrengthType.DISCRETE_FUNCTION:
                    fileWriter.Write("13");
                    break;
                case MaterialStrengthType.DRAINED_UNDRAINED:
                    fileWriter.Write("14");
                    break;
                case MaterialStrengthType.GENERALIZED_ANISOTROPIC:
                    fileWriter.Write("16");
                    break;
                case MaterialStrengthType.SHANSEP:
                    fileWriter.Write("18");
                    break;
                default:
                    //using default in C# do not warn us if any case is missing from our enum list.
                    // since we do not know what to default to for this type it was selected randomly.
                    fileWriter.Write("0");
                    break;
            }

            //continue write:
            fileWriter.Write(" ");

            // Write water. Old behavior was just to use the Hu value from the $OLD_WATER macro. In slide 9 there is now multiple 
            // ways to handle water. The links to the file of course needs to match the slide 9.033.1 project file format. The old
            // version of this plugin does not support this feature. It will work with most features except water. So when adding
            // grids in Slide 9.033.1 they want to export with old Slide 3 converter. Advanced GW settings needs to be off.
            if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.WATER_SURFACES)
            {
                // For water surfaces and for any method not handled below, the water value is the
                // material's Hu value.
                fileWriter.Write("water: " + (mat.HuValue).ToString());
            }
            else if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT)
            {
                // Under the Ru coefficient method the water value is the material's Ru value; the
                // same value is written again later under "withru".
                fileWriter.Write("water: " + (mat.RuValue).ToString());
            }
            else if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.GRIDS)
            {
                // If the material is explicitly set to use the chosen grid then that grid index should be set, otherwise the material
                // will behave like no water.
                if (mat.groundwaterMethod == GroundwaterSettings.GroundwaterMethod.GRIDS && mat.WaterGridID == _exportedWaterGridID)
                {
                    // Under the grids method the water value is a flag. Example: a material set to
                    // GRIDS whose WaterGridID equals _exportedWaterGridID writes "water: 1", while
                    // a GRIDS material that points at another grid, or a material using any other
                    // method, writes "water: 0".
                    fileWriter.Write("water: " + 1);
                }
                else
                {
                    fileWriter.Write("water: " + 0);
                }
            }
            else
            {
                // Any groundwater method not handled above falls back to the material's Hu value,
                // the same as water surfaces.
                fileWriter.Write("water: " + (mat.HuValue).ToString());
            }

            fileWriter.Write(" ");
            //material properties
            Units newUnitsHelper = new Units();
            // Only the exact string "metric" selects SI; any other value returned by GetUnitsType
            // selects the English system.
            newUnitsHelper.Unit_System = (GetUnitsType() == "metric") ? Units.UnitSystem.SI : Units.UnitSystem.English;

            // Each SpecialConversions call converts from the project's units to the target system
            // chosen above, for the unit type given, and the same pattern is used for every
            // dimensioned value on this line.
            fileWriter.Write("uw: " + Units.SpecialConversions(mat.UnitWeight, _project.Units, newUnitsHelper, Unit.UnitType.UnitWeight, 3).ToString() + " ");

            if (mat.DefineSaturatedWeight == true)
            {
                // "uwbwt" is written only when a saturated weight is defined; otherwise the key is
                // left out entirely.
                fileWriter.Write("uwbwt: " + Units.SpecialConversions(mat.SaturatedWeight, _project.Units, newUnitsHelper, Unit.UnitType.UnitWeight, 3).ToString() + " ");
            }

            // The custom Hu type becomes 0. Every other type becomes 1.
            fileWriter.Write("hutype: " + (mat.huType == MaterialData.HuType.CUSTOM ? 0 : 1).ToString() + " ");

            //write strengths
            if (mat.StrengthType == MaterialStrengthType.MOHR_COULOMB)
            {
                // Each branch casts mat.Strength directly to the class for its type, so a strength
                // object of another class throws InvalidCastException here and the line is left
                // unfinished.
                var msns = (MohrCoulombStrength)mat.Strength;

                fileWriter.Write("c: " + Units.SpecialConversions(msns.GetStandardCohesion(), _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                    + "phi: " + msns.GetStandardPhi().ToString() + " ");
                // Tensile strength is written only when the strength's tensile flag is set, and
                // later branches follow the same rule.
                if (msns.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(msns.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");

                // Block-data flags are written as 1 or 0 from the cohesion and phi metadata.
                fileWriter.Write("use_block_c: " + (msns.Cohesion.metaData.UseBlockData() ? 1 : 0).ToString() + " ");
                fileWriter.Write("use_block_phi: " + (msns.Phi.metaData.UseBlockData() ? 1 : 0).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.UNDRAINED)
            {
                var ms = (UndrainedPhi0Strength)mat.Strength;
                // The cohesion type is written as the enum's raw integer here, whereas the
                // drained-undrained branch maps cohesion types through ConvertCohesionType
                // instead.
                fileWriter.Write("ctype: " + ((int)ms.cohesionType).ToString() + " ");

                fileWriter.Write("c: " + Units.SpecialConversions(ms.GetStandardCohesion(), _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
                // "dc" is written only for DEPTH or DATUM cohesion and "cdatum" only for DATUM.
                // Example: DEPTH cohesion with a cutoff writes c, dc and ccut, while CONSTANT
                // cohesion writes only c.
                if (ms.cohesionType == MaterialData.CohesionType.DEPTH || ms.cohesionType == MaterialData.CohesionType.DATUM)
                {
                    fileWriter.Write("dc: " + (Units.SpecialConversions(ms.CohesionChange, _project.Units, newUnitsHelper, Unit.UnitType.UnitStress, 3)).ToString() + " ");
                    if (ms.IsCutoff == true)
                        fileWriter.Write("ccut: " + Units.SpecialConversions(ms.Cutoff, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
                    if (ms.cohesionType == MaterialData.CohesionType.DATUM)
                        fileWriter.Write("cdatum: " + Units.SpecialConversions(ms.Datum, _project.Units, newUnitsHelper, Unit.UnitType.Distance, 3).ToString() + " ");
                }

                if (ms.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(ms.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");

                fileWriter.Write("use_block_c: " + (ms.Cohesion.metaData.UseBlockData() ? 1 : 0).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.INFINITE_STRENGTH)
            {
            }
            else if (mat.StrengthType == MaterialStrengthType.ANISOTROPIC_STRENGTH)
            {
                var ans = (AnisotropicStrength)mat.Strength;

                fileWriter.Write("c: " + Units.SpecialConversions(ans.Cohesion1, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                    + "phi: " + ans.Phi1.ToString() + " ");
                // The dip is formatted with ?., so a null Dip writes the "ang:" key followed by an
                // empty value.
                fileWriter.Write("c2: " + Units.SpecialConversions(ans.Cohesion2, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                    + "phi2: " + ans.Phi2.ToString() + " "
                    + "ang: " + ans.Dip?.ToString() + " ");

                if (ans.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(ans.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.SHEAR_NORMAL_FUNCTION)
            {
                // This type writes no strength keys of its own; the branch only looks up the
                // function's name, which is written as "name:" at the end of the line.
                var sns = (ShearNormalStrength)mat.Strength;
                name = String.Empty;
                try
                {
                    // First throws when no function has the selected UUID, and the catch then
                    // leaves the name empty, so the line gets no "name:" key.
                    ShearNormalStrengthFunction stf = _project.functionLibrary.ShearNormalFunctions.First(fn => fn.UUID == sns.SelectedFunctionID);
                    name = stf.Name;
                    if (String.IsNullOrWhiteSpace(name))
                    {
                        // _issues is keyed by category, so several unnamed functions leave one
                        // entry. The default name is "Shear-Normal " plus the function's library
                        // index (index 2 gives "Shear-Normal 2") and is stored back into the
                        // project's library, so later lookups see the same name.
                        _issues["Shear Normal functions"] = "Shear Normal functions with no name defined are not supported for Slide export. Function will be given a default name.";
                        name = "Shear-Normal " + _project.functionLibrary.ShearNormalFunctions.IndexOf(stf);
                        _project.functionLibrary.ShearNormalFunctions.First(fn => fn.UUID == sns.SelectedFunctionID).Name = name;
                    }
                }
                catch
                {
                    name = String.Empty;
                }
            }
            else if (mat.StrengthType == MaterialStrengthType.C_PHI_FUNCTION)
            {
                // The "as" cast reads the first entry of mat.Strengths; c and phi are converted
                // and written the same way as in the Mohr-Coulomb branch.
                var msns = mat.Strengths[0] as MohrCoulombStrength;

                fileWriter.Write("c: " + Units.SpecialConversions(msns.GetStandardCohesion(), _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                    + "phi: " + msns.GetStandardPhi().ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.GENERALIZED_HOEK_BROWN)
            {
                var msns = (GeneralizedHoekBrownStrength)mat.Strength;

                // The mb, s and a parameters are written unconverted; only sigc goes through the
                // unit conversion as a stress.
                fileWriter.Write("mb: " + msns.MbParameter.ToString() + " "
                                + "s: " + msns.SParameter.ToString() + " "
                                + "a: " + msns.AParameter.ToString() + " "
                                + "sigc: " + Units.SpecialConversions(msns.GetStandardUCS(), _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
                fileWriter.Write("use_block_ucs: " + (msns.IntactCompressiveStrength.metaData.UseBlockData() ? 1 : 0).ToString() + " ");
                if (msns.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(msns.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.VERTICAL_STRESS_RATIO)
            {
                var msns = (VerticalStressRatioStrength)mat.Strength;

                fileWriter.Write("tsratio: " + msns.VericalStressRatio.ToString() + " ");
                fileWriter.Write("tsmin: " + Units.SpecialConversions(msns.MinShear, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
                if (msns.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(msns.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
                // Maximum shear is written only when isMaxShear is set, alongside the optional
                // tensile value.
                if (msns.isMaxShear)
                    fileWriter.Write("mat_maxshear: " + Units.SpecialConversions(msns.MaxShear, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.BARTON_BANDIS)
            {
                var msns = (BartonBandisStrength)mat.Strength;

                // Only jcs is converted as a stress; jrc and phibase are written as stored.
                fileWriter.Write("jrc: " + msns.Jrc.ToString() + " "
                    + "jcs: " + Units.SpecialConversions(msns.Jcs, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                    + "phibase: " + msns.Phir.ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.POWER_CURVE)
            {
                var msns = (PowerCurveStrength)mat.Strength;

                fileWriter.Write("pca: " + msns.PC_a.ToString() + " "
                    + "pcb: " + msns.PC_b.ToString() + " "
                    + "pcc: " + msns.PC_c.ToString() + " "
                    + "pcd: " + msns.PC_d.ToString() + " "
                    + "wav: " + msns.Waviness.ToString() + " ");

                if (msns.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(msns.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.HYPERBOLIC)
            {
                var msns = (HyperbolicStrength)mat.Strength;

                fileWriter.Write("hypc: " + Units.SpecialConversions(msns.Cohesion, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                    + "hypphi: " + msns.Phi.ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.DISCRETE_FUNCTION)
            {
                var msns = mat.Strength as DiscreteFunctionStrength;
                int index = 0;
                // The written value is the function's zero-based position in
                // _lstNewDiscreteFunctions. Example: a match at the third entry writes
                // "discretefn: 2", and no match writes no "discretefn" key at all.
                foreach (DiscreteFunctionStrengthFunction df in _lstNewDiscreteFunctions)
                {
                    if (df.UUID == msns.SelectedFunctionID)
                    {
                        fileWriter.Write("discretefn: " + index.ToString() + " ");
                        break;
                    }
                    index++;
                }

                if (msns.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(msns.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.DRAINED_UNDRAINED)
            {
                var msns = (DrainedUndrainedStrength)mat.Strength;

                // Two layouts exist: "vd: 0" writes Cu, the c/Cu ratio and phi directly, and "vd:
                // 1" writes twelve positional values p1 to p12.
                if (!msns.isCohesionVariesWithDepth)
                {
                    fileWriter.Write("vd: 0 "
                        + "Cu: " + Units.SpecialConversions(msns.Cu, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                        + "cCu: " + msns.C_Cu_Ratio.ToString() + " "
                        + "dphi: " + msns.Phi.ToString() + " ");
                }
                else
                {
                    // p1 and p2 map the undrained and drained cohesion types through
                    // ConvertCohesionType rather than writing the enum values directly.
                    fileWriter.Write("vd: 1 "
                        + "p1: " + ConvertCohesionType(msns.undrainedStrength.cohesionType).ToString() + " "
                        + "p2: " + ConvertCohesionType(msns.drainedStrength.cohesionType).ToString() + " ");


                    // p5 and p6 are converted as stress per length, while p3, p4 and p8 are
                    // converted as stresses.
                    fileWriter.Write("p3: " + Units.SpecialConversions(msns.undrainedStrength.Cu, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                        + "p4: " + Units.SpecialConversions(msns.drainedStrength.CPrime, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                        + "p5: " + Units.SpecialConversions(msns.undrainedStrength.CuChange, _project.Units, newUnitsHelper, Unit.UnitType.StressPerLength, 3).ToString() + " ");

                    fileWriter.Write("p6: " + Units.SpecialConversions(msns.drainedStrength.CPrimeChange, _project.Units, newUnitsHelper, Unit.UnitType.StressPerLength, 3).ToString() + " "
                        + "p7: " + msns.drainedStrength.CPrimeCuRatio.ToString() + " "
                        + "p8: " + Units.SpecialConversions(msns.undrainedStrength.Cutoff, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");

                    // The cutoff flag is written as 1 or 0 via Convert.ToInt32, and the two datums
                    // are converted as distances.
                    fileWriter.Write("p9: " + Convert.ToInt32(msns.undrainedStrength.IsCutoff).ToString() + " "
                        + "p10: " + Units.SpecialConversions(msns.drainedStrength.Datum, _project.Units, newUnitsHelper, Unit.UnitType.Distance, 3).ToString() + " "
                        + "p11: " + Units.SpecialConversions(msns.undrainedStrength.Datum, _project.Units, newUnitsHelper, Unit.UnitType.Distance, 3).ToString() + " "
                        + "p12: " + msns.drainedStrength.Phi.ToString() + " ");
                }

                if (msns.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(msns.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.GENERALIZED_ANISOTROPIC)
            {
                GeneralizedAnisotropicStrength mgafns = (GeneralizedAnisotropicStrength)mat.Strength;

                GeneralizedAnisotropicStrengthFunction geaf = null;
                try
                {
                    // The function is looked up among the new generalized-anisotropic functions;
                    // First throws when nothing matches, and the catch leaves geaf null, so the
                    // name stays empty.
                    geaf = _lstNewGeneralizedAnisotropicFunctions.First(fn => fn.UUID == mgafns.SelectedFunctionID);
                }
                catch
                {
                    geaf = null;
                }

                name = geaf != null ? geaf.Name : String.Empty;

                // The function type is written as 2 for every material of this strength type.
                fileWriter.Write("gen_aniso_fn_type: " + 2.ToString() + " ");
            }
            else if (mat.StrengthType == MaterialStrengthType.SHANSEP)
            {
                SHANSEPStrength shnsfns = (SHANSEPStrength)mat.Strength;
                fileWriter.Write("shansepA: " + shnsfns.SHANSEP_a.ToString() + " "
                    + "shansepS: " + shnsfns.SHANSEP_s.ToString() + " "
                    + "shansepm: " + shnsfns.SHANSEP_m.ToString() + " ");
                // Both stress-history enums are written as their raw integers, and the
                // material-dependent flag as 1 or 0.
                fileWriter.Write("histype: " + ((int)shnsfns.stressHistoryType).ToString() + " "
                    + "shansepmd: " + (shnsfns.isMaterialDependentVerticalStress ? 1 : 0).ToString() + " ");
                fileWriter.Write("shansepht: " + ((int)shnsfns.stressHistoryTypeMethod).ToString() + " "
                    + "shansepcon: " + (shnsfns.Constant).ToString() + " ");

                if (shnsfns.isTensile)
                    fileWriter.Write("mat_tensile: " + Units.SpecialConversions(shnsfns.TensileStrength, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
                if (shnsfns.isMaxShear)
                    fileWriter.Write("mat_maxshear: " + Units.SpecialConversions(shnsfns.MaxShear, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }

            // The unsaturated phi-b and air-entry keys are written for every groundwater method
            // except Ru coefficient.
            if (_exportedWaterMethod != GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT)
            {
                fileWriter.Write("gw_phi_b: " + mat.UnsaturatedShearStrengthPhiB.ToString() + " "
                    + "gw_aev: " + Units.SpecialConversions(mat.UnsaturatedShearStrengthAirEntry, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " ");
            }

            // Rapid-drawdown keys appear only when advanced groundwater is on and its method is
            // rapid drawdown.
            if (_project.GWSetting.IsAdvancedGW && _project.GWSetting.AdvancedGWMethod == GroundwaterSettings.AdvancedGWOption.RAPID_DRAWDOWN_METHOD)
            {
                fileWriter.Write("rd_undrained: " + (mat.rddEnabled ? 1 : 0).ToString() + " ");


                // Each linear envelope writes its type code plus two values; the nonlinear
                // envelopes write only their type code here and get a function name below. An
                // envelope type not listed writes no "rd_type".
                switch (mat.rddEnvelopeType)
                {
                    case MaterialData.RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_LINEAR:
                        fileWriter.Write("rd_type: 0 ");
                        fileWriter.Write("rd_cr: " + Units.SpecialConversions(mat.rdd_CR, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                            + "rd_phir: " + mat.rdd_PhiR.ToString() + " ");
                        break;
                    case MaterialData.RapidDrawdownShearStrengthEnvelopeType.KC_LINEAR:
                        fileWriter.Write("rd_type: 1 ");
                        fileWriter.Write("rd_d: " + Units.SpecialConversions(mat.rdd_d, _project.Units, newUnitsHelper, Unit.UnitType.Stress, 3).ToString() + " "
                            + "rd_psi: " + mat.rdd_Psi.ToString() + " ");
                        break;
                    case MaterialData.RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_NONLINEAR:
                        fileWriter.Write("rd_type: 2 ");
                        break;
                    case MaterialData.RapidDrawdownShearStrengthEnvelopeType.KC_NONLINEAR:
                        fileWriter.Write("rd_type: 3 ");
                        break;
                }

                // The name is looked up by UUID in the project's shear-normal library and the
                // first match is used.
                if (mat.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_NONLINEAR || mat.rddEnvelopeType == MaterialData.RapidDrawdownShearStrengthEnvelopeType.KC_NONLINEAR)
                {
                    string rName = "";
                    foreach (ShearNormalStrengthFunction sf in _project.functionLibrary.ShearNormalFunctions)
                    {
                        if (sf.UUID == mat.rdd_ShearNormalFunctionID)
                        {
                            rName = sf.Name;
                            break;
                        }
                    }
                    // The name is wrapped in $ delimiters; when no function matches, the value is
                    // written as "$$".
                    fileWriter.Write("rd_shearfnname: $" + rName + "$ ");
                }
            }

            // "withru" carries the Ru value only under the Ru coefficient method; every other
            // method writes 0.
            if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT)
            {
                fileWriter.Write("withru: " + mat.RuValue.ToString() + " ");
            }
            else
            {
                fileWriter.Write("withru: 0 ");
            }


            // && binds tighter than ||. These keys are written for excess pore pressure, or for
            // rapid drawdown using the effective-stress method.
            if (_project.GWSetting.IsAdvancedGW && _project.GWSetting.AdvancedGWMethod == GroundwaterSettings.AdvancedGWOption.EXCESS_PORE_PRESSURE || 
                _project.GWSetting.IsAdvancedGW && _project.GWSetting.AdvancedGWMethod == GroundwaterSettings.AdvancedGWOption.RAPID_DRAWDOWN_METHOD
                && _project.GWSetting.RapidDrawdownMethod == GroundwaterSettings.RapidDrawdownMethodOption.EFFECTIVE_STRESS)
            {
                // The excess-pore-pressure weight flag is written as 1 or 0, and BBar is written
                // as stored.
                fileWriter.Write("stg2: " + (mat.UseMatWeightExcessPP ? 1 : 0).ToString() + " ");
                fileWriter.Write("bbar: " + mat.BBar.ToString() + " ");
            }

            fileWriter.Write("use_alternate_strength: " + (mat.DefineAlternateStrengthType ? 1 : 0).ToString() + " ");
            //but I need to know the index
            int indexAlt = 0;
            // indexAlt ends as the zero-based position of the first material whose ID equals
            // AlternateMaterialID, or as the list count when none does.
            foreach (MaterialData ams in _lstMaterialsToExport)
            {
                if (ams.ID == mat.AlternateMaterialID) break;
                indexAlt++;
            }
            // An empty alternate ID, or an ID that is not found, gives index 0. Example: with
            // three materials and no match the loop ends at 3, which equals the count and is reset
            // to 0.
            if (mat.AlternateMaterialID == "" || indexAlt == _lstMaterialsToExport.Count())
            {
                indexAlt = 0;
            }
            fileWriter.Write("alternate_mat_index: " + indexAlt.ToString() + " ");

            // The name is the last key and has no trailing space, so the line ends directly after
            // it.
            if (name != "")
            {
                fileWriter.Write("name: " + name);
            }


            // The newline is written explicitly because all earlier writes on this line use Write
            // rather than WriteLine.
            fileWriter.Write("\n");

            return true;
        }

        /// <summary>
        /// Maps a cohesion type to the integer code written for the drained-undrained p1 and p2
        /// keys: CONSTANT 0, DEPTH 1, DATUM 2, UNDRAINED 4, and any other value falls back to 1,
        /// the same code as DEPTH.
        /// </summary>
        private int ConvertCohesionType(MaterialData.CohesionType cohesionType)
        {
            switch (cohesionType)
            {
                case MaterialData.CohesionType.CONSTANT:
                    return 0;
                case MaterialData.CohesionType.DEPTH:
                    return 1;
                case MaterialData.CohesionType.DATUM:
                    return 2;
                case MaterialData.CohesionType.UNDRAINED:
                    return 4;
                default:
                    return 1;
            }
        }
    }
}
