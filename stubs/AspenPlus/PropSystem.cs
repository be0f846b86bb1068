// Stand-in for Aspen Plus: the property system of a case (APVCOMLib.APVPropSystem). An ideal solution
// with simple correlations (README.md); its flashes and properties are not Aspen's own results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using APVCOMLib;

namespace AspenPlus
{
    public class PropSystem : APVPropSystem
    {
        private const Double R = Component.R;
        private const Double Tref = 298.15, Pref = 101325;
        private const Int32 S_OK = 0, NoSolution = 1;
        private const Int32 Enthalpy = 0, Entropy = 1, Volume = 2;
        private static readonly String[] PropertyNames =
            { "MW", "TCMX", "PCMX", "DHVL", "CPIGMX", "CPMX", "CPMX-M", "CPCVMX", "ZMX", "MUMX", "SIGMAMX" };

        private readonly Component[] _components;
        private readonly Dictionary<cDIAGTYPE, cDIAGLEVEL> _diagLevels = new Dictionary<cDIAGTYPE, cDIAGLEVEL>();
        private Int32 _maxIterations;
        private Double _tolerance;

        // The state of a flash: the phases at t, p and vapor fraction v, with their
        // enthalpy (J/kmol), entropy (J/(kmol * K)) and molar volume (m3/kmol) by index.
        private class State
        {
            public Double T, P, V;
            public Double[] X, Y, Liquid, Vapor;

            public Double Overall(Int32 index)
            {
                return V * Vapor[index] + (1 - V) * Liquid[index];
            }
        }

        public PropSystem(Component[] components)
        {
            _components = components;
        }

        #region Flashes
        // Flashes the overall phase's composition; 0 on success, NoSolution where no solution is
        // found or an input of the flash is missing. The phases are left as they were on failure.
        public Int32 CalcPhaseEquilibrium1(APVPhaseCollection phases, cFLASHTYPE flashType, cVALIDPHASE validPhases,
            Int32 maxIterations, Double tolerance)
        {
            _maxIterations = maxIterations == Phase.IMISS ? 200 : maxIterations;
            _tolerance = tolerance == Phase.RMISS ? 1e-10 : tolerance;
            APVPhase overall = phases.GetPhaseReference(cPHASELABEL.cplOverall);
            Double t = Get(overall, cPHASEVARIABLE.cpvTemperature);
            Double p = Get(overall, cPHASEVARIABLE.cpvPressure);
            Double v = Get(overall, cPHASEVARIABLE.cpvVfrac);
            Double[] z = new Double[_components.Length];
            overall.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, z, z.Length);
            if (z.Contains(Phase.RMISS)) return NoSolution;

            switch (flashType)
            {
                case cFLASHTYPE.cftTP:
                    if (t == Phase.RMISS || p == Phase.RMISS) return NoSolution;
                    v = VaporFraction(z, t, p);
                    break;
                case cFLASHTYPE.cftPV:
                    if (p == Phase.RMISS || v == Phase.RMISS) return NoSolution;
                    t = Bisect(temp => RachfordRice(KValues(temp, p), z, v), LowTemperature(), HighTemperature());
                    break;
                case cFLASHTYPE.cftTV:
                    if (t == Phase.RMISS || v == Phase.RMISS) return NoSolution;
                    Double[] psat = _components.Where((c, i) => z[i] > 0).Select(c => Math.Log(c.Psat(t))).ToArray();
                    p = Math.Exp(Bisect(lnp => RachfordRice(KValues(t, Math.Exp(lnp)), z, v), psat.Min() - 1, psat.Max() + 1));
                    break;
                case cFLASHTYPE.cftPQ:
                case cFLASHTYPE.cftPS:
                    Int32 index = flashType == cFLASHTYPE.cftPQ ? Enthalpy : Entropy;
                    Double target = Get(overall, index == Enthalpy ? cPHASEVARIABLE.cpvEnthalpy : cPHASEVARIABLE.cpvEntropy);
                    if (p == Phase.RMISS || target == Phase.RMISS) return NoSolution;
                    // A single component inside the two-phase region: lever rule at its saturation temperature.
                    t = SaturationTemperature(z, p);
                    State saturated = Double.IsNaN(t) ? null : Equilibrium(z, t, p, 0);
                    if (saturated != null && target >= saturated.Liquid[index] && target <= saturated.Vapor[index])
                    {
                        v = (target - saturated.Liquid[index]) / (saturated.Vapor[index] - saturated.Liquid[index]);
                        break;
                    }
                    t = Bisect(temp => Equilibrium(z, temp, p, VaporFraction(z, temp, p)).Overall(index) - target,
                        LowTemperature(), HighTemperature());
                    v = VaporFraction(z, t, p);
                    break;
                default:
                    return NoSolution;
            }
            if (Double.IsNaN(t) || Double.IsNaN(p) || Double.IsNaN(v)) return NoSolution;

