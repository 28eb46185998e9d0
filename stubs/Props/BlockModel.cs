// Stand-in for the framework's block model namespace RFC.BlockModel: a sparse grid of blocks, each data type a map from block index to value.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using RFC.BlockModel.DataTypeNameSet;

namespace RFC.BlockModel
{
    /// <summary>
    /// Block grid geometry: block sizes and the rotation of the grid about the vertical axis.
    /// </summary>
    public partial class BlockModelCoordinateSystem
    {
        public BlockModelCoordinateSystem(double xSize, double ySize, double zSize, double radiansAroundVerticalWhenLookingDown)
        {
            XSize = xSize;
            YSize = ySize;
            ZSize = zSize;
            RadiansAroundVerticalWhenLookingDown = radiansAroundVerticalWhenLookingDown;
        }

        public double XSize { get; }

        public double YSize { get; }

        public double ZSize { get; }

        public double RadiansAroundVerticalWhenLookingDown { get; }
    }

    /// <summary>
    /// Block grid geometry whose block (0,0,0) sits at an origin offset.
    /// </summary>
    public partial class BlockModelCoordinateSystemWithOffset : BlockModelCoordinateSystem
    {
        public BlockModelCoordinateSystemWithOffset(double xSize, double ySize, double zSize, double radiansAroundVerticalWhenLookingDown, Tuple<double, double, double> originOffset)
            : base(xSize, ySize, zSize, radiansAroundVerticalWhenLookingDown)
        {
            OriginOffset = originOffset;
        }

        public Tuple<double, double, double> OriginOffset { get; }
    }

    /// <summary>
    /// A named set of values, one per block index.
    /// </summary>
    public abstract partial class BlockModelDataType
    {
        protected BlockModelDataType(DataTypeName dataName)
        {
            DataName = dataName;
        }

        public DataTypeName DataName { get; }

        /// <summary>The block indices that hold a value of this data type.</summary>
        public abstract IEnumerable<(int, int, int)> Indices { get; }
    }

    /// <summary>
    /// A data type holding values of type T by block index.
    /// </summary>
    public partial class BlockModelDataType<T> : BlockModelDataType
    {
        private readonly Dictionary<(int, int, int), T> _values = new Dictionary<(int, int, int), T>();

        public BlockModelDataType(DataTypeName dataName)
            : base(dataName)
        {
        }

        public IReadOnlyDictionary<(int, int, int), T> Values => _values;

        public override IEnumerable<(int, int, int)> Indices => _values.Keys;

        public void SetValue((int, int, int) index, T value)
        {
            _values[index] = value;
        }

        public bool TryGetValue((int, int, int) index, out T value)
        {
            return _values.TryGetValue(index, out value);
        }
    }

    /// <summary>A query over continuous numeric block values.</summary>
    public partial interface IContineousNumericValueHavingBlockModelQuery
    {
        double mean();

        double min();

        double max();
    }

    /// <summary>
    /// A block model: its grid geometry and its data types, looked up by name.
    /// </summary>
    public partial class BlockModelNew
    {
        private readonly List<BlockModelDataType> _dataTypes = new List<BlockModelDataType>();

        public BlockModelNew(BlockModelCoordinateSystem coordinates)
        {
            Coordinates = coordinates;
        }

        public BlockModelCoordinateSystem Coordinates { get; set; }

        /// <summary>Adds a data type, replacing any data type with the same name.</summary>
        public void AddDataType(BlockModelDataType dataType)
        {
            _dataTypes.RemoveAll(d => Equals(d.DataName, dataType.DataName));
            _dataTypes.Add(dataType);
        }

        public IEnumerable<BlockModelDataType> GetAllDataTypes()
        {
            return _dataTypes;
        }

        /// <summary>The data type with the given name, or null.</summary>
        public BlockModelDataType TryGetDataType(DataTypeName name)
        {
            return _dataTypes.FirstOrDefault(d => Equals(d.DataName, name));
        }

        /// <summary>The data type with the given name if it holds values of type T, else null.</summary>
        public BlockModelDataType<T> TryGetDataType<T>(DataTypeName name)
        {
            return TryGetDataType(name) as BlockModelDataType<T>;
        }

        /// <summary>The data type with the given name if it is of type TDataType, else null.</summary>
        public TDataType TryGetExactDataType<TDataType>(DataTypeName name) where TDataType : BlockModelDataType
        {
            return TryGetDataType(name) as TDataType;
        }

        /// <summary>Every block index that holds a value of any data type.</summary>
        public IEnumerable<(int, int, int)> IndicesInQuery()
        {
            return _dataTypes.SelectMany(d => d.Indices).Distinct();
        }

        /// <summary>The smallest and largest block index on each axis (zeros when there are no blocks).</summary>
        public ((int, int, int), (int, int, int)) GetBoundingMinMax()
        {
            List<(int, int, int)> indices = IndicesInQuery().ToList();
            if (indices.Count == 0)
            {
                return ((0, 0, 0), (0, 0, 0));
            }
            return ((indices.Min(i => i.Item1), indices.Min(i => i.Item2), indices.Min(i => i.Item3)),
                    (indices.Max(i => i.Item1), indices.Max(i => i.Item2), indices.Max(i => i.Item3)));
        }
    }

    /// <summary>
    /// Extents of a legacy block model: corners and block centroids.
    /// </summary>
    public partial class BlockModelParameters
    {
        public double BlockSizeX { get; set; }

        public double BlockSizeY { get; set; }

        public double BlockSizeZ { get; set; }

        public int NumBlocksX { get; set; }

        public int NumBlocksY { get; set; }

        public int NumBlocksZ { get; set; }

        public double MinCornerX { get; set; }

        public double MinCornerY { get; set; }

        public double MinCornerZ { get; set; }

        public double MaxCornerX => MinCornerX + NumBlocksX * BlockSizeX;

        public double MaxCornerY => MinCornerY + NumBlocksY * BlockSizeY;

        public double MaxCornerZ => MinCornerZ + NumBlocksZ * BlockSizeZ;

        public double MinCentroidX => MinCornerX + BlockSizeX / 2;

        public double MinCentroidY => MinCornerY + BlockSizeY / 2;

        public double MinCentroidZ => MinCornerZ + BlockSizeZ / 2;

        public double MaxCentroidX => MaxCornerX - BlockSizeX / 2;

        public double MaxCentroidY => MaxCornerY - BlockSizeY / 2;

        public double MaxCentroidZ => MaxCornerZ - BlockSizeZ / 2;

        /// <summary>The parameters as CSV lines (name,value), written ahead of the block table.</summary>
        public string CreateCSVString()
        {
            StringBuilder sb = new StringBuilder();
            void Line(string name, double value) => sb.AppendLine(name + "," + value.ToString(CultureInfo.InvariantCulture));
            Line("block size x", BlockSizeX);
            Line("block size y", BlockSizeY);
            Line("block size z", BlockSizeZ);
            Line("blocks x", NumBlocksX);
            Line("blocks y", NumBlocksY);
            Line("blocks z", NumBlocksZ);
            Line("min corner x", MinCornerX);
            Line("min corner y", MinCornerY);
            Line("min corner z", MinCornerZ);
            return sb.ToString();
        }
    }
}

namespace RFC.BlockModel.DataTypeNameSet
{
    /// <summary>
    /// Name of a block model data type; two names are equal when their text is equal.
    /// </summary>
    public partial class DataTypeName : IEquatable<DataTypeName>
    {
        public DataTypeName(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Equals(DataTypeName other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DataTypeName);
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
