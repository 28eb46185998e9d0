// Stand-in for the outside library namespace RFC: a plain replacement written from its callers in src/.

using System;

namespace RFC
{
    public partial class SimpleFileWriter
    {
    }

    public partial class BinIdxReader
    {
    }

    public partial class TemporaryPersistence
    {
    }

    public partial class StageList
    {
    }

    public partial class NodeReader
    {
    }

    public partial class NodeWriter
    {
    }

    public partial class GeometryNodesReadArgs
    {
    }

    public partial class EyeshotBinReader
    {
    }

    public partial class EyeshotBinWriter
    {
    }

    public partial interface IEntityFactoryReader
    {
    }

    public partial interface IEntityFactoryWriter
    {
    }

    public partial class IDNodeMap
    {
    }

    public partial class SegmentPath
    {
    }

    public partial class PrimitiveParameters
    {
    }

    public partial class PersistentProjectData
    {
    }

    public partial class RFCPersisterConstants
    {
    }

    public static partial class RFCPersistence
    {
    }

}