            State state = Equilibrium(z, t, p, v);
            SetPhase(phases.GetPhaseReference(cPHASELABEL.cplLiquid), state, 0, state.X, state.Liquid);
            SetPhase(phases.GetPhaseReference(cPHASELABEL.cplVapor), state, 1, state.Y, state.Vapor);
            SetPhase(overall, state, v, z, new[] { state.Overall(Enthalpy), state.Overall(Entropy), state.Overall(Volume) });
            return S_OK;
        }

        private Double[] KValues(Double t, Double p)
        {
            return _components.Select(c => c.Psat(t) / p).ToArray();
        }

        private static Double RachfordRice(Double[] k, Double[] z, Double v)
        {
            Double sum = 0;
            for (int i = 0; i < z.Length; i++)
            {
                sum += z[i] * (k[i] - 1) / (1 + v * (k[i] - 1));
            }
            return sum;
        }

        // The vapor fraction of a TP flash: 0 or 1 where Rachford-Rice has no root between.
        private Double VaporFraction(Double[] z, Double t, Double p)
        {
            Double[] k = KValues(t, p);
            if (RachfordRice(k, z, 0) <= 0) return 0;
            if (RachfordRice(k, z, 1) >= 0) return 1;
            return Bisect(v => RachfordRice(k, z, v), 0, 1);
        }

        // The saturation temperature of a single component at p; NaN for a mixture or above its range.
        private Double SaturationTemperature(Double[] z, Double p)
        {
            if (z.Count(zi => zi > 0) != 1) return Double.NaN;
            Component c = _components[Array.FindIndex(z, zi => zi > 0)];
            Double t = c.Tc / (1 - Math.Log(p / c.Pc) / c.A);
            return t > 0 ? t : Double.NaN;
        }

        private Double LowTemperature()
        {
            return 0.3 * _components.Min(c => c.Tc);
        }

        private Double HighTemperature()
        {
            return 10 * _components.Max(c => c.Tc);
        }

        // A root of f between lo and hi by bisection; NaN where f has the same sign at both ends.
        private Double Bisect(Func<Double, Double> f, Double lo, Double hi)
        {
            Double fLo = f(lo);
            if (fLo * f(hi) > 0) return Double.NaN;
            for (int i = 0; i < _maxIterations && hi - lo > _tolerance * Math.Abs(hi); i++)
            {
                Double mid = (lo + hi) / 2, fMid = f(mid);
                if (fLo * fMid > 0)
                {
                    lo = mid;
                    fLo = fMid;
                }
                else
                {
                    hi = mid;
                }
            }
            return (lo + hi) / 2;
        }

        // Both phases at vapor fraction v; an absent phase has its incipient composition.
        private State Equilibrium(Double[] z, Double t, Double p, Double v)
        {
            Double[] k = KValues(t, p);
            var state = new State { T = t, P = p, V = v };
            state.X = Normalise(z.Select((zi, i) => zi / (1 + v * (k[i] - 1))));
            state.Y = Normalise(state.X.Select((xi, i) => k[i] * xi));
            state.Liquid = PhaseProperties(false, t, p, state.X);
            state.Vapor = PhaseProperties(true, t, p, state.Y);
            return state;
        }

