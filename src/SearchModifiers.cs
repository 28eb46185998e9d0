namespace Slide3
{
}
