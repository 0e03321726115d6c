/*
 * Checks helper code and singletons outside the FE run: norm lookup through aliases and its switch
 * to accidental factors, the concrete class table and its use as a key, coverage of the bending
 * design's omega table, string compression, heatmap colour clamping and the mapping from load case
 * to combination display units. The tests use the shared NormHandler and ViewManager instances
 * directly, so results depend on the state those singletons hold.
 */
using System;
using System.Text;
using Util;
using Util.Helpers;
using Xunit;

namespace Pollux.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, which keeps these tests from racing
    /// with others that change the same singletons.
    /// </summary>
    [Collection("Model")]
    public class UtilTests
    {
        /// <summary>
        /// The UI's norms reach FEAnalyzer's branches through the aliases and carry their own values; the accidental
        /// factors follow the flag DataInput pushes into the norm.
        /// </summary>
        [Theory]
        [InlineData(NormType.NAD, NormType.EC2_allgemein, 1.3, 0.85, 0.15, 18.43, 0.75)]
        [InlineData(NormType.NAO, NormType.OE, 1.2, 1.0, 0.18, 21.80, 0.528)]
        [InlineData(NormType.EUROCODE, NormType.SIA, 1.2, 1.0, 0.18, 21.80, 0.528)]
        public void GetNorm_AliasReachesBranchWithItsValues(NormType type, NormType branch, double gammaCAccidental, double alphaCC, double cRdC, double minTheta, double nue1At30)
        {
            // Each alias must resolve to the branch norm given by the test data while keeping its
            // own alpha_cc, C_Rd,c, minimum theta and nu1.
            Norm norm = NormHandler.Instance.GetNorm(type, false);

            Assert.Equal(branch, norm.Type);
            Assert.Equal(1.5, norm.Gamma_c);
            Assert.Equal(1.15, norm.Gamma_s);
            Assert.Equal(alphaCC, norm.Alpha_cc);
            Assert.Equal(cRdC, norm.C_Rd_c);
            Assert.Equal(minTheta, norm.Min_Theta, 2);
            Assert.Equal(45, norm.Max_Theta);
            Assert.Equal(nue1At30, norm.GetNue1(30), 6);

            // The flag is set on the returned instance and the factors are read again afterwards,
            // so Gamma_c and Gamma_s follow the flag when read rather than being fixed when the
            // norm is built.
            norm.IsAussergewoehnlicheBelastung = true;
            Assert.Equal(gammaCAccidental, norm.Gamma_c);
            Assert.Equal(1.0, norm.Gamma_s);
        }

        /// <summary>
        /// A class is found by the key the dialogs store, and it is the key of each norm's AswMinTable.
        /// </summary>
        [Fact]
        public void GetConcreteclassByName_FindsTableValuesAndKeysAswMinTable()
        {
            Betonklasse klasse = Betonfestigkeiten.GetConcreteclassByName("C3037");

            Assert.Equal("C30/37", Betonfestigkeiten.ConcreteClassDictionary[klasse.ShortName]);
            Assert.Equal(30, klasse.fck);
            Assert.Equal(2.9, klasse.fctm);
            Assert.Equal(33000, klasse.Ecm);
            // Only the compact key works as a lookup, so the display form with a slash gives null.
            Assert.Null(Betonfestigkeiten.GetConcreteclassByName("C30/37"));
            // The two norms fill AswMinTable with different formulas, one from sqrt(fck) and one
            // from fctm, keyed by the same class object.
            Assert.Equal(0.08 * Math.Sqrt(30) / 500 * 1000, NormHandler.Instance.GetNorm(NormType.EUROCODE, false).AswMinTable[klasse], 9);
            Assert.Equal(0.16 * 2.9 / 500 * 1000, NormHandler.Instance.GetNorm(NormType.NAD, false).AswMinTable[klasse], 9);
        }

        /// <summary>
        /// Every key the bending design computes for 0.01 &lt;= mu &lt; 0.30 exists.
        /// </summary>
        [Fact]
        public void OmegaTable_HasEveryKeyTheDesignLooksUp()
        {
            // For i = 100..2999, mu runs from 0.0100 to 0.2999; for mu = 0.2999, floor gives 0.29
            // and ceiling gives 0.30, so keys 0.01 through 0.30 must exist.
            for (int i = 100; i < 3000; i++)
            {
                // Rounding to four places removes floating noise from i / 10000.0 before scaling
                // by 100.
                double mu = Math.Round(i / 10000.0, 4);
                Assert.True(Bemessung.omegaTable.ContainsKey(Math.Floor(100 * mu) / 100));
                Assert.True(Bemessung.omegaTable.ContainsKey(Math.Ceiling(100 * mu) / 100));
            }
            Assert.Equal(0.1056, Bemessung.omegaTable[0.10][0], 4);
        }

        [Fact]
        public void StringCompression_RoundTripsAndRejectsPlainXml()
        {
            string xml = "<?xml version=\"1.0\"?><PolluxSaveFile Locale=\"de-DE\"><Name>Fläche Ä 1,5</Name></PolluxSaveFile>";

            Assert.Equal(xml, StringCompression.DecompressString(StringCompression.CompressString(xml)));
            // Plain XML is not valid compressed input, so decompressing it throws.
            Assert.ThrowsAny<Exception>(() => StringCompression.DecompressString(xml));
        }

        [Fact]
        public void GetHeatmapRgb_ClampsOutOfRangeAndGivesGreyForNaN()
        {
            // Inputs outside the range clamp to the end colours, and NaN gives grey.
            Assert.Equal(new byte[] { 0, 0, 255 }, ImageHelper.GetHeatmapRgb(-0.5));
            Assert.Equal(new byte[] { 255, 0, 0 }, ImageHelper.GetHeatmapRgb(double.PositiveInfinity));
            Assert.Equal(new byte[] { 128, 128, 128 }, ImageHelper.GetHeatmapRgb(double.NaN));
        }

        /// <summary>
        /// Heatmaps of load cases read LFKDisplayUnit, which SetLFKDisplayUnit derives from the load case unit.
        /// </summary>
        [Theory]
        [InlineData(LFResultDisplayUnit.M_xxQuer, LFKResultDisplayUnit.FeldM_xxQuer)]
        [InlineData(LFResultDisplayUnit.V, LFKResultDisplayUnit.FeldV)]
        [InlineData(LFResultDisplayUnit.Vy, LFKResultDisplayUnit.Schubkraft_y)]
        [InlineData(LFResultDisplayUnit.Setzung, LFKResultDisplayUnit.Setzung)]
        [InlineData(LFResultDisplayUnit.MXY, LFKResultDisplayUnit.StützM_xx)]
        public void SetLFKDisplayUnit_MapsLoadCaseUnit(LFResultDisplayUnit lfUnit, LFKResultDisplayUnit expected)
        {
            // SetLFKDisplayUnit reads LFDisplayUnit, so it has to be set first.
            ViewManager.Instance.LFDisplayUnit = lfUnit;
            ViewManager.Instance.SetLFKDisplayUnit();

            Assert.Equal(expected, ViewManager.Instance.LFKDisplayUnit);
        }
    }
}
