// Stand-in for Aspen Plus: a case opened from a plain text file (format in README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using APVCOMLib;

namespace AspenPlus
{
    public class AspenPlusCase
    {
        private readonly PropSystem _propSystem;
        private readonly Double[] _moleFracs;
        private readonly Double _temperature = Phase.RMISS;
        private readonly Double _pressure = Phase.RMISS;

        public AspenPlusCase(String path)
        {
            var components = new List<Component>();
            var moleFracs = new List<Double>();
            foreach (String line in File.ReadAllLines(path))
            {
                String[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Double[] numbers = words.Skip(words[0] == "component" ? 2 : 1)
                    .Select(word => Double.Parse(word, CultureInfo.InvariantCulture)).ToArray();
                switch (words[0])
                {
                    case "temperature":
                        _temperature = numbers[0];
                        break;
                    case "pressure":
                        _pressure = numbers[0];
                        break;
                    case "component":
                        if (words[1].Length > 8) throw new FormatException("Alias longer than 8 characters: " + words[1]);
                        components.Add(new Component(words[1], numbers[0], numbers[1], numbers[2], numbers[3], numbers[4]));
                        moleFracs.Add(numbers[5]);
                        break;
                    default:
                        throw new FormatException("Unknown keyword in " + path + ": " + words[0]);
                }
            }
            _propSystem = new PropSystem(components.ToArray());
            _moleFracs = moleFracs.ToArray();
        }

        // Answers "GetPropSystem" with the case's property system and "GetPhaseCollection" with new
        // phases whose overall phase holds the case's initial state.
        public Object SendMessage(String message)
        {
            switch (message)
            {
                case "GetPropSystem":
                    return _propSystem;
                case "GetPhaseCollection":
                    var phases = new PhaseCollection(_moleFracs.Length);
                    APVPhase overall = phases.GetPhaseReference(cPHASELABEL.cplOverall);
                    overall.SetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, new[] { _temperature }, 1);
                    overall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new[] { _pressure }, 1);
                    overall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _moleFracs, _moleFracs.Length);
                    return phases;
                default:
                    throw new ArgumentException("Unknown message: " + message);
            }
        }
    }
}
