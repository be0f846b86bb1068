using System;

namespace PSVSizingEngine
{
    public static class PSVDictionaries
    {
        // Vapor at a vapor fraction of 1 and above, Liquid at 0 and below, TwoPhase between.
        public static FluidPhaseRegime GetPhaseFromVaporFraction(Double vaporFraction)
        {
            if (vaporFraction >= 1.0) return FluidPhaseRegime.Vapor;
            if (vaporFraction <= 0.0) return FluidPhaseRegime.Liquid;
            return FluidPhaseRegime.TwoPhase;
        }
    }
}
