using RFC.BlockModel.DataTypeNameSet;

namespace Slide3BlockModel
{
    /// <summary>
    /// The names of the per-block data columns the program knows. Each name is the key of one data
    /// type in a block model and is also the text written for it in block model files.
    /// </summary>
    public class Slide3BlockModelDataTypeNamesSingleton
    {
        public static Slide3BlockModelDataTypeNamesSingleton Instance { get; } = new Slide3BlockModelDataTypeNamesSingleton();

        public DataTypeName Cohesion { get; } = new DataTypeName("Cohesion");
        public DataTypeName Phi { get; } = new DataTypeName("Phi");
        public DataTypeName Dip { get; } = new DataTypeName("Dip");
        public DataTypeName DipDirection { get; } = new DataTypeName("Dip Direction");
        public DataTypeName UCS { get; } = new DataTypeName("UCS");
        public DataTypeName GSI { get; } = new DataTypeName("GSI");
        public DataTypeName MI { get; } = new DataTypeName("mi");
        public DataTypeName D { get; } = new DataTypeName("D");
        public DataTypeName Material { get; } = new DataTypeName("Material");

        private Slide3BlockModelDataTypeNamesSingleton()
        {
        }
    }
}
