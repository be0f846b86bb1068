/*
 * Checks the APlusProperties fluid against case files in the stub's text format: propane and
 * n-butane, or pure propane, written to the temp folder. Most tests flash the equimolar mixture to
 * its two-phase state at T0 and P0. They then check that other flashes find that state again and
 * that phase properties sit where a mixture of light hydrocarbons puts them. The asserts fix the
 * units the fluid reports for a case written in K and Pa: temperature in C and pressure in kPa.
 * The last test calls the shared data provider directly and checks that failures come back as an
 * unsuccessful result, not an exception.
 */
using System;
using System.IO;
using System.Linq;
using BelneLia.AspenCxs.CxsViewModel;
using BelneLia.EquipmentAnalysis.Properties.AspenPlus;
using PSVSizingEngine;
using Xunit;

namespace AspenPlusProperties.Tests
{
    // Each test opens a case file that it writes, through new APlusProperties(path) as a caller does.
    public class APlusPropertiesTests
    {
        /// <summary>
        /// The fields after the keyword are alias (at most 8 characters, else the case reader
        /// throws), molecular weight in kg/kmol, Tc in K, Pc in Pa, acentric factor and ideal-gas
        /// Cp in J/(kmol K); callers append the mole fraction as the sixth number.
        /// </summary>
        private const String Propane = "component C3 44.097 369.83 4248000 0.152 73600";
        private const String Butane = "component NC4 58.123 425.12 3796000 0.200 98500";
        // The case's initial state: 26.85 C and 500 kPa, inside the two-phase region.
        private const Double T0 = 26.85, P0 = 500;

        /// <summary>
        /// A fresh GUID file name per case keeps the data provider, which keeps each case open per
        /// path, from handing one test a case another test opened; temperature is written in K and
        /// pressure in Pa.
        /// </summary>
        private static String WriteCase(String temperature, String pressure, params String[] components)
        {
            String path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".case");
            File.WriteAllLines(path, new[] { "temperature " + temperature, "pressure " + pressure }.Concat(components));
            return path;
        }

        private static APlusProperties OpenMixture()
        {
            // 300 K and 500000 Pa are T0 and P0. There the stub's vapor pressures give K values of
            // about 2.0 for C3 and 0.52 for NC4, so Rachford-Rice is positive at a vapor fraction
            // of 0 and negative at 1, between bubble and dew points.
            return new APlusProperties(WriteCase("300", "500000", Propane + " 0.5", Butane + " 0.5"));
        }

        // The mixture flashed at the case's state.
        private static APlusProperties TwoPhase()
        {
            APlusProperties fluid = OpenMixture();
            // Asserting here stops a test at its setup when the flash fails, instead of at a later
            // property that would read NaN.
            Assert.True(fluid.TPFlash(T0, P0));
            return fluid;
        }

        [Fact]
        public void OpeningACaseReadsItsComponentsAndInitialState()
        {
            APlusProperties fluid = OpenMixture();
            Assert.True(fluid.IsFluidReady());
            // Component indexes start at 0 in case-file order; molecular weights come back
            // unchanged in kg/kmol.
            Assert.Equal(44.097, fluid.get_ComponentMolecularWeight(0), 9);
            Assert.Equal(58.123, fluid.get_ComponentMolecularWeight(1), 9);
            // The reset state is reported in C and kPa: 300 K minus 273.15 is 26.85, and 500000 Pa
            // is 500 kPa.
            Assert.True(fluid.ResetFluid());
            Assert.Equal(T0, fluid.Temperature(), 6);
            Assert.Equal(P0, fluid.Pressure(), 6);
            Assert.Equal(0.5, fluid.get_Composition(1), 9);
        }

