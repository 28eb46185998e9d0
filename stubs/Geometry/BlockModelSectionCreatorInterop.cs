// Stand-in for the outside library namespace BlockModelSectionCreatorInterop: maps the cells of a vertical section grid to block model indices, written from its callers in src/.

using System;

namespace BlockModelSectionCreatorInterop
{
    /// <summary>
    /// A vertical section through a block model. Section coordinates are (u, v): u horizontal along
    /// the strike (clockwise from north, +Y) from the plane centre, v the elevation above the
    /// centre. The section grid has cells of min(block X, block Y) by block Z; a cell centre maps to
    /// the block containing it, after removing the model's origin offset and turning by minus the
    /// model's rotation (counter-clockwise about the vertical, looking down).
    /// </summary>
    public partial class BlockModelSectionCreator
    {
        private readonly Tuple<double, double, double> _blockSizes;
        private readonly double _rotation;
        private readonly Tuple<double, double, double> _center;
        private readonly double _strike;
        private readonly Tuple<double, double> _min;
        private readonly Tuple<double, double> _max;
        private readonly Tuple<double, double, double> _offset;
        private readonly double _cellU;
        private readonly double _cellV;

        public int BLOCK_MODEL_SECTION_CREATOR_VERSION => 1;

        public BlockModelSectionCreator(Tuple<double, double, double> blockSizes, double rotation,
            Tuple<double, double, double> planeCenter, double strike,
            Tuple<double, double> sectionMin, Tuple<double, double> sectionMax, Tuple<double, double, double> originOffset)
        {
            _blockSizes = blockSizes;
            _rotation = rotation;
            _center = planeCenter;
            _strike = strike;
            _min = sectionMin;
            _max = sectionMax;
            _offset = originOffset;
            _cellU = Math.Min(blockSizes.Item1, blockSizes.Item2);
            _cellV = blockSizes.Item3;
        }

        /// <summary>The inclusive index range of the section cells covering the section extent.</summary>
        public void GetSectionMinMaxIndices(ref int minIndexX, ref int maxIndexX, ref int minIndexY, ref int maxIndexY)
        {
            minIndexX = (int)Math.Floor(_min.Item1 / _cellU);
            maxIndexX = (int)Math.Ceiling(_max.Item1 / _cellU) - 1;
            minIndexY = (int)Math.Floor(_min.Item2 / _cellV);
            maxIndexY = (int)Math.Ceiling(_max.Item2 / _cellV) - 1;
            maxIndexX = Math.Max(minIndexX, maxIndexX);
            maxIndexY = Math.Max(minIndexY, maxIndexY);
        }

        /// <summary>The block index (x, y, z) containing the centre of section cell (i, j).</summary>
        public void Get3DIndex(int i, int j, ref int x, ref int y, ref int z)
        {
            double u = (i + 0.5) * _cellU, v = (j + 0.5) * _cellV;
            double wx = _center.Item1 + u * Math.Sin(_strike) - _offset.Item1;
            double wy = _center.Item2 + u * Math.Cos(_strike) - _offset.Item2;
            double wz = _center.Item3 + v - _offset.Item3;
            double c = Math.Cos(_rotation), s = Math.Sin(_rotation);
            x = (int)Math.Floor((c * wx + s * wy) / _blockSizes.Item1);
            y = (int)Math.Floor((-s * wx + c * wy) / _blockSizes.Item2);
            z = (int)Math.Floor(wz / _blockSizes.Item3);
        }
    }
}
