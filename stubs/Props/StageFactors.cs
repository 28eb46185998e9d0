// Stand-in for the framework's staged values (namespaces RFC.StageFactors and RFC): values that change from stage to stage.

using System.Collections.Generic;
using System.Linq;

namespace RFC.StageFactors
{
    /// <summary>
    /// Values keyed by stage. A stage without its own entry takes the entry of the closest earlier
    /// stage of the project, or the default value when there is none.
    /// </summary>
    public partial class BaseStageDictionary<T>
    {
        private readonly List<KeyValuePair<Stage, T>> _entries = new List<KeyValuePair<Stage, T>>();

        protected BaseStageDictionary(IStagedProject project, T defaultValue)
        {
            Project = project;
            DefaultValue = defaultValue;
        }

        protected BaseStageDictionary(BaseStageDictionary<T> other)
        {
            Project = other.Project;
            DefaultValue = other.DefaultValue;
            _entries.AddRange(other._entries);
        }

        /// <summary>The project whose stage order is used; may be null.</summary>
        public IStagedProject Project { get; }

        /// <summary>The value for stages before any entry.</summary>
        public T DefaultValue { get; set; }

        public int Count => _entries.Count;

        /// <summary>The entries saved by the last Arxive call (empty before the first).</summary>
        public IReadOnlyList<KeyValuePair<Stage, T>> ArchivedStageValues { get; private set; } = new List<KeyValuePair<Stage, T>>();

        /// <summary>Saves the current entries as the archived state (done after a node is read from file).</summary>
        public void Arxive()
        {
            ArchivedStageValues = _entries.ToList();
        }

        /// <summary>The explicit entries, in the order they were added.</summary>
        public IEnumerable<KeyValuePair<Stage, T>> StageValues => _entries;

        /// <summary>The value in effect at the stage.</summary>
        public T this[Stage stage]
        {
            get
            {
                T value;
                TryGetValue(stage, out value);
                return value;
            }
            set
            {
                int i = IndexOf(stage);
                if (i >= 0)
                {
                    _entries[i] = new KeyValuePair<Stage, T>(stage, value);
                }
                else
                {
                    _entries.Add(new KeyValuePair<Stage, T>(stage, value));
                }
            }
        }

        /// <summary>Adds an entry; throws when the stage already has one.</summary>
        public void Add(Stage stage, T value)
        {
            if (IndexOf(stage) >= 0)
            {
                throw new System.ArgumentException("The stage already has a value.");
            }
            _entries.Add(new KeyValuePair<Stage, T>(stage, value));
        }

        public bool Remove(Stage stage)
        {
            int i = IndexOf(stage);
            if (i < 0)
            {
                return false;
            }
            _entries.RemoveAt(i);
            return true;
        }

        public void Clear()
        {
            _entries.Clear();
        }

        /// <summary>True when the stage has its own entry.</summary>
        public bool ContainsStage(Stage stage)
        {
            return IndexOf(stage) >= 0;
        }

        /// <summary>
        /// True when the stage has a value here: its own entry, or it is a stage of the project.
        /// </summary>
        public bool ProjectContainsStage(Stage stage)
        {
            return ContainsStage(stage) || ProjectStages().Contains(stage);
        }

        /// <summary>
        /// The value in effect at the stage: its own entry, else the entry of the closest earlier
        /// project stage (a stage outside the project takes the entry before the first stage),
        /// else the default value. Returns false when only the default applies.
        /// </summary>
        public bool TryGetValue(Stage stage, out T value)
        {
            int i = IndexOf(stage);
            if (i >= 0)
            {
                value = _entries[i].Value;
                return true;
            }
            List<Stage> stages = ProjectStages();
            int position = stages.IndexOf(stage);
            for (int s = position - 1; s >= 0; s--)
            {
                int e = IndexOf(stages[s]);
                if (e >= 0)
                {
                    value = _entries[e].Value;
                    return true;
                }
            }
            int first = IndexOf(Stage.BEFORE_FIRST);
            if (first >= 0 && position < 0)
            {
                value = _entries[first].Value;
                return true;
            }
            value = DefaultValue;
            return false;
        }

        /// <summary>The explicit entries ordered by the project's stage order; entries for other stages follow in insertion order.</summary>
        public IEnumerable<KeyValuePair<Stage, T>> OrderedStageValues()
        {
            List<Stage> stages = ProjectStages();
            return _entries
                .Select((kv, n) => new { kv, n, rank = stages.IndexOf(kv.Key) })
                .OrderBy(x => x.rank < 0 ? int.MaxValue : x.rank)
                .ThenBy(x => x.n)
                .Select(x => x.kv)
                .ToList();
        }

        public IEnumerable<T> OrderedValues()
        {
            return OrderedStageValues().Select(kv => kv.Value);
        }

        /// <summary>The first value (in stage order) that is a TValue, or null.</summary>
        public TValue GetFirstOfType<TValue>() where TValue : class
        {
            return OrderedValues().OfType<TValue>().FirstOrDefault();
        }

        private int IndexOf(Stage stage)
        {
            return _entries.FindIndex(kv => Equals(kv.Key, stage));
        }

        /// <summary>The project's stages in order, led by the stage before the first one.</summary>
        private List<Stage> ProjectStages()
        {
            List<Stage> stages = new List<Stage> { Stage.BEFORE_FIRST };
            if (Project?.Stages != null)
            {
                foreach (Stage s in Project.Stages)
                {
                    stages.Add(s);
                }
            }
            return stages;
        }
    }

    /// <summary>
    /// A stage dictionary that belongs to a project.
    /// </summary>
    public partial class StageDictionary<T> : BaseStageDictionary<T>
    {
        public StageDictionary(IStagedProject project, T defaultValue)
            : base(project, defaultValue)
        {
        }

        /// <summary>Copies the project, default value and entries (the values themselves are shared).</summary>
        public StageDictionary(StageDictionary<T> other)
            : base(other)
        {
        }
    }
}

namespace RFC
{
    /// <summary>
    /// Base of a set of values that applies from one stage on.
    /// </summary>
    public abstract partial class StageableValues : PropertyChangedRaiser
    {
        protected Stage _stage;

        public Stage Stage
        {
            get { return _stage; }
            set
            {
                if (_stage != value)
                {
                    Stage old = _stage;
                    _stage = value;
                    RaisePropertyChanged("Stage", old, value);
                }
            }
        }

        public abstract void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc);

        public abstract XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc);
    }
}