        [Fact]
        public void ResetReinitializeAndSwitchingCaseReturnToTheCasesState()
        {
            APlusProperties fluid = TwoPhase();
            // Flashing the vapor alone replaces the working composition with the vapor's, so
            // reading 0.5 after the reset shows the reset restored the feed.
            Assert.True(fluid.TPFlashVapor(80, 200));
            Assert.True(fluid.ResetFluid());
            Assert.Equal(0.5, fluid.get_Composition(0), 9);
            Assert.Equal(T0, fluid.Temperature(), 6);

            Assert.True(fluid.TPFlashVapor(80, 200));
            // ReinitializeFluid returns nothing, so the composition and pressure read afterwards
            // are the only check that it restored the case's state.
            fluid.ReinitializeFluid();
            Assert.Equal(0.5, fluid.get_Composition(0), 9);
            Assert.Equal(P0, fluid.Pressure(), 6);

            String propaneCase = WriteCase("250", "2000000", Propane + " 1");
            IPSVCXSModel model = fluid;
            // Setting the path through the interface switches the case, but the new state shows
            // only after ResetFluid: one component, and 250 K read back as -23.15 C.
            model.CXSDataPath = propaneCase;
            Assert.Equal(propaneCase, model.CXSDataPath);
            Assert.True(fluid.ResetFluid());
            Assert.Equal(1, fluid.NumberOfComponents());
            Assert.Equal(-23.15, fluid.Temperature(), 6);
            fluid.Dispose();
            // After Dispose the fluid reports a failed reset by returning false, not by throwing.
            Assert.False(fluid.ResetFluid());
        }

        [Fact]
        public void TPFlashGivesTwoPhasesInsideTheEnvelopeAndVaporAboveIt()
        {
            APlusProperties fluid = TwoPhase();
            // With the stub's model this state has a vapor fraction of about 0.54.
            Assert.InRange(fluid.VaporFraction(), 0.01, 0.99);
            Assert.Equal(T0, fluid.Temperature(), 6);
            // At 100 C and P0 the stub's K values are about 9 for C3 and 3.1 for NC4, both above
            // 1, so the mixture is past its dew point and flashes to all vapor.
            Assert.True(fluid.TPFlashOverall(100, P0));
            Assert.Equal(1.0, fluid.VaporFraction());
        }

        [Fact]
        public void PHFlashesReturnTheTemperatureOfTheirEnthalpy()
        {
            APlusProperties fluid = TwoPhase();
            // Mass enthalpy times molecular weight gives the molar enthalpy PHFlash takes; the TP
            // flash to 60 C and 300 kPa moves the fluid away, so the PH flashes must recover T0
            // from the enthalpy instead of keeping it.
            Double h = fluid.OverallMassEnthalpy() * fluid.OverallMolecularWeight();
            Assert.True(fluid.TPFlash(60, 300));
            Assert.True(fluid.PHFlash(P0, h));
            Assert.Equal(T0, fluid.Temperature(), 4);
            Assert.True(fluid.PHFlashOverall(P0, h));
            Assert.Equal(T0, fluid.Temperature(), 4);

            Double massEnthalpy = fluid.OverallMassEnthalpy();
            // The isenthalpic flash keeps the overall mass enthalpy and takes the new pressure;
            // for this boiling mixture the temperature falls below T0.
            Assert.True(fluid.IsenthalpicFlash(200));
            Assert.Equal(200, fluid.Pressure(), 6);
            Assert.Equal(massEnthalpy, fluid.OverallMassEnthalpy(), 4);
            Assert.True(fluid.Temperature() < T0);
        }

        [Fact]
        public void PSFlashesReturnTheTemperatureOfTheirEntropy()
        {
            APlusProperties fluid = TwoPhase();
            Double s = fluid.OverallMassEntropy() * fluid.OverallMolecularWeight();
            Assert.True(fluid.TPFlash(60, 300));
            Assert.True(fluid.PSFlash(P0, s));
            Assert.Equal(T0, fluid.Temperature(), 4);
            Assert.True(fluid.PSFlashOverall(P0, s));
            Assert.Equal(T0, fluid.Temperature(), 4);

            Double massEntropy = fluid.OverallMassEntropy();
            Assert.True(fluid.IsentropicFlash(200));
            Assert.Equal(massEntropy, fluid.OverallMassEntropy(), 6);
            Double t = fluid.Temperature();
            Assert.True(t < T0);
            // A further expansion to 100 kPa must also succeed and end colder than the 200 kPa
            // state.
            Assert.True(fluid.IsentropicFlashFire(100));
            Assert.True(fluid.Temperature() < t);

            // The entropy stored from a chosen phase is the one flashed.
            fluid = TwoPhase();
            // The vapor's molar entropy is read before storing the vapor fractions. The isentropic
            // flash at the unchanged P0 must land on it, so the stored entropy is the vapor's and
            // not the overall one.
            Double vaporEntropy = fluid.VaporMassEntropy() * fluid.VaporMolecularWeight();
            Assert.True(fluid.StoreFireFractions(FluidPhaseSelection.Vapor));
            Assert.True(fluid.IsentropicFlash(P0));
            Assert.Equal(vaporEntropy, fluid.OverallMassEntropy() * fluid.OverallMolecularWeight(), 4);
        }

