using System.Collections.Generic;

namespace Slide3
{
    public static class DictionaryUtil
    {
        /// <summary>
        /// Returns the key with the largest count, the first one met on a tie, or default(TKey) for
        /// an empty dictionary. For { A: 2, B: 5, C: 5 } it returns B.
        /// </summary>
        public static TKey GetKeyOfGreatestValue<TKey>(Dictionary<TKey, int> counts)
        {
            TKey best = default(TKey);
            int best_count = int.MinValue;
            foreach (var pair in counts)
            {
                if (pair.Value > best_count)
                {
                    best = pair.Key;
                    best_count = pair.Value;
                }
            }
            return best;
        }
    }
}
