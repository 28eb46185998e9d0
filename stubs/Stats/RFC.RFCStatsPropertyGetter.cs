// Stand-in for the framework's statistics library (namespace RFC): collecting the statistical properties of an object.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RFC
{
    /// <summary>
    /// Finds the statistical properties of an object by reflection.
    /// </summary>
    public static class RFCStatsPropertyGetter
    {
        /// <summary>
        /// One distribution per public property marked [StatisticalProperty] on obj and on the
        /// IRFCStatsProperty objects reachable from it through public properties (a material's
        /// active strength, a strength's parameter group ...), each object once. The distribution is
        /// the holder's stats-map entry for the property name (a CONSTANT one, not stored, when the
        /// map has none); prop_name, backing_class and the unit type from the property's display
        /// attribute are filled in, and for double properties the mean is the current value.
        /// </summary>
        public static List<StatsDistribution> GetAllStatsProperties(object obj, IStagedProject proj)
        {
            var result = new List<StatsDistribution>();
            Collect(obj, result, new HashSet<object>());
            return result;
        }

        private static void Collect(object obj, List<StatsDistribution> result, HashSet<object> visited)
        {
            if (obj == null || !visited.Add(obj))
            {
                return;
            }
            StatsDictionary map = (obj as IRFCStatsProperty)?.GetStatsMap();
            var children = new List<object>();
            foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || !p.CanRead)
                {
                    continue;
                }
                if (p.IsDefined(typeof(StatisticalPropertyAttribute), true))
                {
                    StatsDistribution d;
                    if (map == null || !map.TryGetValue(p.Name, out d))
                    {
                        d = new StatsDistribution();
                    }
                    d.prop_name = p.Name;
                    d.backing_class = obj;
                    var display = p.GetCustomAttributes<DisplayPropertyAttribute>(true).FirstOrDefault();
                    if (display != null)
                    {
                        d.unitType = display.unitType;
                    }
                    if (p.PropertyType == typeof(double))
                    {
                        d.mean = (double)p.GetValue(obj);
                    }
                    result.Add(d);
                }
                else if (typeof(IRFCStatsProperty).IsAssignableFrom(p.PropertyType))
                {
                    children.Add(p.GetValue(obj));
                }
            }
            foreach (object child in children)
            {
                Collect(child, result, visited);
            }
        }

    }
}