        [Fact]
        public void PVFlashesFindTheBubbleDewAndGivenVaporFractionTemperatures()
        {
            APlusProperties fluid = TwoPhase();
            Double vf = fluid.VaporFraction();
            // Flashing at the vapor fraction the TP flash found must give back T0 to four places.
            Assert.True(fluid.PVFlash(P0, vf));
            Assert.Equal(T0, fluid.Temperature(), 4);
            // A vapor fraction of 0 gives the bubble point and 1 the dew point, and these two
            // temperatures bracket T0 for a two-phase state.
            Assert.True(fluid.PVFlashOverall(P0, 0.0));
            Double bubble = fluid.Temperature();
            Assert.Equal(0.0, fluid.VaporFraction());
            Assert.True(fluid.PVFlash(P0, 1.0));
            Assert.True(bubble < T0 && T0 < fluid.Temperature());
        }

        [Fact]
        public void TVFlashesReturnThePressureOfTheirVaporFraction()
        {
            APlusProperties fluid = TwoPhase();
            Double vf = fluid.VaporFraction();
            Assert.True(fluid.TVFlash(T0, vf));
            Assert.Equal(P0, fluid.Pressure(), 3);
            // At fixed T0, a vapor fraction of 0 needs the bubble pressure, which lies above the
            // P0 that gave a two-phase state.
            Assert.True(fluid.TVFlashOverall(T0, 0.0));
            Assert.True(fluid.Pressure() > P0);
            // A vapor fraction of 2 has no solution.
            Assert.False(fluid.TVFlash(T0, 2.0));
        }

        [Fact]
        public void FlashingOnePhaseFlashesItsComposition()
        {
            APlusProperties fluid = TwoPhase();
            Double[] vapor = fluid.VaporComposition;
            // The equilibrium vapor, flashed alone at the same T and P, is saturated vapor, so its
            // vapor fraction is 1 and its composition becomes the overall one.
            Assert.True(fluid.TPFlashVapor(T0, P0));
            Assert.Equal(vapor[0], fluid.get_Composition(0), 9);
            Assert.Equal(1.0, fluid.VaporFraction(), 6);

            fluid = TwoPhase();
            // The equilibrium liquid is leaner in the lighter C3 than the feed, and flashed alone
            // it sits at its bubble point with no vapor.
            Assert.True(fluid.TPFlashLiquid(T0, P0));
            Assert.True(fluid.get_Composition(0) < 0.5);
            Assert.Equal(0.0, fluid.VaporFraction(), 6);

            fluid = TwoPhase();
            // Each phase is saturated at the state it came from, so at P0 the liquid boils and the
            // vapor condenses at T0.
            Assert.True(fluid.PVFlashLiquid(P0, 0.0));
            Assert.Equal(T0, fluid.Temperature(), 4);
            fluid = TwoPhase();
            Assert.True(fluid.PVFlashVapor(P0, 1.0));
            Assert.Equal(T0, fluid.Temperature(), 4);

            fluid = TwoPhase();
            // The liquid's own molar enthalpy at P0 likewise flashes back to T0.
            Double h = fluid.LiquidMassEnthalpy() * fluid.LiquidMolecularWeight();
            Assert.True(fluid.PHFlashLiquid(P0, h));
            Assert.Equal(T0, fluid.Temperature(), 4);
        }

        [Fact]
        public void FireFlashesUseTheStoredFractions()
        {
            APlusProperties fluid = TwoPhase();
            Double[] vapor = fluid.VaporComposition;
            // With no phase named, the stored composition is the vapor's, as the comparison with
            // the vapor's C3 fraction shows; the fire flashes then work on that composition.
            Assert.True(fluid.StoreFireFractions());
            Assert.Equal(vapor[0], fluid.get_StoredComposition(0), 9);
            Assert.True(fluid.TPFlashFire(T0, P0));
            Assert.Equal(vapor[0], fluid.get_Composition(0), 9);
            // The stored vapor is saturated at T0 and P0, so its dew point at P0 is T0.
            Assert.True(fluid.PVFlashFire(P0, 1.0));
            Assert.Equal(T0, fluid.Temperature(), 4);

            fluid = TwoPhase();
            // Naming a phase picks the composition stored: the liquid's, with under half C3, or
            // the feed's 0.5.
            Assert.True(fluid.StoreFireFractions(FluidPhaseSelection.Liquid));
            Assert.True(fluid.get_StoredComposition(0) < 0.5);
            Assert.True(fluid.StoreFireFractions(FluidPhaseSelection.Overall));
            Assert.Equal(0.5, fluid.get_StoredComposition(0), 9);
        }

