/*
 * Supplies a datum dependency whose items describe how peak and residual cohesion vary away from a
 * datum. There is a datum type and a datum position, and then, for each of peak and residual, a
 * starting value, a rate of change, a cutoff flag and a cutoff value. restoreDefault builds these
 * ten items with unit labels taken from the current Units. ConvertToUnit later finds the same
 * items by name fragment and rewrites both label and value for a new unit system, so the name text
 * in the two methods must stay in step.
 */
using RFC;
using System;
using System.Collections.ObjectModel;

namespace Slide3
{
    public class CohesionDatumDependency : DatumDependency
    {
        /// <summary>
        /// Only sets the name and an empty list; ConvertToUnit and toXML see no items until
        /// restoreDefault has filled it.
        /// </summary>
        public CohesionDatumDependency()
        {
            Name = "Cohesion";
            ItemList = new ObservableCollection<DatumDependencyItem>();
        }
        public override void restoreDefault(Units units)
        {
            // Recreates the list if a caller assigned null, then clears it so a second call never
            // appends another set of ten items.
            if (ItemList == null) { ItemList = new ObservableCollection<DatumDependencyItem>(); }
            ItemList.Clear();
            String lengthU = units.length(Units.LabelLength.SHORT);
            String joint_stiffnessU = units.joint_stiffness(Units.LabelLength.SHORT);
            String pressureU = units.pressure(Units.LabelLength.SHORT);
            
            // Peak and residual start equal. With UseLargeDefaults the base value is 10.5,
            // otherwise 0.0105, a factor of 1000 apart, and each is passed to
            // units.convert_pressure with 4 as its last argument.
            double peakDatum, residualDatum;
            if (units.UseLargeDefaults)
            {
                peakDatum = units.convert_pressure(10.5, 4);
                residualDatum = units.convert_pressure(10.5, 4);
            }
            else
            {
                peakDatum = units.convert_pressure(0.0105, 4);
                residualDatum = units.convert_pressure(0.0105, 4);
            }

            // Change items carry the joint stiffness label while datum and cutoff values carry the
            // pressure label, matching the MODULUS and PRESSURE types used in ConvertToUnit. The
            // zeros are stored as boxed ints and become doubles only after a conversion.
            ItemList.Add(new DatumDependencyItem("Datum Type", DepthRadial.Depth));
            ItemList.Add(new DatumDependencyItem("Datum (" + lengthU + ")", 0));
            ItemList.Add(new DatumDependencyItem("Peak Cohesion Datum (" + pressureU + ")", peakDatum));
            ItemList.Add(new DatumDependencyItem("Peak Change (" + joint_stiffnessU + ")", 0));
            ItemList.Add(new DatumDependencyItem("Peak Cutoff ?", false));
            ItemList.Add(new DatumDependencyItem("Peak Cutoff Value (" + pressureU + ")", 0));
            ItemList.Add(new DatumDependencyItem("Residual Cohesion Datum (" + pressureU + ")", residualDatum));
            ItemList.Add(new DatumDependencyItem("Residual Change (" + joint_stiffnessU + ")", 0));
            ItemList.Add(new DatumDependencyItem("Residual Cutoff ?", false));
            ItemList.Add(new DatumDependencyItem("Residual Cutoff Value (" + pressureU + ")", 0));
            // base.restoreDefault is not called, so Name, tempZ and inuse keep whatever values
            // they had.
            tempX = 0;
            tempY = 0;
        }
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            
            foreach (DatumDependencyItem item in ItemList)
            {
                if (item.Name.StartsWith("Datum ("))
                {
                    String lengthU = newUnit.length(Units.LabelLength.SHORT);
                    item.Name = "Datum (" + lengthU + ")";
                    item.Data =Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.LENGTH, 3);
                }
                else if (item.Name.Contains("Peak Change ("))
                {
                    String joint_stiffnessU = newUnit.joint_stiffness(Units.LabelLength.SHORT);
                    item.Name = "Peak Change (" + joint_stiffnessU + ")";
                    // Rates of change convert as MODULUS, in line with the joint stiffness label
                    // they carry.
                    item.Data =Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.MODULUS, 3);
                }
                else if (item.Name.Contains("Residual Change ("))
                {
                    String joint_stiffnessU = newUnit.joint_stiffness(Units.LabelLength.SHORT);
                    item.Name = "Residual Change (" + joint_stiffnessU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.MODULUS, 3);
                }
                else if (item.Name.Contains("Peak Cutoff Value ("))
                {
                    String pressureU = newUnit.pressure(Units.LabelLength.SHORT);
                    item.Name = "Peak Cutoff Value (" + pressureU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
                }
                else if (item.Name.Contains("Residual Cutoff Value ("))
                {
                    String pressureU = newUnit.pressure(Units.LabelLength.SHORT);
                    item.Name = "Residual Cutoff Value (" + pressureU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
                }
                else if (item.Name.Contains("Peak Cohesion Datum ("))
                {
                    String pressureU = newUnit.pressure(Units.LabelLength.SHORT);
                    item.Name = "Peak Cohesion Datum (" + pressureU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
                }
                else if (item.Name.Contains("Residual Cohesion Datum ("))
                {
                    String pressureU = newUnit.pressure(Units.LabelLength.SHORT);
                    item.Name = "Residual Cohesion Datum (" + pressureU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
                }
            }
        }
        
    }
}
