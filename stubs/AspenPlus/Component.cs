// Stand-in for Aspen Plus: one component of a case, with the constants of the stand-in's simple model.
using System;

namespace AspenPlus
{
    public class Component
    {
        public const Double R = 8314.4621; // J/(kmol * K)

        public readonly String Alias;
        public readonly Double Mw;    // kg/kmol
        public readonly Double Tc;    // K
        public readonly Double Pc;    // Pa
        public readonly Double Omega; // acentric factor
        public readonly Double Cp;    // ideal-gas heat capacity, J/(kmol * K)
        public readonly Double A;     // slope of ln(Psat) against Tc/T

        public Component(String alias, Double mw, Double tc, Double pc, Double omega, Double cp)
        {
            Alias = alias;
            Mw = mw;
            Tc = tc;
            Pc = pc;
            Omega = omega;
            Cp = cp;
            A = 5.373 * (1 + omega);
        }

        // Vapor pressure in Pa at t in K.
        public Double Psat(Double t)
        {
            return Pc * Math.Exp(A * (1 - Tc / t));
        }

        // Heat of vaporization in J/kmol.
        public Double Dhv
        {
            get { return A * R * Tc; }
        }
    }
}