        [Fact]
        public void RevertingRestoresTheStoredOverallFractions()
        {
            APlusProperties fluid = TwoPhase();
            Double vf = fluid.VaporFraction();
            // The feed fractions are stored before the vapor-only flash overwrites them; after the
            // revert, a TP flash at the same state must give both the feed composition and the
            // first vapor fraction.
            Assert.True(fluid.StoreOverallFractions());
            Assert.True(fluid.TPFlashVapor(T0, P0));
            Assert.True(fluid.RevertOverallFractions());
            Assert.True(fluid.TPFlash(T0, P0));
            Assert.Equal(0.5, fluid.get_Composition(0), 9);
            Assert.Equal(vf, fluid.VaporFraction(), 6);
        }

        [Fact]
        public void SetLiquidVaporRatioRecombinesThePhasesAtTheVaporFraction()
        {
            APlusProperties fluid = TwoPhase();
            // Recombining liquid and vapor at 0.5 puts the new feed on the same tie line, so a TP
            // flash at the same T and P yields the same two phases, now at a vapor fraction of
            // 0.5.
            Assert.True(fluid.SetLiquidVaporRatio(0.5));
            Assert.True(fluid.TPFlash(T0, P0));
            Assert.Equal(0.5, fluid.VaporFraction(), 6);

            // This overload takes T0 and P0 explicitly and is checked the same way at 0.25.
            Assert.True(fluid.SetLiquidVaporRatio(0.25, T0, P0));
            Assert.True(fluid.TPFlash(T0, P0));
            Assert.Equal(0.25, fluid.VaporFraction(), 6);
        }

        [Fact]
        public void SetLiquidVaporRatioBeyondEitherEndTakesOnePhase()
        {
            APlusProperties fluid = TwoPhase();
            Double[] vapor = fluid.VaporComposition;
            // A ratio above 1 takes the vapor alone as the new feed; a ratio below 0 takes the
            // liquid alone, which at T0 and P0 sits at its bubble point with no vapor.
            Assert.True(fluid.SetLiquidVaporRatio(1.5));
            Assert.True(fluid.TPFlash(T0, P0));
            Assert.Equal(vapor[0], fluid.get_Composition(0), 9);

            fluid = TwoPhase();
            Assert.True(fluid.SetLiquidVaporRatio(-0.5));
            Assert.True(fluid.TPFlash(T0, P0));
            Assert.Equal(0.0, fluid.VaporFraction(), 6);
        }

        [Fact]
        public void OverallPropertiesLieBetweenThoseOfThePhases()
        {
            APlusProperties fluid = TwoPhase();
            Assert.Equal(P0, fluid.Pressure(), 6);
            // The overall molecular weight is the mole-fraction average, 51.11 kg/kmol.
            Assert.Equal(0.5 * 44.097 + 0.5 * 58.123, fluid.OverallMolecularWeight(), 9);
            // The vapor is richer in the lighter C3, so its mass fraction lies below its mole
            // fraction.
            Assert.InRange(fluid.VaporMassFraction(), 0.01, fluid.VaporFraction());
            // Overall values must lie between the two phases' values, since the overall fluid is a
            // mix of the two; the heat capacity bounds are taken either way round.
            Assert.InRange(fluid.OverallDensity(), fluid.VaporMassDensity(), fluid.LiquidMassDensity());
            Assert.InRange(fluid.OverallMassEnthalpy(), fluid.LiquidMassEnthalpy(), fluid.VaporMassEnthalpy());
            Assert.InRange(fluid.OverallMassEntropy(), fluid.LiquidMassEntropy(), fluid.VaporMassEntropy());
            Double cpl = fluid.LiquidMassHeatCapacity(), cpv = fluid.VaporMassHeatCapacity();
            Assert.InRange(fluid.OverallMassHeatCapacity(), Math.Min(cpl, cpv), Math.Max(cpl, cpv));
        }

