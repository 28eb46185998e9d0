// Stand-in for the framework's export helpers namespace RFCCore: names shared by the exporters to the 2D program.

namespace RFCCore
{
    /// <summary>Values shared by the exporters.</summary>
    public partial class ExportToSlideCommon
    {
        /// <summary>Sub-roles of water surfaces (the role_sub_type values of water surface properties).</summary>
        public static class SubWaterRoles
        {
            public const string WATER_TABLE = "Water Table";
            public const string PIEZOMETRIC_SURFACE = "Piezometric Surface";
        }
    }
}
