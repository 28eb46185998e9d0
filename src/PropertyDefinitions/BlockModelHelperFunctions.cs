/*
 * Extension helpers that read block-model metadata from a MetaData sequence: each lookup takes the
 * first item of one metadata type, and a null sequence or a missing item gives false or null
 * instead of throwing. UseBlockData needs an existing block model, an existing block parameter and
 * the use flag, while BlockDataExists needs only the first two.
 * BuildBlockModelDataProviderFromMeta wraps the provider's data type in a BlockModelDataProvider
 * only when that type implements the continuous numeric query interface.
 */
using RFC;
using RFC.BlockModel;
using RFC.PropertyDefinitions;
using System.Collections.Generic;
using System.Linq;

namespace Slide3.PropertyDefinitions
{
    public static class BlockModelHelperFunctions
    {
        public static bool UseBlockData(this IEnumerable<MetaData> metaData)
        {
            bool blockmodelExists = metaData?.OfType<BlockModelProviderMeta>()?.FirstOrDefault()?.blockModelExists ?? false;

            // Comparing with true turns a missing meta item, which yields null, into false.
            bool disableBlockParam = metaData?.OfType<BlockModelParamExistsMeta>()?.FirstOrDefault()?.disabled == true;
            // The disabled flag read above is passed into the existence check, so the same meta
            // item decides both.
            bool blockParamExists = metaData?.OfType<BlockModelParamExistsMeta>()?.FirstOrDefault()?.blockModelParamExists(disableBlockParam) == true;

            bool useBlockParam = metaData?.OfType<UseBlockModelParamMeta>()?.FirstOrDefault()?.useBlockModelParam == true;
            return blockmodelExists && blockParamExists && useBlockParam;
        }

        public static bool BlockDataExists(this IEnumerable<MetaData> metaData)
        {
            bool blockmodelExists = metaData?.OfType<BlockModelProviderMeta>()?.FirstOrDefault()?.blockModelExists ?? false;

            bool disableBlockParam = metaData?.OfType<BlockModelParamExistsMeta>()?.FirstOrDefault()?.disabled == true;
            bool blockParamExists = metaData?.OfType<BlockModelParamExistsMeta>()?.FirstOrDefault()?.blockModelParamExists(disableBlockParam) == true;

            return blockmodelExists && blockParamExists;
        }


        public static IContineousNumericValueHavingBlockModelQuery GetBlockModelContineousNumericValueHavingBlockModelQuery(IEnumerable<MetaData> metaData)
        {
            // Returns null when there is no provider meta or its data type is not a continuous
            // numeric query.
            return metaData?.OfType<BlockModelProviderMeta>()?.FirstOrDefault()?.GetBlockModelDataType() as IContineousNumericValueHavingBlockModelQuery;
        }

        
        public static BlockModelDataProvider BuildBlockModelDataProviderFromMeta(this IEnumerable<MetaData> metaData)
        {
            // Null when the query lookup fails; otherwise a new provider wraps the query.
            return BlockModelHelperFunctions.GetBlockModelContineousNumericValueHavingBlockModelQuery(metaData) is IContineousNumericValueHavingBlockModelQuery contineousNumericQuery ? new BlockModelDataProvider(contineousNumericQuery) : null;
        }

    }
}