        [Fact]
        public void LiquidPropertiesAreThoseOfALightHydrocarbonLiquid()
        {
            APlusProperties fluid = TwoPhase();
            // The liquid is richer in NC4, so its molecular weight lies between the feed's 51.11
            // and butane's 58.123. The ranges imply density in kg/m3, heat capacity in kJ/(kg K),
            // viscosity in mPa.s and surface tension in mN/m.
            Assert.InRange(fluid.LiquidMolecularWeight(), fluid.OverallMolecularWeight(), 58.123);
            Assert.InRange(fluid.LiquidMassDensity(), 400, 700);
            Assert.True(fluid.LiquidMassEnthalpy() < fluid.VaporMassEnthalpy());
            Assert.True(fluid.LiquidMassEntropy() < fluid.VaporMassEntropy());
            Assert.InRange(fluid.LiquidMassHeatCapacity(), 1, 4);
            Assert.InRange(fluid.LiquidViscosity(), 0.05, 0.5);
            Assert.InRange(fluid.LiquidSurfaceTension(), 2, 30);
        }

        [Fact]
        public void VaporPropertiesAreThoseOfALightHydrocarbonGas()
        {
            APlusProperties fluid = TwoPhase();
            // With the stub's model the vapor is about 65 % C3, with a molecular weight near 49
            // and a Z of about 0.90, so p M / (Z R T) = 500000 × 49 / (0.90 × 8314 × 300) gives
            // about 11 kg/m3.
            Assert.InRange(fluid.VaporMolecularWeight(), 44.097, fluid.OverallMolecularWeight());
            Assert.InRange(fluid.VaporMassDensity(), 1, 50);
            Assert.True(fluid.VaporMassEnthalpy() > fluid.LiquidMassEnthalpy());
            Assert.InRange(fluid.VaporMassHeatCapacity(), 1, 4);
            Assert.InRange(fluid.VaporViscosity(), 0.005, 0.02);
            Assert.InRange(fluid.VaporZFactor(), 0.7, 1.0);
            Double[] y = fluid.VaporComposition;
            Assert.Equal(1.0, y.Sum(), 9);
            Assert.True(y[0] > 0.5);
        }

        [Fact]
        public void CriticalPressuresArePseudoCriticalOrNaN()
        {
            APlusProperties fluid = TwoPhase();
            Double overall = fluid.OverallPseudoCriticalPressure();
            // Pseudo-critical pressures are in kPa; the mole-fraction average on the feed gives
            // about 4022. The NC4-rich liquid lies below it and the C3-rich vapor above.
            Assert.InRange(overall, 3796, 4248);
            Assert.InRange(overall, fluid.LiquidPseudoCriticalPressure(), fluid.VaporPseudoCriticalPressure());
            Assert.Equal(overall, fluid.OverallCriticalPressure());
            Assert.Equal(fluid.LiquidPseudoCriticalPressure(), fluid.LiquidCriticalPressure());
            Assert.Equal(fluid.VaporPseudoCriticalPressure(), fluid.VaporCriticalPressure());

            Boolean rigorous;
            // Asking for the rigorous value sets rigorous to true yet still gives NaN, as do the
            // true critical pressures; without the request, critical pressures equal the
            // pseudo-critical ones.
            Assert.True(Double.IsNaN(fluid.OverallCriticalPressure(out rigorous, true)));
            Assert.True(rigorous);
            Assert.True(Double.IsNaN(fluid.LiquidCriticalPressure(out rigorous, true)));
            Assert.True(Double.IsNaN(fluid.VaporCriticalPressure(out rigorous, true)));
            Assert.True(Double.IsNaN(fluid.OverallTrueCriticalPressure()));
            Assert.True(Double.IsNaN(fluid.LiquidTrueCriticalPressure()));
            Assert.True(Double.IsNaN(fluid.VaporTrueCriticalPressure()));
        }

        [Fact]
        public void HeatCapacityRatiosAreThoseOfAPolyatomicGas()
        {
            APlusProperties fluid = TwoPhase();
            // With the stub's Cp/Cv as cp / (cp - R), the feed's 86050 J/(kmol K) gives about
            // 1.11, which each of the three methods must stay near.
            Assert.InRange(fluid.Cp_Cv_Ideal(), 1.05, 1.3);
            Assert.InRange(fluid.Cp_Cv_SemiIdeal(), 1.05, 1.3);
            Assert.InRange(fluid.Cp_Cv_Rigorous(), 1.05, 1.3);
        }

