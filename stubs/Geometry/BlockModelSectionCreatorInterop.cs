// Stand-in for the outside library namespace BlockModelSectionCreatorInterop: a plain replacement written from its callers in src/.

using System;

namespace BlockModelSectionCreatorInterop
{
    public partial class BlockModelSectionCreator
    {
    }

}
