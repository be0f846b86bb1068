/*
 * Phase regimes. A vapour fraction maps only to Liquid, Vapor or TwoPhase.
 */
namespace PSVSizingEngine
{
    public enum FluidPhaseRegime
    {
        Liquid,
        Vapor,
        PseudoVapor,
        TwoPhase,
        Overall
    }
}
