using Slide3;
using Xunit;

namespace SlopeStability.Tests
{
    public class StrengthModelTests
    {
        [Fact]
        public void HoekBrownParametersFromGsiMiAndD()
        {
            Assert.Equal(1.6768, GeneralizedHoekBrownStrength.computeMB(10, 50, 0), 4);
            Assert.Equal(0.0039, GeneralizedHoekBrownStrength.computeS(10, 50, 0), 4);
            Assert.Equal(0.5057, GeneralizedHoekBrownStrength.computeA(10, 50, 0), 4);
        }
    }
}
