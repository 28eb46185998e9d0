/*
 * Supplies the friction angle datum dependency as ten items: a datum type and position, plus for
 * peak and residual a starting angle, a rate of change, a cutoff flag and a cutoff value. Only the
 * datum position carries a unit in its name, and it is the only item ConvertToUnit changes.
 */
using RFC;
using System;
using System.Collections.ObjectModel;

namespace Slide3
{
    public class FrictionAngleDatumDependency : DatumDependency
    {
        public FrictionAngleDatumDependency()
        {
            Name = "Friction Angle";
            ItemList = new ObservableCollection<DatumDependencyItem>();
        }
        public override void restoreDefault(Units units)
        {
            // Clearing first stops repeated calls from adding a second set. Angles default to 35
            // and the rest to zero or false whatever the unit system.
            if (ItemList == null) { ItemList = new ObservableCollection<DatumDependencyItem>(); }
            ItemList.Clear();
            String lengthU = units.length(Units.LabelLength.SHORT);

            ItemList.Add(new DatumDependencyItem("Datum Type", DepthRadial.Depth));
            ItemList.Add(new DatumDependencyItem("Datum (" + lengthU + ")", 0));
            ItemList.Add(new DatumDependencyItem("Peak Friction Angle Datum", 35));
            ItemList.Add(new DatumDependencyItem("Peak Change ", 0));
            ItemList.Add(new DatumDependencyItem("Peak Cutoff ?", false));
            ItemList.Add(new DatumDependencyItem("Peak Cutoff Value ", 0));
            ItemList.Add(new DatumDependencyItem("Residual Friction Angle Datum (°)", 35));
            ItemList.Add(new DatumDependencyItem("Residual Change ", 0));
            ItemList.Add(new DatumDependencyItem("Residual Cutoff ?", false));
            ItemList.Add(new DatumDependencyItem("Residual Cutoff Value ", 0));
            tempX = 0;
            tempY = 0;
        }
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {

            foreach (DatumDependencyItem item in ItemList)
            {
                // No other name contains "Datum (" at its start, so only the position is
                // relabelled and converted as a LENGTH, turning a stored int 0 into a converted
                // double.
                if (item.Name.StartsWith("Datum ("))
                {
                    String lengthU = newUnit.length(Units.LabelLength.SHORT);
                    item.Name = "Datum (" + lengthU + ")";
                    item.Data = Units.SpecialConversions(Convert.ToDouble(item.Data), oldUnit, newUnit, Unit.UnitType.LENGTH, 3);
                }

            }
        }
        
    }
}
