/*
 * Picks the phase whose fractions StoreFireFractions keeps. Vapor is the default.
 */
namespace PSVSizingEngine
{
    public enum FluidPhaseSelection
    {
        Vapor,
        Liquid,
        Overall
    }
}
