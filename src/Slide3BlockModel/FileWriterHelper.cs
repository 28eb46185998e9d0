using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RFC.BlockModel;
using RFC.BlockModel.DataTypeNameSet;

namespace Slide3BlockModel
{
    /// <summary>
    /// Writes a block model to a binary file and reads it back. The file holds the signature and
    /// version, the coordinate system (block sizes X, Y, Z, rotation in radians, an offset flag
    /// and the origin offset), then the number of data types and, for each, its name, its kind
    /// (material or number), its block count and each block's index (i, j, k) and value. A
    /// material is written as its short index in the given table, never as its ID.
    /// </summary>
    public static class FileWriterHelper
    {
        private const string FILE_SIGNATURE = "BLOCK_MODEL";
        private const int FILE_VERSION = 1;
        private const byte MATERIAL_DATA = 0;
        private const byte NUMBER_DATA = 1;

        /// <summary>
        /// Materials missing from materialIndices are written as Slide3.BlockModelWriter's
        /// UNUSED_MAT_INDEX (-2). Data types that are neither materials nor numbers are not
        /// written.
        /// </summary>
        public static void WriteBlockModel(BlockModelNew blockModel, string path, Dictionary<string, short> materialIndices)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(FILE_SIGNATURE);
                writer.Write(FILE_VERSION);

                var coordinates = blockModel.Coordinates as BlockModelCoordinateSystem;
                writer.Write(coordinates?.XSize ?? 1.0);
                writer.Write(coordinates?.YSize ?? 1.0);
                writer.Write(coordinates?.ZSize ?? 1.0);
                writer.Write(coordinates?.RadiansAroundVerticalWhenLookingDown ?? 0.0);
                var offset = (coordinates as BlockModelCoordinateSystemWithOffset)?.OriginOffset;
                writer.Write(offset != null);
                writer.Write(offset?.Item1 ?? 0.0);
                writer.Write(offset?.Item2 ?? 0.0);
                writer.Write(offset?.Item3 ?? 0.0);

                var dataTypes = blockModel.GetAllDataTypes()
                    .Where(dataType => dataType is MaterialExample || dataType is BlockModelDataType<double>).ToList();
                writer.Write(dataTypes.Count);
                foreach (var dataType in dataTypes)
                {
                    writer.Write(dataType.DataName.Name);
                    if (dataType is MaterialExample materials)
                    {
                        writer.Write(MATERIAL_DATA);
                        writer.Write(materials.Values.Count);
                        foreach (var block in materials.Values)
                        {
                            WriteIndex(writer, block.Key);
                            writer.Write(materialIndices.TryGetValue(block.Value, out short index) ? index : Slide3.BlockModelWriter.UNUSED_MAT_INDEX);
                        }
                    }
                    else
                    {
                        var numbers = (BlockModelDataType<double>)dataType;
                        writer.Write(NUMBER_DATA);
                        writer.Write(numbers.Values.Count);
                        foreach (var block in numbers.Values)
                        {
                            WriteIndex(writer, block.Key);
                            writer.Write(block.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of WriteBlockModel: material indices are turned back into IDs through
        /// materialIDs, and a block whose index has no ID there (such as UNUSED_MAT_INDEX) gets no
        /// material. Numbers come back as StatsHavingBlockModelDataTypeTest. Throws
        /// InvalidDataException when the file lacks the signature or a known version, or holds an
        /// unknown data kind. A file that ends early throws EndOfStreamException instead: a cut-off
        /// block model, or a text file shorter than the signature length its first byte is read as.
        /// </summary>
        public static BlockModelNew ReadBlockModel(string path, Dictionary<short, string> materialIDs)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (reader.ReadString() != FILE_SIGNATURE || reader.ReadInt32() > FILE_VERSION)
                {
                    throw new InvalidDataException("Not a block model file: " + path);
                }

                double xSize = reader.ReadDouble();
                double ySize = reader.ReadDouble();
                double zSize = reader.ReadDouble();
                double radians = reader.ReadDouble();
                bool hasOffset = reader.ReadBoolean();
                var offset = Tuple.Create(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                var coordinates = hasOffset
                    ? new BlockModelCoordinateSystemWithOffset(xSize, ySize, zSize, radians, offset)
                    : new BlockModelCoordinateSystem(xSize, ySize, zSize, radians);
                var blockModel = new BlockModelNew(coordinates);

                int numDataTypes = reader.ReadInt32();
                for (int i = 0; i < numDataTypes; i++)
                {
                    var name = new DataTypeName(reader.ReadString());
                    byte kind = reader.ReadByte();
                    int numBlocks = reader.ReadInt32();
                    if (kind == MATERIAL_DATA)
                    {
                        var materials = new MaterialExample(name);
                        for (int b = 0; b < numBlocks; b++)
                        {
                            var index = ReadIndex(reader);
                            if (materialIDs.TryGetValue(reader.ReadInt16(), out string id))
                            {
                                materials.SetValue(index, id);
                            }
                        }
                        blockModel.AddDataType(materials);
                    }
                    else if (kind == NUMBER_DATA)
                    {
                        var numbers = new StatsHavingBlockModelDataTypeTest(name);
                        for (int b = 0; b < numBlocks; b++)
                        {
                            var index = ReadIndex(reader);
                            numbers.SetValue(index, reader.ReadDouble());
                        }
                        blockModel.AddDataType(numbers);
                    }
                    else
                    {
                        throw new InvalidDataException("Unknown block model data kind " + kind + " in " + path);
                    }
                }
                return blockModel;
            }
        }

        private static void WriteIndex(BinaryWriter writer, (int, int, int) index)
        {
            writer.Write(index.Item1);
            writer.Write(index.Item2);
            writer.Write(index.Item3);
        }

        private static (int, int, int) ReadIndex(BinaryReader reader)
        {
            return (reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
        }
    }
}
