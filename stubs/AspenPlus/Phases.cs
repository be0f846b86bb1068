// Stand-in for Aspen Plus: the phases of a case (APVCOMLib.APVPhaseCollection and APVPhase).
using System;
using System.Collections.Generic;
using System.Linq;
using APVCOMLib;

namespace AspenPlus
{
    public class PhaseCollection : APVPhaseCollection
    {
        private readonly Dictionary<cPHASELABEL, APVPhase> _phases;

        public PhaseCollection(Int32 numComp)
        {
            _phases = new[] { cPHASELABEL.cplOverall, cPHASELABEL.cplLiquid, cPHASELABEL.cplVapor }
                .ToDictionary(label => label, label => (APVPhase)new Phase(numComp));
        }

        public APVPhase GetPhaseReference(cPHASELABEL phaseLabel)
        {
            return _phases[phaseLabel];
        }
    }

    public class Phase : APVPhase
    {
        public const Double RMISS = 1.0E+35;
        public const Int32 IMISS = 99999999;

        private readonly Int32 _numComp;
        private readonly Dictionary<cPHASEVARIABLE, Double[]> _values = new Dictionary<cPHASEVARIABLE, Double[]>();

        public Phase(Int32 numComp)
        {
            _numComp = numComp;
        }

        // A variable never set reads back as RMISS.
        public void GetRealPhaseVariable(cPHASEVARIABLE variable, Double[] values, Int32 count)
        {
            Double[] stored;
            Boolean isSet = _values.TryGetValue(variable, out stored);
            for (int i = 0; i < count; i++)
            {
                values[i] = isSet && i < stored.Length ? stored[i] : RMISS;
            }
        }

        // NumComp, all components of the case, is the one integer variable.
        public void GetIntegerPhaseVariable(cPHASEVARIABLE variable, Int32[] values, Int32 count)
        {
            for (int i = 0; i < count; i++)
            {
                values[i] = variable == cPHASEVARIABLE.cpvNumComp ? _numComp : IMISS;
            }
        }

        public void SetRealPhaseVariable(cPHASEVARIABLE variable, Double[] values, Int32 count)
        {
            _values[variable] = values.Take(count).ToArray();
        }
    }
}
