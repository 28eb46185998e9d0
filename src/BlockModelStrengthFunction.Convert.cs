using System;
using RFC.BlockModel;
using Slide3BlockModel;

namespace Slide3
{
    public partial class BlockModelStrengthFunction
    {
        /// <summary>
        /// Turns a block model read from a file older than block-model version 2.0 into the current
        /// representation. The old model is an unrotated grid that starts at its min corner, so the
        /// new one gets that corner as origin offset and the same block sizes; each block keeps its
        /// index and material ID. Without parameters the grid gets unit blocks at the origin.
        /// </summary>
        private static BlockModelNew ConvertOldToNew(BlockModel.BlockModelWithMaterial oldModel)
        {
            var parameters = oldModel.Parameters as BlockModelParameters;
            var coordinates = parameters == null
                ? new BlockModelCoordinateSystemWithOffset(1, 1, 1, 0, Tuple.Create(0.0, 0.0, 0.0))
                : new BlockModelCoordinateSystemWithOffset(parameters.BlockSizeX, parameters.BlockSizeY, parameters.BlockSizeZ, 0,
                    Tuple.Create(parameters.MinCornerX, parameters.MinCornerY, parameters.MinCornerZ));

            var newModel = new BlockModelNew(coordinates);
            var materials = new MaterialExample(Slide3BlockModelDataTypeNamesSingleton.Instance.Material);
            foreach (var block in oldModel.GetBlockMaterials())
            {
                materials.SetValue(block.Key, block.Value);
            }
            newModel.AddDataType(materials);
            return newModel;
        }
    }
}