        private static Double[] Normalise(IEnumerable<Double> values)
        {
            Double[] array = values.ToArray();
            Double sum = array.Sum();
            return array.Select(value => value / sum).ToArray();
        }

        // Enthalpy, entropy and molar volume of a phase of composition x.
        private Double[] PhaseProperties(Boolean vapor, Double t, Double p, Double[] x)
        {
            Double h = 0, s = 0;
            for (int i = 0; i < x.Length; i++)
            {
                if (!(x[i] > 0)) continue;
                Component c = _components[i];
                Double latent = vapor ? 0 : c.Dhv;
                h += x[i] * (c.Cp * (t - Tref) - latent);
                s += x[i] * (c.Cp * Math.Log(t / Tref) - R * Math.Log(x[i] * (vapor ? p : c.Psat(t)) / Pref) - latent / t);
            }
            return new[] { h, s, MolarVolume(vapor, t, p, x) };
        }

        private static Double Get(APVPhase phase, cPHASEVARIABLE variable)
        {
            var value = new Double[1];
            phase.GetRealPhaseVariable(variable, value, 1);
            return value[0];
        }

        private void SetPhase(APVPhase phase, State state, Double v, Double[] x, Double[] properties)
        {
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, new[] { state.T }, 1);
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new[] { state.P }, 1);
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvVfrac, new[] { v }, 1);
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, new[] { properties[Enthalpy] }, 1);
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, new[] { properties[Entropy] }, 1);
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvMolarVolume, new[] { properties[Volume] }, 1);
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvAMW, new[] { Average(x, c => c.Mw) }, 1);
            phase.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, x, x.Length);
        }
        #endregion Flashes

        #region Property Sets
        // Basis 0 (pure) gives one result per component passed; otherwise the mixture value is results[0].
        // Phase 1 is vapor; 2 (liquid) and 5 (overall) take the liquid correlations.
        public Int32 GetPropSetProperty(sbyte[] property, Double temperature, Double pressure, Int32 count,
            Double[] composition, Int32[] positions, cVALIDPHASE validPhase, Int32 basis, Int32 phase,
            Double[] results)
        {
            String name = Encoding.ASCII.GetString(property.Select(b => (byte)b).ToArray()).Trim();
            if (!PropertyNames.Contains(name)) return NoSolution;
            if (basis != 0)
            {
                var x = new Double[_components.Length];
                for (int i = 0; i < count; i++)
                {
                    x[positions[i] - 1] = composition[i];
                }
                results[0] = Property(name, temperature, pressure, x, phase == (Int32)cPHASELABEL.cplVapor);
                return S_OK;
            }
            for (int i = 0; i < count; i++)
            {
                var pure = new Double[_components.Length];
                pure[positions[i] - 1] = 1;
                results[i] = Property(name, temperature, pressure, pure, phase == (Int32)cPHASELABEL.cplVapor);
            }
            return S_OK;
        }

        private Double Property(String name, Double t, Double p, Double[] x, Boolean vapor)
        {
            Double cp = Average(x, c => c.Cp);
            switch (name)
            {
                case "MW": return Average(x, c => c.Mw);
                case "TCMX": return Average(x, c => c.Tc);
                case "PCMX": return Average(x, c => c.Pc);
                case "DHVL": return Average(x, c => c.Dhv);
                case "CPMX-M": return cp / Average(x, c => c.Mw);
                case "CPCVMX": return cp / (cp - R);
                case "ZMX": return p * MolarVolume(vapor, t, p, x) / (R * t);
                case "MUMX": return Viscosity(vapor, t, x);
                case "SIGMAMX": return Average(x, c => SurfaceTension(c, t));
                // CPIGMX and CPMX: the heat capacity of both phases of the ideal solution is the ideal gas's.
                default: return cp;
            }
        }

        private Double Average(Double[] x, Func<Component, Double> property)
        {
            Double sum = 0;
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] > 0) sum += x[i] * property(_components[i]);
            }
            return sum;
        }

        // Vapor: virial Z with Pitzer's B0 and B1; liquid: Rackett. Pseudo-critical constants by Kay's rule.
        private Double MolarVolume(Boolean vapor, Double t, Double p, Double[] x)
        {
            Double tc = Average(x, c => c.Tc), pc = Average(x, c => c.Pc), omega = Average(x, c => c.Omega);
            Double tr = t / tc;
            if (vapor)
            {
                Double b0 = 0.083 - 0.422 / Math.Pow(tr, 1.6), b1 = 0.139 - 0.172 / Math.Pow(tr, 4.2);
                return (1 + (b0 + omega * b1) * (p / pc) / tr) * R * t / p;
            }
            return R * tc / pc * Math.Pow(0.29056 - 0.08775 * omega, 1 + Math.Pow(1 - Math.Min(tr, 1), 2.0 / 7));
        }

        // Pa.s: vapor by the corresponding-states correlation in micropoise, liquid by Letsou-Stiel in cP.
        private Double Viscosity(Boolean vapor, Double t, Double[] x)
        {
            Double tc = Average(x, c => c.Tc), omega = Average(x, c => c.Omega), tr = t / tc;
            Double xi = Math.Pow(tc, 1.0 / 6) / Math.Sqrt(Average(x, c => c.Mw))
                / Math.Pow(Average(x, c => c.Pc) / 101325, 2.0 / 3);
            if (vapor)
            {
                return (4.610 * Math.Pow(tr, 0.618) - 2.04 * Math.Exp(-0.449 * tr) + 1.94 * Math.Exp(-4.058 * tr) + 0.1)
                    / xi * 1e-7;
            }
            return (0.015174 - 0.02135 * tr + 0.0075 * tr * tr + omega * (0.042552 - 0.07674 * tr + 0.0340 * tr * tr))
                / xi * 1e-3;
        }

        // N/m by Brock-Bird, the normal boiling point from the vapor pressure; zero at and above Tc.
        private static Double SurfaceTension(Component c, Double t)
        {
            if (t >= c.Tc) return 0;
            Double pcBar = c.Pc / 1e5, tbr = 1 / (1 - Math.Log(Pref / c.Pc) / c.A);
            Double q = 0.1196 * (1 + tbr * Math.Log(pcBar / 1.01325) / (1 - tbr)) - 0.279;
            return Math.Pow(pcBar, 2.0 / 3) * Math.Pow(c.Tc, 1.0 / 3) * q * Math.Pow(1 - t / c.Tc, 11.0 / 9) * 1e-3;
        }
        #endregion Property Sets

        #region Components and Settings
        public Int32 TotalComp()
        {
            return _components.Length;
        }

        // Fills the aliases, 9 bytes a component, zero-terminated; the stand-in has no CAS numbers,
        // names or formulas to give.
        public void GetPackageComponents(Int32 count, sbyte[] aliases, sbyte[] casNumbers, sbyte[] names, sbyte[] formulas)
        {
            for (int i = 0; i < count; i++)
            {
                byte[] alias = Encoding.ASCII.GetBytes(_components[i].Alias);
                for (int j = 0; j < 9; j++)
                {
                    aliases[9 * i + j] = j < alias.Length ? (sbyte)alias[j] : (sbyte)0;
                }
            }
        }

        public cDIAGLEVEL GetDiagLevel(cDIAGTYPE diagType)
        {
            cDIAGLEVEL level;
            return _diagLevels.TryGetValue(diagType, out level) ? level : cDIAGLEVEL.cdlWarning;
        }

        public void SetDiagLevel(cDIAGTYPE diagType, cDIAGLEVEL diagLevel)
        {
            _diagLevels[diagType] = diagLevel;
        }

        // The stand-in has no formation enthalpies: enthalpies are those of the ideal gas relative to
        // Tref in either basis, so there is one basis to offer and nothing to set.
        public void SetHBase(cHBASE hBase)
        {
        }
        #endregion Components and Settings
    }
}
