/*
 * Turns a dip and dip direction into a signed apparent dip on a cutting plane. It also checks the
 * installed version read from the registry against the version the export needs, and collects
 * per-property section contours and boundary vertices for a stage. GetApparentDipOnPlane builds
 * direction vectors and hands them to GetApparentDip. CheckSlide2InstalledVersion reads the
 * version through GetSlide2InstalledVersion and records any mismatch in _issues.
 * PropertyBoundariesCollector is built once from node contours and the scenario's material region
 * contours, then queried per stage; the remaining members are enums for exported settings.
 */
using devDept.Geometry;
using Microsoft.Win32;
using RFC;
using RFC.BlockModel;
using Slide3;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Vector2D = devDept.Geometry.Vector2D;

namespace Slide3
{
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        /// <summary>
        /// Angles arrive in degrees and are converted to radians before LinearDirection.toVector
        /// builds the vectors; the value returned by GetApparentDip is in degrees, from -180 to
        /// 180.
        /// </summary>
        private double GetApparentDipOnPlane(double dip, double dipdir, double cutDip, double cutDipDir)
        {
            double a1 = dipdir * Math.PI / 180;
            // The second angle is the dip minus 90 degrees, so a dip of 30 is passed as -60
            // degrees.
            double a2 = (dip - 90) * Math.PI / 180;
            Vector3D p = LinearDirection.toVector(a1, a2);

            double b1 = cutDip * Math.PI / 180;
            double b2 = (cutDip - 90) * Math.PI / 180;
            double bdir = cutDipDir * Math.PI / 180;
            // Both cut-plane vectors share the cut dip direction, and their second angles differ
            // by exactly 90 degrees: for a cut dip of 40 they use -50 and 40 degrees.
            Vector3D bline_plus = LinearDirection.toVector(bdir, b2);
            Vector3D bline = LinearDirection.toVector(bdir, b1);

            // Calculate normal 
            Vector3D planeNormal = Vector3D.Cross(bline_plus, bline);

            // The reversed bline is the reference axis whose side decides the sign of the result
            // in GetApparentDip.
            Vector3D newZAxis = new Vector3D(-bline.X, -bline.Y, -bline.Z);

            // Argument order matters: p and bline_plus give the cross product that is measured,
            // newZAxis decides its sign and planeNormal gives the angle.
            return GetApparentDip(p, bline_plus, newZAxis, planeNormal);
        }

        /// <summary>
        /// Normalizes the cross product of z1 and z2 and returns its angle to x2 in degrees (0 to
        /// 180), negated when its dot product with y2 is negative. Example: a dot product of 0.5
        /// with x2 gives 60, returned as -60 if the dot product with y2 is below zero.
        /// </summary>
        private double GetApparentDip(Vector3D z1, Vector3D z2, Vector3D y2, Vector3D x2) //LCC normals projected on new axis             
        {
            if (z1 == z2)
                return 0;
            Vector3D i1 = Vector3D.Cross(z1, z2);
            if (i1.Length == 0)
                return 0;
            i1.Normalize();

            double dotProduct = Vector3D.Dot(i1, y2);
            double angle_rads = Math.Acos(dotProduct);
            bool bOpposite;
            // An angle above 90 degrees means a negative dot product, so the cross direction lies
            // on the far side of y2.
            if (Math.PI / 2 - angle_rads < 0)
            {
                bOpposite = true;
            }
            else
            {
                bOpposite = false;
            }

            dotProduct = Vector3D.Dot(i1, x2);
            // Values just past ±1 would make Math.Acos return NaN; clamping keeps shear within 0
            // to 180 degrees.
            if (dotProduct > 1)
                dotProduct = 1;
            else if (dotProduct < -1)
                dotProduct = -1;
            double shear = Math.Acos(dotProduct) * 180 / Math.PI;

            double normal;

            if (bOpposite == true)
            {
                normal = -shear;
            }
            else
                normal = shear;

            return normal;
        }

