/*
 * Sets out what the sizing engine needs from a fluid. Each flash returns whether it found a
 * solution and leaves the fluid at the resulting state. The property getters read that current
 * state, so a caller flashes first and reads afterwards. The Overall, Liquid, Vapor and Fire flash
 * variants choose which phase fractions the flash works on. StoreOverallFractions and
 * RevertOverallFractions bracket work that changes the fractions.
 */
using System;
using PSVSizingEngine;

namespace BelneLia.EquipmentAnalysis.Infrastructure
{
    // A fluid whose flashes and properties the PSV sizing engine asks for.
    // Temperature in degrees C, pressure in kPa, mass properties per kg.
    public interface IPPPFluid
    {
        /// <summary>
        /// Lets a caller check for a usable fluid before asking for flashes or properties.
        /// </summary>
        Boolean IsFluidReady();
        void BatchRetrieveProperties();
        Double get_ComponentMolecularWeight(Int32 Pos);
        String get_ComponentName(Int32 Pos);
        Double get_Composition(Int32 Pos);
        Double get_StoredComposition(Int32 Pos);
        Double[] VaporComposition { get; }
        Double HeatOfVaporization();
        Int32 NumberOfComponents();
        /// <summary>
        /// The out flag reports whether the rigorous method was used. forceRigorous asks for it,
        /// and by default it isn't forced.
        /// </summary>
        Double OverallCriticalPressure(out Boolean usedRigorousMethod, Boolean forceRigorous = false);
        Double OverallCriticalPressure();
        Double OverallDensity();
        Double OverallMassEnthalpy();
        Double OverallMassEntropy();
        Double OverallMassHeatCapacity();
        Double OverallMolecularWeight();
        Double OverallPseudoCriticalPressure();
        Double OverallTrueCriticalPressure();
        Double Pressure();
        Double Temperature();
        Double VaporFraction();
        Double LiquidCriticalPressure();
        Double LiquidCriticalPressure(out Boolean usedRigorousMethod, Boolean forceRigorous = false);
        Double LiquidMassDensity();
        Double LiquidMassEnthalpy();
        Double LiquidMassEntropy();
        Double LiquidMassHeatCapacity();
        Double LiquidMolecularWeight();
        Double LiquidPseudoCriticalPressure();
        Double LiquidSurfaceTension();
        Double LiquidTrueCriticalPressure();
        Double LiquidViscosity();
        Double Cp_Cv_Ideal();
        Double Cp_Cv_Rigorous();
        Double Cp_Cv_SemiIdeal();
        Double VaporCriticalPressure();
        Double VaporCriticalPressure(out Boolean usedRigorousMethod, Boolean forceRigorous = false);
        Double VaporMassDensity();
        Double VaporMassEnthalpy();
        Double VaporMassEntropy();
        Double VaporMassFraction();
        Double VaporMassHeatCapacity();
        Double VaporMolecularWeight();
        Double VaporPseudoCriticalPressure();
        Double VaporTrueCriticalPressure();
        Double VaporViscosity();
        Double VaporZFactor();
        /// <summary>
        /// Returns the fluid to its case's state. The example calls it before flashing and again
        /// between flashes.
        /// </summary>
        Boolean ResetFluid();
        void ReinitializeFluid();
        Boolean SetLiquidVaporRatio(Double VF, Double T, Double P);
        /// <summary>
        /// This overload passes only the vapour fraction, while the other one also takes
        /// temperature and pressure.
        /// </summary>
        Boolean SetLiquidVaporRatio(Double VF);
        /// <summary>
        /// Vapor is used unless the caller selects Liquid or Overall.
        /// </summary>
        Boolean StoreFireFractions(FluidPhaseSelection selectedPhase = FluidPhaseSelection.Vapor);
        Boolean StoreOverallFractions();
        Boolean RevertOverallFractions();
        /// <summary>
        /// Only the outlet pressure is given, so the enthalpy that is held comes from the fluid's
        /// current state.
        /// </summary>
        Boolean IsenthalpicFlash(Double pout);
        Boolean IsentropicFlash(Double pout);
        Boolean IsentropicFlashFire(Double pout);
        Boolean PSFlash(Double pout, Double s);
        Boolean PSFlashOverall(Double P, Double S);
        /// <summary>
        /// A Vf of 0.0 gives the bubble point at P, as the example uses it.
        /// </summary>
        Boolean PVFlash(Double P, Double Vf);
        Boolean PVFlashFire(Double P, Double VF);
        Boolean PVFlashLiquid(Double P, Double VF);
        Boolean PVFlashOverall(Double P, Double VF);
        Boolean PVFlashVapor(Double P, Double VF);
        Boolean PHFlash(Double pout, Double h);
        Boolean PHFlashLiquid(Double P, Double H);
        Boolean PHFlashOverall(Double P, Double H);
        Boolean TPFlash(Double t, Double p);
        Boolean TPFlashFire(Double t, Double p);
        Boolean TPFlashLiquid(Double T, Double P);
        Boolean TPFlashOverall(Double T, Double P);
        Boolean TPFlashVapor(Double T, Double P);
        Boolean TVFlash(Double t, Double Vf);
        Boolean TVFlashOverall(Double T, Double VF);
    }
}
