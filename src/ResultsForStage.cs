/*
 * Pairs a results cache with one stage; both references are fixed once the constructor assigns
 * them.
 */
using RFC;

namespace Slide3
{
    public class ResultsForStage
    {
        public readonly ResultsCache Cache;
        public readonly RFC.Stage CurrentStage;

        public ResultsForStage(ResultsCache cache, Stage stage)
        {
            this.Cache = cache;
            this.CurrentStage = stage;
            StageRead = false;
        }

        /// <summary>
        /// Starts false, and TotalNumNodes starts at zero; only this class can change either.
        /// </summary>
        public bool StageRead { get; private set; }
        public ulong TotalNumNodes { get; private set; }
    }
}
