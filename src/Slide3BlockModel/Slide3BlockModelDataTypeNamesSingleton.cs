namespace Slide3BlockModel
{
    public class Slide3BlockModelDataTypeNamesSingleton
    {
    }
}
