/*
 * Runs one case file through three flashes and prints temperature, pressure, vapour fraction and
 * phase properties after each. It exits with 2 on bad usage and 0 otherwise.
 */
using System;
using BelneLia.EquipmentAnalysis.Properties.AspenPlus;

namespace Example
{
    // Opens the case file named on the command line, resets it to the case's state, then prints a TP
    // flash at that state, an isenthalpic flash to half its pressure and a bubble-point flash.
    public static class Program
    {
        public static Int32 Main(String[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <case file>");
                return 2;
            }
            // The using block disposes the fluid even if a flash or a print throws.
            using (var fluid = new APlusProperties(args[0]))
            {
                fluid.ResetFluid();
                // Both values are read once, after the reset, so the flashes that follow can't
                // change them.
                Double t = fluid.Temperature(), p = fluid.Pressure();
                Print("TP flash", fluid.TPFlash(t, p), fluid);
                // Starts from the state the TP flash left. With p at 500 kPa the outlet pressure
                // is 250 kPa.
                Print("Isenthalpic flash to half the pressure", fluid.IsenthalpicFlash(p / 2), fluid);
                // Without this reset the bubble point would start from the half-pressure state
                // instead of the case's own.
                fluid.ResetFluid();
                Print("Bubble point at the case's pressure", fluid.PVFlash(p, 0.0), fluid);
            }
            return 0;
        }

        /// <summary>
        /// Prints the fluid's current state even when succeeded is false, so a failed flash still
        /// shows figures.
        /// </summary>
        private static void Print(String flash, Boolean succeeded, APlusProperties fluid)
        {
            Console.WriteLine("{0}: {1}", flash, succeeded ? "converged" : "no solution");
            Console.WriteLine("  T {0:F2} C, P {1:F1} kPa, vapour fraction {2:F4}",
                fluid.Temperature(), fluid.Pressure(), fluid.VaporFraction());
            Console.WriteLine("  density (kg/m3): overall {0:F2}, liquid {1:F2}, vapour {2:F2}",
                fluid.OverallDensity(), fluid.LiquidMassDensity(), fluid.VaporMassDensity());
            Console.WriteLine("  enthalpy (kJ/kg): overall {0:F2}, liquid {1:F2}, vapour {2:F2}",
                fluid.OverallMassEnthalpy(), fluid.LiquidMassEnthalpy(), fluid.VaporMassEnthalpy());
            Console.WriteLine("  Cp (kJ/kg/K) {0:F3}, viscosity (cP): liquid {1:F4}, vapour {2:F5}, vapour Z {3:F4}",
                fluid.OverallMassHeatCapacity(), fluid.LiquidViscosity(), fluid.VaporViscosity(), fluid.VaporZFactor());
        }
    }
}
