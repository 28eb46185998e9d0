/*
 * Writes several sections of a plain-text compute file as tab-indented "key: value" lines:
 * multi-planar joint settings for two joint sets plus a basal plane, automatic tension crack
 * settings, and pore water pressure point sets. The two multi-planar writers read units 0, 1 and 2
 * of multiplanar_units, so that list needs at least three entries or the indexing throws. The
 * multi-planar and tension crack writers take their StreamWriter as a parameter.
 * write_pwp_point_sets instead uses the class's fw field and pwpPointSetNodes, and reads each
 * set's properties from the first project stage only.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;
using RFC.StageFactors;
using RFCInterpolation;
using System;
using System.IO;
using System.Linq;

namespace Slide3
{
    public partial class Slide3DComputeFileWriter
    {
        /// <summary>
        /// Writes the automatic variant. Each plane's material number comes from GetSoilNumber on
        /// the unit's name. All three max_persistence keys get the same value, because
        /// convert_persistence is called on the whole model rather than on a unit.
        /// </summary>
        private void WriteMultiPlanarSettings(StreamWriter fw, MultiPlanarModel data)
        {

            MultiPlanarUnit unit = data.multiplanar_units[0];
            string unit_name_ = unit_name(unit);
            fw.WriteLine("\tJ1_material: " + GetSoilNumber(unit_name_));
            fw.WriteLine("\tJ1_normal_x: " + unit.orientation.X);
            fw.WriteLine("\tJ1_normal_y: " + unit.orientation.Y);
            fw.WriteLine("\tJ1_normal_z: " + unit.orientation.Z);
            fw.WriteLine("\tJ1_max_persistence: " + convert_persistence(data));

            MultiPlanarUnit unit2 = data.multiplanar_units[1];
            string unit_name2_ = unit_name(unit2);
            fw.WriteLine("\tJ2_material: " + GetSoilNumber(unit_name2_));
            fw.WriteLine("\tJ2_normal_x: " + unit2.orientation.X);
            fw.WriteLine("\tJ2_normal_y: " + unit2.orientation.Y);
            fw.WriteLine("\tJ2_normal_z: " + unit2.orientation.Z);
            fw.WriteLine("\tJ2_max_persistence: " + convert_persistence(data));

            MultiPlanarUnit unit3 = data.multiplanar_units[2];
            string unit3_name_ = unit_name(unit3);
            // Only the basal plane carries an enabled flag, taken from is_checked. Its material
            // and normal are still written when the flag is off.
            fw.WriteLine("\tJ_basal_enabled: " + YesNoString(unit3.is_checked));
            fw.WriteLine("\tJ_basal_material: " + GetSoilNumber(unit3_name_));
            fw.WriteLine("\tJ_basal_normal_x: " + unit3.orientation.X);
            fw.WriteLine("\tJ_basal_normal_y: " + unit3.orientation.Y);
            fw.WriteLine("\tJ_basal_normal_z: " + unit3.orientation.Z);
            fw.WriteLine("\tJ_basal_max_persistence: " + convert_persistence(data));
            fw.WriteLine("");
        }

        /// <summary>
        /// Writes the same material and normal keys as WriteMultiPlanarSettings but no
        /// max_persistence keys. It adds an end point and a basal elevation instead.
        /// </summary>
        private void WriteMultiPlanarUserDefined(StreamWriter fw, MultiPlanarModel data)
        {
            // write the settings
            MultiPlanarUnit unit = data.multiplanar_units[0];
            string unit_name_ = unit_name(unit);
            fw.WriteLine("\tJ1_material: " + GetSoilNumber(unit_name_));
            fw.WriteLine("\tJ1_normal_x: " + unit.orientation.X);
            fw.WriteLine("\tJ1_normal_y: " + unit.orientation.Y);
            fw.WriteLine("\tJ1_normal_z: " + unit.orientation.Z);

            MultiPlanarUnit unit2 = data.multiplanar_units[1];
            string unit_name2_ = unit_name(unit2);
            fw.WriteLine("\tJ2_material: " + GetSoilNumber(unit_name2_));
            fw.WriteLine("\tJ2_normal_x: " + unit2.orientation.X);
            fw.WriteLine("\tJ2_normal_y: " + unit2.orientation.Y);
            fw.WriteLine("\tJ2_normal_z: " + unit2.orientation.Z);

            //basal fracture property
            MultiPlanarUnit unit3 = data.multiplanar_units[2];
            string unit3_name_ = unit_name(unit3);
            fw.WriteLine("\tJ_basal_enabled: " + YesNoString(unit3.is_checked));
            fw.WriteLine("\tJ_basal_material: " + GetSoilNumber(unit3_name_));
            fw.WriteLine("\tJ_basal_normal_x: " + unit3.orientation.X);
            fw.WriteLine("\tJ_basal_normal_y: " + unit3.orientation.Y);
            fw.WriteLine("\tJ_basal_normal_z: " + unit3.orientation.Z);

            // write persistence points
            fw.WriteLine("\tEndPoint_x: " + (data.end_point.X + project.GeomGraph.GlobalOffset.X));
            fw.WriteLine("\tEndPoint_y: " + (data.end_point.Y + project.GeomGraph.GlobalOffset.Y));
            fw.WriteLine("\tJ_basal_elevation: " + (data.basal_elevation.Z + project.GeomGraph.GlobalOffset.Z));
            fw.WriteLine("");
        }

        private void WriteAutomaticTensionCrackSettings(StreamWriter fw, TensionCrackData data)
        {
            // When automatic creation is off, only "enable: 0" is written and the rest of the
            // section is skipped.
            fw.WriteLine("\tenable: " + (data.CreateAutomatically ? "1" : "0"));
            if (data.CreateAutomatically)
            {
                // The type is the enum's integer value. Exactly one fill key follows for each of
                // the three handled water level types, and any other value writes no fill key.
                fw.WriteLine("\ttype: " + ((int)data.WaterLevelType).ToString());
                switch (data.WaterLevelType)
                {
                    case TensionCrackData.TensionCrackWaterLevel.PERCENT_FILLED:
                        fw.WriteLine("\tfill_pct: " + data.PercentFilled.ToString());
                        break;
                    case TensionCrackData.TensionCrackWaterLevel.FILLED_TO_DEPTH:
                        fw.WriteLine("\tfill_depth: " + data.Depth.ToString());
                        break;
                    case TensionCrackData.TensionCrackWaterLevel.FILLED_BELOW_ELEVATION:
                        fw.WriteLine("\tfill_elev: " + data.Elevation.ToString());
                        break;
                }
                // The tolerance angle and minimum sliding angle are written whatever the water
                // level type.
                fw.WriteLine("\tangle: " + data.ToleranceAngle.ToString());
                fw.WriteLine("\tmin_angle_sliding: " + data.MinSlidingAngle.ToString());
            }

        }

        private void write_pwp_point_sets()
        {
            fw.WriteLine("pwp point sets:");
            // The set count is written first so the reader knows how many "set:" blocks follow.
            fw.WriteLine("\tnumsets: " + pwpPointSetNodes.Count());
            for (int i = 0; i < pwpPointSetNodes.Count(); i++)
            {
                // Each node's property for the first stage must be a PWPPointSetData, since the
                // `as` cast gives null otherwise and the next line dereferences it.
                PWPPointSetData pwpPointSetData = pwpPointSetNodes[i].AppliedProperties[project.Stages.First()] as PWPPointSetData;
                int interp = 0;
                if (pwpPointSetData.Is3D)
                {
                    // The interpolation enum's integer value indexes a mapping table, with
                    // separate tables for 3D and 2D sets, to get the code the engine expects.
                    interp = map_interpolation3D_to_engine[(int)pwpPointSetData.InterpolationMethod];
                }
                else
                {
                    interp = map_interpolation2D_to_engine[(int)pwpPointSetData.InterpolationMethod];
                }
                // Set and point numbers are written 1-based, while the loops are 0-based.
                fw.WriteLine("\t\tset: " + (i + 1));
                fw.WriteLine("\t\t\tdim: " + (pwpPointSetData.Is3D ? 1 : 0));
                fw.WriteLine("\t\t\tinterp: " + interp);
                fw.WriteLine("\t\t\ttype: " + pwpPointSetData.Type);
                fw.WriteLine("\t\t\tnumpts: " + pwpPointSetData.points.Count());
                // A 2D set writes two coordinates per point: x and a second one chosen by the
                // set's plane.
                if (!pwpPointSetData.Is3D)
                {
                    //2D plane - type xz (0) or yz (1)
                    bool is_xz = (pwpPointSetData.Plane2D_type == Plane2DType.XZ);
                    for (int j = 0; j < pwpPointSetData.points.Count; j++)
                    {
                        // For an XZ plane, the point (3, 7, 2) with value 5 at index 0 becomes "1
                        // x: 3 z: 2 v: 5". A YZ plane would write "y: 7" instead.
                        string s = string.Format("\t\t\t\t{0} x: {1} {2}: {3} v: {4}",
                            j + 1, pwpPointSetData.points[j].X,
                            is_xz ? "z" : "y",
                            is_xz ? pwpPointSetData.points[j].Z : pwpPointSetData.points[j].Y,
                            (pwpPointSetData.points[j].CommonValue));
                        fw.WriteLine(s);
                    }
                }
                else
                {
                    for (int j = 0; j < pwpPointSetData.points.Count; j++)
                    {
                        // 3D points write all three coordinates, and this format has two spaces
                        // before "v:".
                        string s = string.Format("\t\t\t\t{0} x: {1} y: {2} z: {3}  v: {4}",
                            j+1, pwpPointSetData.points[j].X, pwpPointSetData.points[j].Y, pwpPointSetData.points[j].Z, (pwpPointSetData.points[j].CommonValue));
                        fw.WriteLine(s);
                    }
                }
            }
            // A blank line closes the pwp point sets section.
            fw.WriteLine();
        }
    }
}
