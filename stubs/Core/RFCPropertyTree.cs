// Stand-in for the framework's property tree in namespace RFC: the tree of property names (with display filters) an object shows in its property editor.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace RFC
{
    /// <summary>Filter flags of property tree nodes. Several spellings used by callers name the same flag.</summary>
    [Flags]
    public enum eRFCPropertyTreeFilters
    {
        NONE = 0,
        None = NONE,
        none = NONE,
        NoFilter = NONE,
        SEARCHABLE = 1 << 0,
        STATISTICAL = 1 << 1,
        READONLY = 1 << 2,
        READ_ONLY = READONLY,
        read_only = READONLY,
        HIDE = 1 << 3,
        lib_editable = 1 << 4,
        user_editable = 1 << 5,
        peakAndResidual = 1 << 6,
        is_section = 1 << 7,
        StructuralIntegrity = 1 << 8,
        DURING_COMPUTATION = 1 << 9,
        CentralToolbar = 1 << 10,
        EXCLUDE_MODELESS_NODES = 1 << 11,
        GeneralFilter = 1 << 12,
        SummaryFilter = 1 << 13,
        ReadOnlyReadable = 1 << 14,
        BOOL = 1 << 15,
        REQUIRED = 1 << 16,
    }

    /// <summary>A node filter: the node is shown when any of its flags is active (or it has none).</summary>
    public partial class RFCPropertyFilter
    {
        public RFCPropertyFilter(params eRFCPropertyTreeFilters[] filters)
        {
            Filters = filters.Aggregate(eRFCPropertyTreeFilters.NONE, (a, f) => a | f);
        }

        public eRFCPropertyTreeFilters Filters { get; }
    }

    /// <summary>An inverted filter: the node is shown unless one of its flags is active.</summary>
    public partial class RFCPropertyNotFilter : RFCPropertyFilter
    {
        public RFCPropertyNotFilter(params eRFCPropertyTreeFilters[] filters)
            : base(filters)
        {
        }
    }

    /// <summary>One property of a property tree.</summary>
    public partial class RFCPropertyTreeNode
    {
        public object Source { get; set; }
        public string PropertyName { get; set; }
        public RFCPropertyFilter Filter { get; set; }
        public List<RFCPropertyTreeNode> Children { get; } = new List<RFCPropertyTreeNode>();
    }

    /// <summary>
    /// A tree of property names of a source object. Nodes are addressed by the index returned when they
    /// are added; sub-trees of other objects can be attached to the root.
    /// </summary>
    public partial class RFCPropertyTree
    {
        private readonly List<RFCPropertyTreeNode> _nodes = new List<RFCPropertyTreeNode>();

        public RFCPropertyTree(object source)
        {
            Source = source;
        }

        public object Source { get; }

        /// <summary>The top-level nodes.</summary>
        public List<RFCPropertyTreeNode> Roots { get; } = new List<RFCPropertyTreeNode>();

        private int Register(RFCPropertyTreeNode node)
        {
            _nodes.Add(node);
            foreach (RFCPropertyTreeNode child in node.Children)
            {
                Register(child);
            }
            return _nodes.IndexOf(node);
        }

        public int AddNodeToRoot(string propertyName, RFCPropertyFilter filter)
        {
            RFCPropertyTreeNode node = new RFCPropertyTreeNode { Source = Source, PropertyName = propertyName, Filter = filter ?? new RFCPropertyFilter() };
            Roots.Add(node);
            return Register(node);
        }

        public int AddNodeToRoot(string propertyName, eRFCPropertyTreeFilters filter = eRFCPropertyTreeFilters.NONE)
        {
            return AddNodeToRoot(propertyName, new RFCPropertyFilter(filter));
        }

        public int AddNodeAsChild(int parent, string propertyName, RFCPropertyFilter filter)
        {
            RFCPropertyTreeNode node = new RFCPropertyTreeNode { Source = Source, PropertyName = propertyName, Filter = filter ?? new RFCPropertyFilter() };
            _nodes[parent].Children.Add(node);
            return Register(node);
        }

        public int AddNodeAsChild(int parent, string propertyName, eRFCPropertyTreeFilters filter = eRFCPropertyTreeFilters.NONE)
        {
            return AddNodeAsChild(parent, propertyName, new RFCPropertyFilter(filter));
        }

        /// <summary>Attaches the top-level nodes of another tree (with their children) under a node of this tree.</summary>
        public void AddSubTreeAsChild(int parent, RFCPropertyTree subTree)
        {
            if (subTree == null)
            {
                return;
            }
            foreach (RFCPropertyTreeNode node in subTree.Roots)
            {
                _nodes[parent].Children.Add(node);
                Register(node);
            }
        }

        /// <summary>Attaches the top-level nodes of another tree (with their children) to the root.</summary>
        public void AddSubTreeToRoot(RFCPropertyTree subTree)
        {
            if (subTree == null)
            {
                return;
            }
            foreach (RFCPropertyTreeNode node in subTree.Roots)
            {
                Roots.Add(node);
                Register(node);
            }
        }
    }

    /// <summary>Helpers for lists of property display names.</summary>
    public static partial class RFCPropertyTreeExtensions
    {
        /// <summary>Adds the display name of a property of a type (DisplayProperty, DisplayName, or the property name).</summary>
        public static void AddDisplayNameToList(this List<string> list, Type type, string propertyName)
        {
            PropertyInfo property = type.GetProperty(propertyName);
            string name = property?.GetCustomAttribute<DisplayPropertyAttribute>()?.displayString
                ?? property?.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName
                ?? propertyName;
            list.Add(name);
        }
    }
}
