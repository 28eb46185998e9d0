/*
 * Supplies the Young's modulus datum dependency as six items: a datum type, a datum position, a
 * starting modulus, its rate of change, a cutoff flag and a cutoff value. restoreDefault builds
 * these items with unit labels from the current Units. ConvertToUnit matches the same name
 * fragments to relabel and convert them, so the name text in both methods must stay aligned.
 */
using RFC;
using System;
using System.Collections.ObjectModel;

namespace Slide3
{
    public class YoungsModulusDatumDependency : DatumDependency
    {
        /// <summary>
        /// This class's own private initializeLists runs after the base constructor's, setting the
        /// name and replacing the list with a fresh empty one.
        /// </summary>
        public YoungsModulusDatumDependency()
        {
            initializeLists();
        }
        private void initializeLists()
        {
            Name = "Youngs Modulus";
            ItemList = new ObservableCollection<DatumDependencyItem>();
        }
        public override void restoreDefault(Units units)
        {
            // Clearing first means that calling this twice still leaves exactly six items.
            if (ItemList == null) { ItemList = new ObservableCollection<DatumDependencyItem>(); }
            ItemList.Clear();

            String lengthU = units.length(Units.LabelLength.SHORT);
            String joint_stiffnessU = units.joint_stiffness(Units.LabelLength.SHORT);
            String pressureU = units.pressure(Units.LabelLength.SHORT);

            double youngsDatum;

            // The base value is 20000 with UseLargeDefaults and 20 otherwise, a factor of 1000
            // apart, each passed to units.convert_pressure with 4 as its last argument.
            if (units.UseLargeDefaults)
                youngsDatum = units.convert_pressure(20 * 1000, 4);
            else
                youngsDatum = units.convert_pressure(20, 4);

            ItemList.Add(new DatumDependencyItem("Datum Type", DepthRadial.Depth));
            ItemList.Add(new DatumDependencyItem("Datum (" + lengthU + ")", 0));
            ItemList.Add(new DatumDependencyItem("Young's Modulus Datum (" + pressureU + ")", youngsDatum));
            // The rate item takes the joint stiffness label while the datum and cutoff values take
            // the pressure label, matching the MODULUS and PRESSURE types used in conversion.
            ItemList.Add(new DatumDependencyItem("Change (" + joint_stiffnessU + ")", 0));
            ItemList.Add(new DatumDependencyItem("Cutoff?", false));
            ItemList.Add(new DatumDependencyItem("Cutoff Value (" + pressureU + ")", 0));
            tempX = 0;
            tempY = 0;
        }
        /// <summary>
        /// Each matched item is renamed with the new unit label and its value converted, rounded to
        /// 3 places; unmatched items such as "Cutoff?" keep their value.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            foreach (DatumDependencyItem item in ItemList)
            {
                // StartsWith keeps "Young's Modulus Datum (" from matching the length branch.
                if (item.Name.StartsWith("Datum ("))
                {
                    String lengthU = newUnit.length(Units.LabelLength.SHORT);
                    item.Name = "Datum (" + lengthU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.LENGTH, 3);
                }
                else if (item.Name.Contains("Change ("))
                {
                    // No other item name contains "Change (", so only the rate item converts as
                    // MODULUS, even though this branch is tested before the modulus datum branch.
                    String joint_stiffnessU = newUnit.joint_stiffness(Units.LabelLength.SHORT);
                    item.Name = "Change (" + joint_stiffnessU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.MODULUS, 3);
                }
                else if (item.Name.Contains("Cutoff Value ("))
                {
                    String pressureU = newUnit.pressure(Units.LabelLength.SHORT);
                    item.Name = "Cutoff Value (" + pressureU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
                }
                else if (item.Name.Contains("Young's Modulus Datum ("))
                {
                    String pressureU = newUnit.pressure(Units.LabelLength.SHORT);
                    item.Name = "Young's Modulus Datum (" + pressureU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
                }

            }
        }
        
    }
}
