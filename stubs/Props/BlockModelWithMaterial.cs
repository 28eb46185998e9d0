// Stand-in for the legacy block model library namespace BlockModel: a regular block grid with one material per block, read from a binary stream.

using System.Collections.Generic;
using System.IO;
using RFC.BlockModel;

namespace BlockModel
{
    /// <summary>
    /// Legacy block model: grid parameters, a material name table and the blocks that carry a
    /// material. Binary layout read by Deserialize (little endian, strings as BinaryWriter writes
    /// them): block size x,y,z (double); blocks x,y,z (int); min corner x,y,z (double); material
    /// count (int) and IDs (string); block count (int) and per block i,j,k,material index (int).
    /// </summary>
    public partial class BlockModelWithMaterial
    {
        /// <param name="capacity">Number of blocks to reserve room for.</param>
        public BlockModelWithMaterial(int capacity)
        {
            Blocks = new List<(int, int, int, int)>(capacity);
            Materials = new List<string>();
            Parameters = new BlockModelParameters();
        }

        /// <summary>Grid parameters (a BlockModelParameters).</summary>
        public object Parameters { get; private set; }

        /// <summary>Material IDs; a block's material index points into this list.</summary>
        public List<string> Materials { get; }

        /// <summary>Blocks as (i, j, k, material index).</summary>
        public List<(int, int, int, int)> Blocks { get; }

        /// <summary>Each block's index (counted from the min corner) and its material ID.</summary>
        public IEnumerable<KeyValuePair<(int, int, int), string>> GetBlockMaterials()
        {
            foreach ((int i, int j, int k, int material) in Blocks)
            {
                string name = material >= 0 && material < Materials.Count ? Materials[material] : null;
                yield return new KeyValuePair<(int, int, int), string>((i, j, k), name);
            }
        }

        /// <summary>Reads the model from the reader, replacing the current contents.</summary>
        public void Deserialize(BinaryReader reader)
        {
            BlockModelParameters p = new BlockModelParameters();
            p.BlockSizeX = reader.ReadDouble();
            p.BlockSizeY = reader.ReadDouble();
            p.BlockSizeZ = reader.ReadDouble();
            p.NumBlocksX = reader.ReadInt32();
            p.NumBlocksY = reader.ReadInt32();
            p.NumBlocksZ = reader.ReadInt32();
            p.MinCornerX = reader.ReadDouble();
            p.MinCornerY = reader.ReadDouble();
            p.MinCornerZ = reader.ReadDouble();
            Parameters = p;

            Materials.Clear();
            int numMaterials = reader.ReadInt32();
            for (int m = 0; m < numMaterials; m++)
            {
                Materials.Add(reader.ReadString());
            }

            Blocks.Clear();
            int numBlocks = reader.ReadInt32();
            for (int b = 0; b < numBlocks; b++)
            {
                int i = reader.ReadInt32();
                int j = reader.ReadInt32();
                int k = reader.ReadInt32();
                int material = reader.ReadInt32();
                Blocks.Add((i, j, k, material));
            }
        }
    }
}
