using System.Collections.Generic;
using System.IO;
using RFC.BlockModel;
using Slide3BlockModel;
using Xunit;

namespace SlopeStability.Tests
{
    public class BlockModelTests
    {
        [Fact]
        public void BlockModelFileKeepsUsedMaterialsAndValues()
        {
            var names = Slide3BlockModelDataTypeNamesSingleton.Instance;
            var model = new BlockModelNew(new BlockModelCoordinateSystem(2, 2, 1, 0));
            var materials = new MaterialExample(names.Material);
            materials.SetValue((0, 0, 0), "sand");
            materials.SetValue((1, 0, 0), "clay");
            materials.SetValue((2, 0, 0), "unused");
            model.AddDataType(materials);
            var cohesion = new StatsHavingBlockModelDataTypeTest(names.Cohesion);
            cohesion.SetValue((1, 0, 0), 12.5);
            model.AddDataType(cohesion);

            string path = Path.GetTempFileName();
            // The write map gives each material a short code. "unused" is written as -2, and the
            // read map has no -2 entry.
            FileWriterHelper.WriteBlockModel(model, path, new Dictionary<string, short> { { "sand", 0 }, { "clay", 1 }, { "unused", -2 } });
            var read = FileWriterHelper.ReadBlockModel(path, new Dictionary<short, string> { { 0, "sand" }, { 1, "clay" } });
            // The file is deleted before the asserts, so a failing assert leaves no temp file
            // behind.
            File.Delete(path);

            var readMaterials = read.TryGetDataType<string>(names.Material);
            Assert.True(readMaterials.TryGetValue((1, 0, 0), out string clay));
            Assert.Equal("clay", clay);
            // The cell written with code -2 has no name in the read map, so it must come back with
            // no material.
            Assert.False(readMaterials.TryGetValue((2, 0, 0), out _));
            Assert.True(read.TryGetDataType<double>(names.Cohesion).TryGetValue((1, 0, 0), out double c));
            Assert.Equal(12.5, c);
        }
    }
}