        /// <summary>
        /// Reads the Version value from the 64-bit LocalMachine view and parses it as a double.
        /// Returns false when the key, subkey or value is missing or the text does not parse, with
        /// version_num left at 0.
        /// </summary>
        private bool GetSlide2InstalledVersion(out double version_num)
        {
            version_num = 0;
            RegistryKey reg1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            if (reg1 == null)
                return false;
            RegistryKey reg2 = reg1.OpenSubKey(@"SOFTWARE\Dallatix\Slide 9.0");
            if (reg2 == null)
                return false;
            object path_value = reg2.GetValue("Version");
            if (path_value == null)
                return false;
            if (double.TryParse(path_value.ToString(), out version_num) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Returns at once for a found version of 9.033 or higher, such as 9.1; a found 9.02 adds
        /// the update message to _issues, and a missing installation adds the not-installed
        /// message.
        /// </summary>
        private void CheckSlide2InstalledVersion()
        {
            double installed_version = 0;
            bool bFound = GetSlide2InstalledVersion(out installed_version);
            double required_version = 9.033;
            if (installed_version >= required_version && bFound)
                return; // ok
            string message;
            if (bFound)
                message = "You have Slide2, version " + installed_version + ", but the exported file requires version " + required_version + " - consider updating.";
            else
                message = "The exported Slide2 file requires version " + required_version + ", which does not appear to be installed on your machine.";
            _issues.Add("Version incompatible", message);

            // The message box appears only when a version was found, is below 9.033, and the
            // active block model strength function contains blocks.
            if (bFound && _project.GetActiveBlockModelStrengthFunction() != null
                && _project.GetActiveBlockModelStrengthFunction().ContainsBlocks
                && installed_version < 9.033)
            {
                MessageBox.Show(
                    "The exported Slide2 file contains a block model which requires version " + (9.033).ToString()
                    + " to be installed. Please consider updating in order to view the block model in Slide2.",
                    "Block Model Incompatible");
            }
        }

        /// <summary>
        /// Pairs geometry node contours with the scenario's material region contours so per-stage
        /// lookups can merge both by property without changing either source.
        /// </summary>
        private class PropertyBoundariesCollector
        {
            private readonly IReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>> _gnContours;
            private readonly IReadOnlyDictionary<PropertyData, List<PolygonWithHoles>> _propertyContours;

            public PropertyBoundariesCollector(IReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>> gnContours, SlideSectionPlaneNodeData scenario)
            {
                _gnContours = gnContours;
                // The scenario's contours are computed once here, and every later stage query
                // reuses the same dictionary.
                _propertyContours = new ReadOnlyDictionary<PropertyData, List<PolygonWithHoles>>(scenario.MaterialRegionContoursInWorldSpace());
            }

            public IDictionary<PropertyData, List<PolygonWithHoles>> GetContours(Stage stage)
            {
                // Only nodes with these roles contribute to GetContours; CollectBounariesVertices
                // below draws on every node.
                var volumeRoles = new List<string> {"Geology", CAD3DGraph.CONSTRUCTION_ROLE, CAD3DGraph.EXCAVATION_ROLE };
                IDictionary<GeometryNode, List<PolygonWithHoles>> volumeEntities = PlanarSectionSlideExporter.CollectGeometriesByRoles(_gnContours, volumeRoles);

                // Properties that are block model materials are left out of the merged contours.
                var excludedMaterialTypes = new HashSet<MaterialStrengthType> { MaterialStrengthType.BLOCK_MODEL };

                var filteredProperties = FilterVolumeEntitiesByMaterialType(volumeEntities, stage, excludedMaterialTypes);
                // Every list is copied so the AddRange calls below extend the copies and never the
                // lists held in _propertyContours, which the read-only wrapper does not protect.
                Dictionary<PropertyData, List<PolygonWithHoles>> concatenatedPropertyContours =
                    _propertyContours.Select(dict => dict).ToDictionary(pair => pair.Key, pair => new List<PolygonWithHoles>(pair.Value));

                // If two nodes map to the same property, the second node's contours are appended
                // to the list added for the first, which is a copy of the node's list.
                foreach ((PropertyData key, var value) in filteredProperties)
                {
                    // A property already present in the scenario contours keeps its scenario
                    // polygons first, with node polygons appended after them.
                    if (concatenatedPropertyContours.ContainsKey(key))
                        concatenatedPropertyContours[key].AddRange(value);
                    else
                        concatenatedPropertyContours.Add(key, new List<PolygonWithHoles>(value));
                }
                // Nodes with no property for this stage contribute nothing to the result.
                return concatenatedPropertyContours;
            }

            /// <summary>
            /// Gathers boundary points from both node contours and scenario contours and adds each
            /// one to a UniqueVertexDictionary built with epsilon, 1e-5 by default.
            /// </summary>
            public UniqueVertexDictionary CollectBounariesVertices(Stage stage, double epsilon = 1e-5)
            {
                // Unlike GetContours, this grouping applies no role or material filter; any node
                // with a property for the stage is kept.
                Dictionary<PropertyData, List<PolygonWithHoles>> GetPorpertyContoursFromGeometryNodes(IReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>> gnContours)
                {
                    Dictionary<PropertyData, List<PolygonWithHoles>> propContours = new Dictionary<PropertyData, List<PolygonWithHoles>>();
                    foreach (KeyValuePair<GeometryNode, List<PolygonWithHoles>> kvp in gnContours)
                    {
                        // Contours of all nodes with the same property are gathered into one list
                        // for that property.
                        if (kvp.Key.AppliedProperties.TryGetValue(stage, out var property))
                        {
                            if (!propContours.ContainsKey(property))
                                propContours.Add(property, new List<PolygonWithHoles>());
                            propContours[property].AddRange(kvp.Value);
                        }
                    }

                    return propContours;
                }
                // Boundaries from node contours come first, then those of the scenario contours;
                // both pass through CollectBoundaries.
                var boundaries = CollectBoundaries(GetPorpertyContoursFromGeometryNodes(_gnContours));
                boundaries.AddRange(CollectBoundaries(_propertyContours));
                var uniquePts = new UniqueVertexDictionary(epsilon);
                foreach (var pts in boundaries)
                {
                    foreach (var pt in pts)
                    {
                        uniquePts.Add(pt);
                    }
                }
                return uniquePts;
            }

            /// <summary>
            /// Returns a lazy sequence: the predicate and projection run only while GetContours
            /// enumerates it, using the stage captured here.
            /// </summary>
            private static IEnumerable<(PropertyData Property, List<PolygonWithHoles> Contours)> FilterVolumeEntitiesByMaterialType(
                IDictionary<GeometryNode, List<PolygonWithHoles>> volumeEntities,
                Stage stage,
                HashSet<MaterialStrengthType> excludedMaterialTypes
                )
            {
                return volumeEntities
                    .Where(pair =>
                    {
                        var maybeMaterial = GetMaterial(pair.Key);
                        // Nodes without a property for the stage are dropped; nodes whose property
                        // is not MaterialData pass, since IsExcluded treats null as not excluded.
                        return pair.Key.AppliedProperties.TryGetValue(stage, out _) && !IsExcluded(maybeMaterial);
                    })
                    .Select(pair =>
                    {
                        // A node without a property for this stage is removed by the filter, so
                        // this indexer always finds one.
                        var property = pair.Key.AppliedProperties[stage];
                        return (property, pair.Value);
                    });

                MaterialData GetMaterial(GeometryNode node)
                {
                    if (!node.AppliedProperties.TryGetValue(stage, out var property))
                        return null;
                    // A property that is not MaterialData yields null here.
                    return property as MaterialData;
                }

                bool IsExcluded(MaterialData mat)
                {
                    if (mat == null)
                        return false;
                    return excludedMaterialTypes.Contains(mat.StrengthType);
                }
            }
        }

        /// <summary>
        /// Only MaterialData properties count, matched by ID against _lstMaterialsToExport, so a
        /// different instance with the same ID also counts as exported.
        /// </summary>
        bool IsExportedMaterial(PropertyData property)
        {
            MaterialData mat = property as MaterialData;
            if (mat == null)
                return false;

            return _lstMaterialsToExport.Exists(m => m.ID == mat.ID);
        }

        /// <summary>
        /// Implicit values follow declaration order from 0, so None is 0 and General is 3.
        /// </summary>
        private enum GeneralizedAnisotropicFunctionConversionResults
        {
            None,
            Linear,
            ModifiedSnowden,
            General
        }

        /// <summary>
        /// Each of these enums numbers its members from 0 in declaration order, so SL2_CIRCULAR is
        /// 0 and SL2_USERDEFINED is 2.
        /// </summary>
        public enum Slide2SearchMethodType { SL2_CIRCULAR, SL2_NONCIRCULAR, SL2_USERDEFINED };
        public enum Slide2CircularSearchTypes { SL2_CIRC_GRID, SL2_CIRC_SLOPE, SL2_CIRC_AUTO_REFINED };
        /// <summary>
        /// The Description attributes hold display text for each member and leave the numeric
        /// values unchanged, which run from 0 for the block search to 6 for particle swarm.
        /// </summary>
        public enum Slide2NonCircularSearchTypes { 
            [System.ComponentModel.Description("Block Search")]
            SL2_NONCIRC_BLOCK,
            [System.ComponentModel.Description("Path Search")]
            SL2_NONCIRC_PATH, 
            [System.ComponentModel.Description("GWM Search")]
            SL2_NONCIRC_GWM, 
            [System.ComponentModel.Description("Simulated Annealing")]
            SL2_NONCIRC_SIMULATED_ANNEALING,
            [System.ComponentModel.Description("Non-Circular Auto Refine Search")]
            SL2_NONCIRC_AUTO_REFINED, 
            [System.ComponentModel.Description("Cuckoo")]
            SL2_NONCIRC_CUCKOO ,
            [System.ComponentModel.Description("Particle Swarm")]
            SL2_NONCIRC_PSO
        };

        #region Nested type: eSlide2AppliedFactors

        /// <summary>
        /// FACTORS_NONE is 0 and FACTORS_PARTIAL is 3 by declaration order.
        /// </summary>
        private enum eSlide2AppliedFactors
        {
            FACTORS_NONE,
            FACTORS_DESIGN,
            FACTORS_MANUFACTURER,
            FACTORS_PARTIAL
        }

        #endregion

        #region Nested type: eSlide2SupportTypes

        private enum eSlide2SupportTypes
        {
            SL_VERSION3ANCHOR,
            SL_ENDANCHORED,
            SL_GROUTEDTIEBACK,
            SL_SOILNAIL,
            SL_GEOGRID,
            SL_FRICTION_ANCHOR,
            SL_MICRO_PILE,
            SL_RSPILE,
            SL_LAUNCHED_SOIL_NAIL,
            SL_USER_DEF_SUPPORT,
            SL_RET_WALL_EFW,
            SL_HELICAL_ANCHOR,
            /// <summary>
            /// With twelve members before it, SL_NUMANCHORTYPES takes the value 12.
            /// </summary>
            SL_NUMANCHORTYPES
        } ;

        #endregion

        #region eSlide2 enums

        /// <summary>
        /// Member values follow declaration order, including the two members sharing one line, so
        /// inserting or moving a member shifts every later value.
        /// </summary>
        private enum eSlide2MaterialProps
        {
            PVAR_MAT_COHESION1, 
            PVAR_MAT_PHI1, 
            PVAR_MAT_UNIT_WEIGHT, 
            PVAR_MAT_SATUR_UNIT_WEIGHT, 
            PVAR_MAT_ANI_COH2, 
            PVAR_MAT_ANI_PHI2, 
            PVAR_MAT_ANI_ANGLE,
            PVAR_MAT_HB_UCS_INTACT, 
            PVAR_MAT_HB_S, 
            PVAR_MAT_HB_MB_M, 
            PVAR_MAT_HB_A, PVAR_MAT_VERT_STRESS_RATIO, 
            PVAR_MAT_BARTON_JRC, 
            PVAR_MAT_BARTON_JCS, 
            PVAR_MAT_BARTON_PHIB, 
            PVAR_MAT_PCURVE_A, 
            PVAR_MAT_PCURVE_B,
            PVAR_MAT_PCURVE_C, 
            PVAR_MAT_PCURVE_WAVINESS, 
            PVAR_MAT_HYPER_COH, 
            PVAR_MAT_HYPER_PHI, 
            PVAR_MAT_GW_PHI_B, 
            PVAR_MAT_HU, 
            PVAR_MAT_RU,
            PVAR_MAT_COHESION_CHANGE, 
            PVAR_MAT_PCURVE_D, 
            PVAR_MAT_GHB_GSI, 
            PVAR_MAT_GHB_MI, 
            PVAR_MAT_GHB_D, 
            PVAR_MAT_B_BAR, 
            PVAR_MAT_GW_AEV, 
            PVAR_MAT_DU_CU,
            PVAR_MAT_DU_DELTA_CU, 
            PVAR_MAT_DU_C, 
            PVAR_MAT_DU_DELTA_C, 
            PVAR_MAT_DU_C_CU_RATIO, 
            PVAR_MAT_DU_PHI,
            PVAR_MAT_SNOWDEN_A,
            PVAR_MAT_SNOWDEN_B, 
            PVAR_MAT_VERT_STRESS_MIN,
            PVAR_MAT_RD_CR, 
            PVAR_MAT_RD_PHIR, 
            PVAR_MAT_RD_D, 
            PVAR_MAT_RD_PSI,
            PVAR_MAT_SHANSEP_M, 
            PVAR_MAT_SHANSEP_S, 
            PVAR_MAT_SHANSEP_A, 
            PVAR_MAT_SHEAR_SF, 
            /// <summary>
            /// Its implicit value, 48, equals the number of members declared before it.
            /// </summary>
            PVAR__TOTAL_MAT_VARS
        } ;
       
        /// <summary>
        /// Values are 0, 1 and 2 in declaration order.
        /// </summary>
        public enum eSlide2GAInputType
        {
            SL_GEN_ANISO_ANGLE_RANGE_INPUT_TYPE,        // Low, high angles
            SL_GEN_ANISO_ANGLE_OR_SURFACE_A_B_INPUT_TYPE,   // Center, opening angle for 2D.  3D input is dip, dir, opening angle, or alpha, beta (a1, a2, b1, b2)
            SL_GEN_ANISO_3D_INPUT_TYPE      // Dip dir, dip, surface A, B
        };

        private enum eSlide2GA3DHandling
        {
            SL_GEN_ANISO_CONSIDER_3D_ANISOTROPY,        // Consider 3D ( 0 ) 
            SL_GEN_ANISO_CONSIDER_APPARENT_DIP        // Consider apparent dip ( 1 )
        };

        // Not truly part of gen aniso, but added for 3D as input method (dip, dipdir or surface a, b)
        private enum eSlide2GADefn3D
        {
            /// <summary>
            /// This member is 0 and the surface definition below it is 1.
            /// </summary>
            SL_GEN_ANISO_ANISOTROPY_DEFINITION_DIP_DIP_DIRECTION_3D,
            SL_GEN_ANISO_ANISOTROPY_DEFINITION_SURFACE_3D
        };


        #endregion

    }
}