        [Fact]
        public void HeatOfVaporizationOfAMixtureIsPositive()
        {
            APlusProperties fluid = TwoPhase();
            Double hvap = fluid.HeatOfVaporization();
            Assert.True(hvap > 0 && !Double.IsInfinity(hvap));
        }

        [Fact]
        public void HeatOfVaporizationOfOneComponentIsPerKmolBelowItsCriticalTemperature()
        {
            // At 0 C propane's vapor pressure in the stub is about 475 kPa, below 1000 kPa, so it
            // is liquid. A R Tc = 6.19 × 8314.46 × 369.83 ≈ 1.9e7 J/kmol falls in the range as
            // about 19000 kJ/kmol.
            var fluid = new APlusProperties(WriteCase("250", "2000000", Propane + " 1"));
            Assert.True(fluid.TPFlash(0, 1000));
            Assert.InRange(fluid.HeatOfVaporization(), 10000, 30000);
            // 120 C is above propane's Tc of 96.68 C; at 10000 kPa it flashes with no vapor, and a
            // heat of vaporization above Tc is expected to be NaN.
            Assert.True(fluid.TPFlash(120, 10000));
            Assert.Equal(0.0, fluid.VaporFraction());
            Assert.True(Double.IsNaN(fluid.HeatOfVaporization()));
        }

        [Fact]
        public void ComponentsAreNamedByTheirAliases()
        {
            APlusProperties fluid = TwoPhase();
            Assert.Equal(2, fluid.NumberOfComponents());
            // Names are the case's aliases in case-file order.
            Assert.Equal("C3", fluid.get_ComponentName(0));
            Assert.Equal("NC4", fluid.get_ComponentName(1));
            Assert.Equal(0.5, fluid.get_Composition(1), 9);
        }

        [Fact]
        public void AFlashWithNoSolutionFailsAndLeavesNoProperties()
        {
            APlusProperties fluid = TwoPhase();
            // A molar enthalpy of 1e9 lies beyond the temperatures the flash searches, so it
            // fails. Afterwards every property reads NaN and the vapor composition is null, with
            // nothing kept from the earlier flash.
            Assert.False(fluid.PHFlash(P0, 1e9));
            Assert.True(Double.IsNaN(fluid.Temperature()));
            Assert.True(Double.IsNaN(fluid.OverallMassEnthalpy()));
            Assert.True(Double.IsNaN(fluid.LiquidMassDensity()));
            Assert.True(Double.IsNaN(fluid.VaporViscosity()));
            Assert.Null(fluid.VaporComposition);
            // At 1e8 kPa no temperature in the search gives a vapor fraction of 0.5.
            Assert.False(fluid.PVFlash(1e8, 0.5));
        }

        [Fact]
        public void HarmlessMistakesGiveTheirDocumentedAnswers()
        {
            APlusProperties fluid = OpenMixture();
            // A freshly opened fluid has no flashed state and no stored fractions, so the
            // isentropic, fire and revert calls return false; after a reset, a NaN pressure still
            // makes each flash return false without throwing.
            Assert.False(fluid.IsentropicFlash(200));
            Assert.False(fluid.TPFlashFire(T0, P0));
            Assert.False(fluid.PVFlashFire(P0, 0.0));
            Assert.False(fluid.RevertOverallFractions());

            Assert.True(fluid.ResetFluid());
            Double h = fluid.OverallMassEnthalpy() * fluid.OverallMolecularWeight();
            Assert.False(fluid.IsenthalpicFlash(Double.NaN));
            Assert.False(fluid.IsentropicFlash(Double.NaN));
            Assert.False(fluid.PHFlash(Double.NaN, h));
        }

        [Fact]
        public void TheDataProviderFailsWithoutThrowingOnAMissingCaseOrMessage()
        {
            // Opening a missing file throws, and InvokeAction turns that into Succeeded false;
            // nothing is cached for that path.
            String missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".case");
            Assert.False(CxsCaseHelper.MyDataProvider.InvokeAction(missing, "SendMessage", false, "GetPropSystem").Succeeded);
            String path = WriteCase("300", "500000", Propane + " 1");
            // The case at this path opens and stays cached, but the unknown message makes the
            // action fail; the next call reuses that cached case and succeeds.
            Assert.False(CxsCaseHelper.MyDataProvider.InvokeAction(path, "SendMessage", false, "GetNothing").Succeeded);
            Assert.True(CxsCaseHelper.MyDataProvider.InvokeAction(path, "SendMessage", false, "GetPropSystem").Succeeded);
        }
    }
}
