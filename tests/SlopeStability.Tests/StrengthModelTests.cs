using RFC;
using Slide3;
using Xunit;

namespace SlopeStability.Tests
{
    public class StrengthModelTests
    {
        private static readonly Units KiloPascal = new Units(Units.UnitSystem.SI_kN);
        private static readonly Units MegaPascal = new Units(Units.UnitSystem.SI);

        [Fact]
        public void HoekBrownParametersFromGsiMiAndD()
        {
            Assert.Equal(1.6768, GeneralizedHoekBrownStrength.computeMB(10, 50, 0), 4);
            Assert.Equal(0.0039, GeneralizedHoekBrownStrength.computeS(10, 50, 0), 4);
            Assert.Equal(0.5057, GeneralizedHoekBrownStrength.computeA(10, 50, 0), 4);
        }

        [Fact]
        public void CPhiPointsKeepTheirDecimalsOnAUnitChange()
        {
            var point = new CPhiPoints { Normal = 25, Phi = 30, Cohesion = 150 };
            point.ConvertToUnit(KiloPascal, MegaPascal);
            Assert.Equal(0.025, point.Normal);
            Assert.Equal(30, point.Phi);
            Assert.Equal(0.15, point.Cohesion);
        }

        [Fact]
        public void DatumDependenciesLabelAndConvertEveryPressure()
        {
            var cohesion = new CohesionDatumDependency();
            cohesion.restoreDefault(MegaPascal);
            cohesion.ConvertToUnit(MegaPascal, KiloPascal);
            Assert.Equal("Peak Cohesion Datum (kPa)", cohesion.ItemList[2].Name);
            Assert.Equal(10.5, (double)cohesion.ItemList[2].Data);
            Assert.Equal("Residual Cutoff Value (kPa)", cohesion.ItemList[9].Name);

            var youngs = new YoungsModulusDatumDependency();
            youngs.restoreDefault(MegaPascal);
            youngs.ConvertToUnit(MegaPascal, KiloPascal);
            Assert.Equal("Datum (m)", youngs.ItemList[1].Name);
            Assert.Equal("Young's Modulus Datum (kPa)", youngs.ItemList[2].Name);
            Assert.Equal(20000.0, (double)youngs.ItemList[2].Data);

            var friction = new FrictionAngleDatumDependency();
            friction.restoreDefault(MegaPascal);
            Assert.Equal("Residual Cutoff Value ", friction.ItemList[9].Name);
        }

        [Fact]
        public void PlasticStrainIsNotConvertedOnAUnitChange()
        {
            var cohesion = new CohesionPoint { PlasticStrain = 0.5, Cohesion = 25 };
            cohesion.ConvertToUnit(KiloPascal, MegaPascal);
            Assert.Equal(0.5, cohesion.PlasticStrain);
            Assert.Equal(0.025, cohesion.Cohesion);

            var friction = new FrictionAnglePoint { PlasticStrain = 0.5 };
            friction.ConvertToUnit(KiloPascal, MegaPascal);
            Assert.Equal(0.5, friction.PlasticStrain);

            var meanStress = new MeanStressPoint { PlasticStrain = 0.5, MeanStress = 25 };
            meanStress.ConvertToUnit(KiloPascal, MegaPascal);
            Assert.Equal(0.5, meanStress.PlasticStrain);
            Assert.Equal(0.025, meanStress.MeanStress);
        }

        [Fact]
        public void AnisotropicLinearCohesionsAreConvertedOnAUnitChange()
        {
            var strength = new AnisotropicLinearStrength(null) { C1 = 25, C2 = 50, Phi1 = 30 };
            strength.ConvertToUnit(KiloPascal, MegaPascal);
            Assert.Equal(0.025, strength.C1);
            Assert.Equal(0.05, strength.C2);
            Assert.Equal(30, strength.Phi1);
        }
    }
}
