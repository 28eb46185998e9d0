// Stand-in for the outside library namespace BlockModel: a plain replacement written from its callers in src/.

using System;

namespace BlockModel
{
    public partial class BlockModelWithMaterial
    {
    }

}
