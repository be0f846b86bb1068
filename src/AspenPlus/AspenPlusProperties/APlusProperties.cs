/*
 * Wraps an Aspen Plus property system as a fluid model that runs flashes and reports phase
 * properties; its COM objects come from a data provider for a case path. Each public flash writes
 * its specifications into the overall phase, converting from the caller's units (temperature plus
 * 273.15, pressure times 1000), and then calls _ExecFlash. _ExecFlash clears every cached value,
 * runs the equilibrium calculation, and records whether it succeeded, together with the entropy
 * and overall composition. Property getters return NaN unless the last flash succeeded; they read
 * phase variables directly or request named property-set values through _GetPhasePropertyByName,
 * convert back to caller units, and cache many results until the next flash. Separate stores hold
 * an initial state, a fire composition and a saved overall composition, so callers can load a
 * composition before flashing or restore one afterwards. _ReleaseAll frees the COM references and
 * is used by disposal, reinitialization and path changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using BelneLia.EquipmentAnalysis.Infrastructure;
using BelneLia.AspenCxs.CxsViewModel;
using APVCOMLib;
using PSVSizingEngine;

namespace BelneLia.EquipmentAnalysis.Properties.AspenPlus
{
    /// <summary>
    /// Holds one set of COM references (property system, phase collection, and the overall, liquid
    /// and vapor phases) plus the state of the most recent flash. Most members read or change that
    /// shared state, so calls on one instance depend on their order, and each flash changes what
    /// the getters return.
    /// </summary>
    public class APlusProperties : IPPPFluid, IDisposable, IPSVCXSModel
    {
        #region Private Members
        /// <summary>
        /// Bound in _Initialize and released in _ReleaseAll; every flash and every property-set
        /// query goes through it.
        /// </summary>
        private APVPropSystem _propSystem;
        private APVPhaseCollection _phaseCollection;
        /// <summary>
        /// The phase that flashes write their specifications into and whose results the overall
        /// getters read; PHFlash fetches it again from the collection before each of its flashes.
        /// </summary>
        private APVPhase _aprOverall;
        private APVPhase _aprLiquid;
        private APVPhase _aprVapor;
        /// <summary>
        /// Mole fractions of individual phases read after a flash, keyed by phase object, so
        /// repeated property queries for one phase do not re-read the composition; emptied by
        /// _ClearCachedData on every flash attempt and by _Initialize.
        /// </summary>
        private readonly Dictionary<APVPhase, double[]> _lastPhaseCompositions = new Dictionary<APVPhase, double[]>();

        // The Aspen method used to denote a missing value.
        // Needed because the Aspen functions used have no parameters
        // that can be used to avoid automatically throwing an exception.
        private const int AT_IMISS = 99999999;
        private const double AT_RMISS = 1.0E+35;
        // The HRESULT for a successful execution.
        // Used to determine whether methods throw an exception
        // or return an error code that must be interpreted.
        private const Int32 S_OK = 0;

        // A flag used to avoid returning new values when evaluation fails.
        private Boolean _lastFlashSucceeded = false;
        /// <summary>
        /// Entropy in the raw units read from a phase. _ExecFlash clears it before each attempt and
        /// sets it from each successful flash, StoreFireFractions can overwrite it from a chosen
        /// phase, and IsentropicFlash flashes back to it.
        /// </summary>
        private Double? _storedEntropy;
        /// <summary>
        /// Initial overall temperature and pressure as read from the case, in the property system's
        /// own units; each stays null when the read returns the missing marker, and ResetFluid then
        /// refuses to run.
        /// </summary>
        private Double? _initTemp, _initPress;
        private Int32? _initNumComp;
        private Double[] _initComp;

        // Used by PVFlashFire() and TPFlashFire().
        private Int32? _fireNumComp;
        /// <summary>
        /// Composition captured by StoreFireFractions and written into the overall phase by
        /// _LoadFireFractions; _fireNumComp must be positive and equal to this array's length for
        /// loading to go ahead.
        /// </summary>
        private Double[] _fireComp;

        // Used by StoreOverallFractions() and RevertOverallFractions().
        private Int32? _storedNumComp;
        /// <summary>
        /// Saved overall composition; RevertOverallFractions writes it back only when the count is
        /// positive and matches the array length.
        /// </summary>
        private Double[] _storedComp;

        // This array has all molecular weight values for the components in the phase file
        // because they need to be obtained in a flash to guarantee custom molecular weights.
        private Double[] _compMolWt;

        // Storing the state of the configuration properties avoids expensive queries to Aspen Plus.
        private Int32? _lastNumComp;
        /// <summary>
        /// Overall mole fractions from the last successful flash, indexed from 0; null after any
        /// failed flash, which makes get_Composition and _GetPhasePropertyByName return NaN.
        /// </summary>
        private Double[] _lastComposition;
        /// <summary>
        /// Built lazily by get_ComponentName and dropped by every flash attempt.
        /// </summary>
        private string[] _lastComponentNames;

        // Cache the path for later reinitialization.
        private String _path;

        // Cache of diagnostic types and levels that have initial values.
        // These values are necessary to reset the object after use.
        private cDIAGTYPE[] _diagtypes;
        /// <summary>
        /// Parallel to _diagtypes: entry i holds the level recorded for diagnostic type i.
        /// </summary>
        private cDIAGLEVEL[] _diaglevels;

        // Private members used to cache complex calculation results.
        private Double? _hvap;
        /// <summary>
        /// Each of these caches holds a converted value after its first good read and is reset to
        /// null by _ClearCachedData before every flash; a missing value is never cached, so it is
        /// read again on the next call.
        /// </summary>
        private Double? _overallMassEnthalpy;
        private Double? _overallMassEntropy;
        private Double? _overallmolwt;
        private Double? _pressure;
        private Double? _temperature;
        private Double? _vaporFraction;

        // Cache of properties that are slow to calculate due to flash needs.
        private Double? _liquidmasscp;
        private Double? _liquidmolwt;

        // Cache of properties that are slow to calculate due to flash needs.
        private const Double R = 8314.4621; // J/(kmol * K)
        private Double? _vapormasscp;
        private Double? _vapormolwt;
        #endregion

        #region IDisposable Pattern
        // Private member that detects redundant calls to Dispose().
        private bool disposedValue = false;

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing).
            Dispose(true);
            // Stops the finalizer from running a second release after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // _ReleaseAll sets disposedValue, so later calls, including the one from the
            // finalizer, do nothing; the same release runs whether disposing is true or false.
            if (!disposedValue)
            {
                _ReleaseAll();
            }
        }

        // This code added to correctly implement the disposable pattern.
        ~APlusProperties()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing).
            Dispose(false);
        }
        #endregion IDisposable Pattern

        #region Constructors
        /// <summary>
        /// Binds to the case at once but runs no flash, so _lastFlashSucceeded stays false and the
        /// flash-dependent getters return NaN until a flash succeeds.
        /// </summary>
        public APlusProperties(String path)
        {
            _Initialize(path);
        }
        #endregion Constructors

        #region Class Initialization
        /// <summary>
        /// Binds to the case, records the diagnostic levels, sets the enthalpy base, and captures
        /// the initial temperature, pressure, composition and per-component molecular weights. The
        /// constructor calls it, and ReinitializeFluid and the CXSDataPath setter call it after
        /// _ReleaseAll to rebind.
        /// </summary>
        private void _Initialize(String path)
        {
            _path = path;
            disposedValue = false;
            _lastNumComp = null;
            _lastComposition = null;
            _lastComponentNames = null;
            // Clears composition state from any earlier binding, since the per-phase cache is
            // keyed by phase objects that are about to be replaced.
            _lastPhaseCompositions.Clear();

            CxvActionResult propSystemResult = CxsCaseHelper.MyDataProvider.InvokeAction(path, "SendMessage", false, "GetPropSystem");
            _propSystem = (APVPropSystem)propSystemResult.Result;
            // Clone the diagnostic level settings before changing anything.
            _GetDiagnosticLevels();

            CxvActionResult phaseCollectionResult = CxsCaseHelper.MyDataProvider.InvokeAction(path, "SendMessage", false, "GetPhaseCollection");
            // The enthalpy base is set before any flash, so every enthalpy read later shares it;
            // it is set even when the phase collection could not be obtained.
            _propSystem.SetHBase(cHBASE.chbElement);
            // Without a phase collection no phase references are bound, so flashes return false
            // and getters return NaN; ResetFluid also refuses, because _initComp is null.
            if (!phaseCollectionResult.Succeeded)
            {
                _initComp = null;
                _initNumComp = 0;
                _compMolWt = null;
                return;
            }
            // Store initial temperature to reset for next use.
            _phaseCollection = (APVPhaseCollection)phaseCollectionResult.Result;
            _aprOverall = _phaseCollection.GetPhaseReference(cPHASELABEL.cplOverall);
            _aprLiquid = _phaseCollection.GetPhaseReference(cPHASELABEL.cplLiquid);
            _aprVapor = _phaseCollection.GetPhaseReference(cPHASELABEL.cplVapor);
            // One one-element buffer is reused for the temperature and pressure reads; a
            // missing-value result leaves the matching nullable field null.
            double[] realArray = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, realArray, 1);
            if (realArray[0] != AT_RMISS) _initTemp = realArray[0];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, realArray, 1);
            if (realArray[0] != AT_RMISS) _initPress = realArray[0];
            // Store initial composition to reset for next use.
            int[] intArray = new int[1];
            _aprOverall.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, intArray, 1);
            // When the component count is missing, _initComp and _compMolWt stay unset, and
            // get_ComponentMolecularWeight then returns NaN.
            if (intArray[0] != AT_IMISS)
            {
                _initNumComp = intArray[0];
                _initComp = new double[intArray[0]];
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _initComp, intArray[0]);

                _compMolWt = new double[intArray[0]];

                // GetPropSetProperty() will not work after a NaN molecular weight is sent to it.
                // This will avoid that issue in the case of inert components.
                for (int i = 0; i < _compMolWt.Length; i++)
                {
                    _compMolWt[i] = double.NaN;
                }

                // Only components with a positive fraction are passed on, at 1-based positions:
                // [0.6, 0, 0.4] gives fractions [0.6, 0.4] at positions [1, 3].
                var filteredComposition = _GetCompactComposition(_initComp);
                IList<double> compactComposition = filteredComposition.Item1;
                IList<int> compactPosition = filteredComposition.Item2;
                var resultArray = new double[compactComposition.Count];
                // Property names are sent as 8-character blank-padded ASCII, converted to sbyte
                // for the COM signature, so "MW" is followed by six spaces.
                var sAmwProperty = "MW".PadRight(8);
                sbyte[] sAmw = Encoding.ASCII.GetBytes(sAmwProperty).Select(b => (sbyte)b).ToArray();
                // The Pure basis asks for each listed component's own value at the initial
                // temperature and pressure; 0 is used for either one if it was missing. Results
                // come back in the order of compactPosition.
                _propSystem.GetPropSetProperty(sAmw, _initTemp.GetValueOrDefault(), _initPress.GetValueOrDefault(), compactComposition.Count, compactComposition.ToArray(), compactPosition.ToArray(), cVALIDPHASE.cvpVaporLiquid, (Int32)_PhasePropertyBasis.Pure, (Int32)cPHASELABEL.cplOverall, resultArray);
                for (int i = 0; i < compactComposition.Count; i++)
                {
                    // Turns the 1-based position back into an array index: with positions [1, 3],
                    // results land in _compMolWt[0] and _compMolWt[2], and _compMolWt[1] keeps
                    // NaN.
                    _compMolWt[compactPosition[i] - 1] = resultArray[i];
                }
            }
        }
        #endregion Class Initialization

        #region Helper Methods

        /// <summary>
        /// Runs the equilibrium calculation for the specifications already written into the overall
        /// phase and refreshes the flash state. Everything derived from the previous flash is
        /// cleared first, so a failure leaves nothing stale. A positive non-S_OK code returns
        /// false, while a negative one throws a COM exception, which the public flash wrappers turn
        /// into false. On success it records the overall entropy and the overall count and mole
        /// fractions used by later queries.
        /// </summary>
        private Boolean _ExecFlash(cFLASHTYPE flashType)
        {
            // Reset the member that checks for whether the last evaluation succeeded.
            // This avoids returning outdated data when the object was left in a bad state.
            _lastFlashSucceeded = false;
            // Reset the entropy value because it will go stale otherwise.
            _storedEntropy = null;
            _lastNumComp = null;
            _lastComposition = null;
            _lastComponentNames = null;
            _ClearCachedData();

            Int32 hresult = _propSystem.CalcPhaseEquilibrium1(_phaseCollection, flashType, cVALIDPHASE.cvpVaporLiquid, AT_IMISS, AT_RMISS);

            if (hresult != S_OK)
            {
                // A failed flash is not equal to an exceptional situation.
                // Returning false allows normal flows down a failure logic path.
                // Exceptions are handled for unusual cases (< 0).
                if (hresult < 0) Marshal.ThrowExceptionForHR(hresult);
                return false;
            }

            // Success is recorded before the reads below, so a flash still counts as successful
            // when entropy or composition come back missing; in that case _storedEntropy or
            // _lastNumComp simply stay null.
            _lastFlashSucceeded = true;

            double[] dblArray = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, dblArray, 1);
            if (dblArray[0] != AT_RMISS)
                _storedEntropy = dblArray[0];

            int[] intArray = new int[1];
            _aprOverall.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, intArray, 1);
            if (intArray[0] != AT_IMISS)
            {
                _lastNumComp = intArray[0];
                _lastComposition = new double[_lastNumComp.Value];
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _lastComposition, intArray[0]);
            }

            return true;
        }

        /// <summary>
        /// Integer codes passed as the basis argument of GetPropSetProperty; _Initialize uses Pure
        /// for per-component molecular weights, and most phase queries use Wet.
        /// </summary>
        private enum _PhasePropertyBasis
        {
            Pure = 0
            , Wet = 1
            , Dry = 2
        }

        /// <summary>
        /// Asks the property system for one named property of a phase, at the temperature and
        /// pressure of the last successful flash. It uses the overall composition for the overall
        /// regime and the phase's own composition otherwise. Every failure ends as NaN: no flash, a
        /// null phase, an unknown regime, a missing value or a thrown exception. Callers therefore
        /// only need to test for NaN.
        /// </summary>
        private Double _GetPhasePropertyByName(APVPhase phaseObject, FluidPhaseRegime phaseValue,
            String propertyName, _PhasePropertyBasis propertyBasis = _PhasePropertyBasis.Wet)
        {
            // Guards against a failed or incomplete last flash; _ExecFlash nulls both fields
            // before every attempt.
            if (_lastNumComp == null) return Double.NaN;
            if (_lastComposition == null || _lastComposition.Length != _lastNumComp.Value) return Double.NaN;
            if (phaseObject == null) return Double.NaN;

            var phase = -1;
            cVALIDPHASE validPhase = (cVALIDPHASE)(-1);
            // For other regimes the phase's own fractions are read and cached. If its count is
            // missing this is null, the compaction below then throws, and the catch returns NaN.
            var composition = (phaseValue == FluidPhaseRegime.Overall) ? _lastComposition : _GetPhaseComposition(phaseObject);
            try
            {
                switch (phaseValue)
                {
                    case FluidPhaseRegime.Liquid:
                        phase = (Int32)cPHASELABEL.cplLiquid;
                        validPhase = cVALIDPHASE.cvpLiquidOnly;
                        break;
                    case FluidPhaseRegime.Vapor:
                    // PseudoVapor is handled exactly as Vapor.
                    case FluidPhaseRegime.PseudoVapor:
                        phase = (Int32)cPHASELABEL.cplVapor;
                        validPhase = cVALIDPHASE.cvpVaporOnly;
                        break;
                    case FluidPhaseRegime.Overall:
                        phase = (Int32)cPHASELABEL.cplOverall;
                        validPhase = cVALIDPHASE.cvpVaporLiquid;
                        break;
                    default:
                        return Double.NaN;
                }

                var props = Encoding.ASCII.GetBytes(propertyName.PadRight(8)).Select(b => (sbyte)b).ToArray();
                // Temperature() and Pressure() return converted values, so they are converted back
                // here: 25 becomes 298.15 and 101.325 becomes 101325. Both are NaN when the last
                // flash failed.
                double temperature = Temperature() + 273.15;
                double pressure = Pressure() * 1000;


                // The Aspen Plus API does not support passing 0 for composition in a phase
                // that is not present (vapor, liquid, etc.).  If any component is 0,
                // it must be omitted from all parameters: composition and position.
                if (Double.IsNaN(temperature)) return Double.NaN;
                if (Double.IsNaN(pressure)) return Double.NaN;
                // If no component has a positive fraction the filtered lists are empty and results
                // has length 0; reading results[0] then throws, and the catch turns that into NaN.
                var tuple = _GetCompactComposition(composition);
                var filteredComposition = tuple.Item1;
                var filteredPositions = tuple.Item2;
                var results = new double[filteredComposition.Count];

                // Passing in filtered composition count ensures the array is sized 
                // the same as it will be for the DLL method.  This avoids some 
                // un-managed code exceptions (memory overrun and segmentation faults).
                var hresult = _propSystem.GetPropSetProperty(props, temperature, pressure, filteredComposition.Count,
                    filteredComposition.ToArray(), filteredPositions.ToArray(), validPhase, (Int32) propertyBasis, phase, results);
                // A negative HRESULT throws inside the try, so it also ends as NaN through the
                // catch instead of reaching the caller.
                if (hresult != S_OK)
                {
                    if (hresult < 0)
                        Marshal.ThrowExceptionForHR(hresult);
                    else
                        return Double.NaN;
                }

                if (results[0] == AT_RMISS) return Double.NaN;
                return results[0];
            }

            catch
            {
                return Double.NaN;
            }
        }

        /// <summary>
        /// Records the current level of every diagnostic type. The type list is taken from the
        /// cDIAGTYPE enum once and reused, but the levels are read again on each call, so a later
        /// call replaces what an earlier one recorded.
        /// </summary>
        private void _GetDiagnosticLevels()
        {
            // Only look up the values once.
            if (_diagtypes == null)
            {
                _diagtypes = (cDIAGTYPE[])Enum.GetValues(typeof(cDIAGTYPE));
                _diaglevels = new cDIAGLEVEL[_diagtypes.Length];
            }
            for (int i = 0; i < _diagtypes.Length; i++)
            {
                _diaglevels[i] = _propSystem.GetDiagLevel(_diagtypes[i]);
            }
        }

        /// <summary>
        /// Records each diagnostic type's current level and then sets that type to
        /// cdlTerminal_Error; _RestoreDiagnosticLevels writes the recorded levels back. It relies
        /// on _GetDiagnosticLevels having allocated both arrays.
        /// </summary>
        private void _SetDiagnosticLevels()
        {
            for (int i = 0; i < _diagtypes.Length; i++)
            {
                _diaglevels[i] = _propSystem.GetDiagLevel(_diagtypes[i]);
                _propSystem.SetDiagLevel(_diagtypes[i], cDIAGLEVEL.cdlTerminal_Error);
            }
        }

        /// <summary>
        /// Writes back the levels recorded by the most recent _GetDiagnosticLevels or
        /// _SetDiagnosticLevels call.
        /// </summary>
        private void _RestoreDiagnosticLevels()
        {
            for (int i = 0; i < _diagtypes.Length; i++)
            {
                _propSystem.SetDiagLevel(_diagtypes[i], _diaglevels[i]);
            }
        }

        /// <summary>
        /// Builds the sparse form that the property system accepts: the positive fractions and
        /// their 1-based positions. The test !(x &gt; 0) also drops NaN, zero and negative entries,
        /// and a null array throws a NullReferenceException.
        /// </summary>
        private Tuple<IList<double>, IList<int>> _GetCompactComposition(double[] fullComposition)
        {
            List<double> partialComposition = new List<double>();
            List<int> partialPositions = new List<int>();
            for (int i = 0; i < fullComposition.Length; i++)
            {
                if (!(fullComposition[i] > 0)) continue;
                partialComposition.Add(fullComposition[i]);
                partialPositions.Add(i + 1);
            }
            return new Tuple<IList<double>, IList<int>>(partialComposition, partialPositions);
        }

        /// <summary>
        /// Copies another phase's mole fractions into the overall phase so that the next flash uses
        /// them. It returns false, changing nothing, when either phase is unbound, when a component
        /// count is missing, or when the two counts differ; exceptions also give false.
        /// </summary>
        private Boolean _SetCompositionByPhase(APVPhase sourcePhase)
        {
            if (_aprOverall == null) return false;
            if (sourcePhase == null) return false;

            try
            {
                int[] sourceNumComps = new int[1];
                int[] targetNumComps = new int[1];

                _aprOverall.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, targetNumComps, 1);
                if (targetNumComps[0] == AT_IMISS) return false;
                sourcePhase.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, sourceNumComps, 1);
                if (sourceNumComps[0] == AT_IMISS) return false;
                if (targetNumComps[0] != sourceNumComps[0]) return false;

                double[] composition = new double[sourceNumComps[0]];
                sourcePhase.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, composition, sourceNumComps[0]);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, composition, targetNumComps[0]);
            }

            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a phase's mole fractions, reading them from the property system only once per
        /// flash. The cached array itself is returned, so every caller shares that instance until
        /// the next flash clears the cache. A missing component count returns null and caches
        /// nothing.
        /// </summary>
        private Double[] _GetPhaseComposition(APVPhase sourcePhase)
        {
            double[] composition;
            if (_lastPhaseCompositions.TryGetValue(sourcePhase, out composition)) return composition;

            int[] sourceNumComps = new int[1];
            sourcePhase.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, sourceNumComps, 1);
            if (sourceNumComps[0] == AT_IMISS) return null;


            composition = new double[sourceNumComps[0]];
            sourcePhase.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, composition, sourceNumComps[0]);

            // Add cannot meet a duplicate key here, because the lookup above has just missed for
            // this phase.
            _lastPhaseCompositions.Add(sourcePhase, composition);

            return composition;
        }

        #endregion Helper Methods

        #region Backwards-Compatibility Methods

        /// <summary>
        /// Forgets every value derived from the last flash, including the cached phase compositions
        /// and the heat of vaporization; _ExecFlash calls it before each attempt.
        /// </summary>
        private void _ClearCachedData()
        {
            _overallmolwt = null;
            _liquidmolwt = null;
            _vapormolwt = null;
            _liquidmasscp = null;
            _vapormasscp = null;
            _overallMassEnthalpy = null;
            _overallMassEntropy = null;
            _pressure = null;
            _temperature = null;
            _vaporFraction = null;
            _hvap = null;
            _lastPhaseCompositions.Clear();
        }


        /// <summary>
        /// Reports readiness unconditionally, without looking at bindings or flash state.
        /// </summary>
        public Boolean IsFluidReady()
        {
            return true;
        }
        public void BatchRetrieveProperties()
        {
        }
        /// <summary>
        /// Pos is a 0-based index into the values read in _Initialize. Components absent from the
        /// initial composition read NaN, and an out-of-range Pos throws.
        /// </summary>
        public Double get_ComponentMolecularWeight(Int32 Pos)
        {
            if (_compMolWt == null) return Double.NaN;
            return _compMolWt[Pos];
        }
        private void _GetComponentNames()
        {
            _lastComponentNames = new string[_lastNumComp.GetValueOrDefault()];

            // The buffers hold fixed-width, zero-terminated ASCII slots per component: 9, 13, 33
            // and 17 bytes for the four fields requested.
            var numComps = _propSystem.TotalComp();
            var caen = _propSystem.TotalComp() * 9;
            var casrn = _propSystem.TotalComp() * 13;
            var cname = _propSystem.TotalComp() * 33;
            var cformula = _propSystem.TotalComp() * 17;

            sbyte[] ptrCAEN = new sbyte[caen], ptrCASRN = new sbyte[casrn], ptrCName = new sbyte[cname],
                ptrCFormula = new sbyte[cformula];
            _propSystem.GetPackageComponents(_propSystem.TotalComp(), ptrCAEN, ptrCASRN, ptrCName, ptrCFormula);

            for (var i = 0; i < numComps; i++)
            {
                // Slot i starts at byte 9 * i, so component 2 starts at byte 18; the bytes before
                // the first zero form the stored name.
                var tempAEN = ptrCAEN.Skip(9 * i).TakeWhile(b => b != 0).Select(b => (byte)b).ToArray();
                _lastComponentNames[i] = Encoding.ASCII.GetString(tempAEN);
            }
        }
        /// <summary>
        /// Returns null until a flash has succeeded; after that, names are built once per flash and
        /// indexed from 0.
        /// </summary>
        public String get_ComponentName(Int32 Pos)
        {
            if (_lastComposition == null) return null;
            if (_lastComponentNames == null) _GetComponentNames();
            return _lastComponentNames[Pos];
        }
        /// <summary>
        /// Mole fraction from the last successful flash, indexed from 0; NaN when the last flash
        /// failed.
        /// </summary>
        public Double get_Composition(Int32 Pos)
        {
            if (_lastComposition == null) return Double.NaN;
            return _lastComposition[Pos];
        }
        /// <summary>
        /// Reads the composition saved by StoreFireFractions, not the result of the current flash.
        /// </summary>
        public Double get_StoredComposition(Int32 Pos)
        {
            if (_fireComp == null) return Double.NaN;
            return _fireComp[Pos];
        }
        /// <summary>
        /// Vapor mole fractions of the last successful flash, or null; the array returned is the
        /// one held in the per-flash cache.
        /// </summary>
        public Double[] VaporComposition
        {
            get
            {
                if (!_lastFlashSucceeded) return null;
                if (_aprVapor == null) return null;
                return _GetPhaseComposition(_aprVapor);
            }
        }
        /// <summary>
        /// Heat of vaporization at the current state, cached in _hvap until the next flash. A fluid
        /// with one effective component takes DHVL directly and returns NaN above the TCMX
        /// temperature. Mixtures run three extra flashes on the overall phase and then restore it.
        /// These flashes call CalcPhaseEquilibrium1 directly rather than _ExecFlash, so
        /// _lastFlashSucceeded and the other caches keep their earlier values.
        /// </summary>
        public Double HeatOfVaporization()
        {
            if (_aprOverall == null) return Double.NaN;
            // A fully vaporised state returns NaN, and so does a failed last flash, because !(NaN
            // < 1.0) is true.
            if (!(VaporFraction() < 1.0)) return Double.NaN;
            if (_lastNumComp == null) return Double.NaN;

            if (_hvap.HasValue) return _hvap.GetValueOrDefault();

            // Simple case: 1 Component.
            if (_lastNumComp.GetValueOrDefault() == 1 || _lastComposition.Where(x => x > 0).Count() == 1)
            {
                // Reached when there is one component or only one has a positive fraction.
                // Temperature() is in caller units, so 273.15 is added before comparing with TCMX,
                // and DHVL is divided by 1000.
                try
                {
                    var tcmx = _GetPhasePropertyByName(_aprOverall, FluidPhaseRegime.Overall, "TCMX",
                        _PhasePropertyBasis.Wet);
                    if (Temperature() + 273.15 > tcmx)
                        return Double.NaN;
                    return _GetPhasePropertyByName(_aprLiquid, FluidPhaseRegime.Liquid, "DHVL", _PhasePropertyBasis.Pure) / 1000;
                }
                catch
                {
                    return Double.NaN;
                }
            }


            // Calculate normal boiling point from overall 
            double[] originalTemperature = new double[1];
            double[] originalPressure = new double[1];
            double[] originalEnthalpy = new double[1];

            // Temperature may be missing without stopping here, but pressure and enthalpy must be
            // present, because the finally block below writes them back before its
            // pressure-enthalpy flash.
            try
            {
                // Store the overall temperature, pressure and enthalpy so the
                // original state can be restored afterwards.
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, originalTemperature, 1);
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, originalPressure, 1);
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, originalEnthalpy, 1);
                if (originalPressure[0] == AT_RMISS || originalEnthalpy[0] == AT_RMISS) return Double.NaN;
            }
            catch
            {
                return Double.NaN;
            }

            try
            {
                // this will need to be assigned P, and Vfrac over one flash calculation.
                double vaporFrac = Math.Min(VaporFraction() + 0.01, 1.0);

                // First flash: at the original pressure, raise the vapor fraction by 0.01, capped
                // at 1, so a vapor fraction of 0.30 gives 0.31.
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, originalPressure, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvVfrac, new double[] { vaporFrac }, 1);
                if (_propSystem.CalcPhaseEquilibrium1(_phaseCollection, cFLASHTYPE.cftPV, cVALIDPHASE.cvpVaporLiquid,
                    AT_IMISS, AT_RMISS) != S_OK) return Double.NaN;

                // now I want to store H and T from this flash calculation.
                double[] pvFlashEnthalpy = new double[1];
                double[] pvFlashTemperature = new double[1];
                // Enthalpy and temperature after the extra vaporisation; this temperature becomes
                // the specification of the next flash.
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, pvFlashEnthalpy, 1);
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, pvFlashTemperature, 1);

                // Set this liquid composition as the second flash value for calculation.
                if (!_SetCompositionByPhase(_aprLiquid)) return Double.NaN;

                // Now I set the original pressure and calculation results from the previous step
                // and switch to the boiling point calculation.
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, originalPressure, 1);
                // Second flash: the liquid left by the first flash becomes the overall
                // composition, flashed at the original pressure and at the first flash's
                // temperature.
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, pvFlashTemperature, 1);
                if (_propSystem.CalcPhaseEquilibrium1(_phaseCollection, cFLASHTYPE.cftTP, cVALIDPHASE.cvpVaporLiquid,
                    AT_IMISS, AT_RMISS) != S_OK) return Double.NaN;

                // Store the normal boiling point results.
                double[] enthalpyResults = new double[1];
                double[] vfracResults = new double[1];
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, enthalpyResults, 1);
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvVfrac, vfracResults, 1);

                // Flash the liquid composition again at the original temperature and pressure.
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, originalPressure, 1);
                // Third flash: the same liquid composition at the original temperature and
                // pressure, so its enthalpy minus the second flash's gives the liquid's enthalpy
                // change between the two temperatures.
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, originalTemperature, 1);
                if (_propSystem.CalcPhaseEquilibrium1(_phaseCollection, cFLASHTYPE.cftTP, cVALIDPHASE.cvpVaporLiquid,
                    AT_IMISS, AT_RMISS) != S_OK) return Double.NaN;

                double[] tempEnthalpyResults = new double[1];
                double[] tempVfracResults = new double[1];
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, tempEnthalpyResults, 1);
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvVfrac, tempVfracResults, 1);

                // set the results to return to calculate heat of vaporization
                double flashEnthalpyChange = pvFlashEnthalpy[0] - originalEnthalpy[0];
                // Example: original H -100000 and first-flash H -80000 give a change of 20000.
                // Liquid H -95000 at the original temperature and -90000 at the flash temperature,
                // times (1 - 0.31), adds -3450. The sum, 16550, divided by 1000 gives 16.55.
                double liquidSensibleHeat = (tempEnthalpyResults[0] - enthalpyResults[0]) * (1.0 - vaporFrac);
                double heatOfVaporization = (flashEnthalpyChange + liquidSensibleHeat) / 1000;
                _hvap = heatOfVaporization;
                return heatOfVaporization;
            }
            catch
            {
                return Double.NaN;
            }
            finally
            {
                // return everything to original state.
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _lastComposition,
                    _lastNumComp.GetValueOrDefault());
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, originalPressure, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, originalEnthalpy, 1);
                // Restores the state by writing back the last flash's composition, pressure and
                // enthalpy and flashing at that pressure and enthalpy. Its result is not checked,
                // and it runs after every return inside the second try, failures included.
                _propSystem.CalcPhaseEquilibrium1(_phaseCollection, cFLASHTYPE.cftPQ, cVALIDPHASE.cvpVaporLiquid,
                    AT_IMISS, AT_RMISS);
            }
        }
        /// <summary>
        /// Component count from the last successful flash; 0 before any flash and after a failed
        /// one.
        /// </summary>
        public Int32 NumberOfComponents()
        {
            return _lastNumComp.GetValueOrDefault();
        }
        // Critical Pressure Used Only for Overall Phase
        // Not well defined for mixtures.
        // Passing forceRigorous: true returns NaN because no rigorous method is available.
        // OverallPseudoCriticalPressure() is recommended for general use.
        public Double OverallCriticalPressure(out Boolean usedRigorousMethod, Boolean forceRigorous = false)
        {
            usedRigorousMethod = forceRigorous;
            if (forceRigorous) {
                // Not implemented.
                return Double.NaN;
            }
            return OverallPseudoCriticalPressure();
        }
        public Double OverallCriticalPressure()
        {
            Boolean dummy;
            return OverallCriticalPressure(out dummy, false);
        }

        /// <summary>
        /// Overall molecular weight divided by the overall molar volume; the numerator follows the
        /// caching and missing-value rules of OverallMolecularWeight.
        /// </summary>
        public Double OverallDensity()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprOverall == null) return Double.NaN;
            var mw = OverallMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;

            var dblarr = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvMolarVolume, dblarr, 1);
            if (dblarr[0] == AT_RMISS) return Double.NaN;
            return mw / dblarr[0];
        }

        /// <summary>
        /// Divides the molar enthalpy by the molecular weight and by 1000, then caches the result.
        /// PHFlash only multiplies its argument by 1000, so this value must first be multiplied by
        /// OverallMolecularWeight() to feed it back.
        /// </summary>
        public Double OverallMassEnthalpy()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprOverall == null) return Double.NaN;
            if (_overallMassEnthalpy.HasValue) return _overallMassEnthalpy.GetValueOrDefault();

            var mw = OverallMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;
            var dblarr = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, dblarr, 1);
            if (dblarr[0] == AT_RMISS)
            {
                _overallMassEnthalpy = null;
                return Double.NaN;
            }

            var enthalpy = dblarr[0] / mw / 1000;
            _overallMassEnthalpy = enthalpy;
            return enthalpy;
        }

        /// <summary>
        /// Same scaling as OverallMassEnthalpy; to pass this value to PSFlash, first multiply it by
        /// OverallMolecularWeight().
        /// </summary>
        public Double OverallMassEntropy()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprOverall == null) return Double.NaN;
            if (_overallMassEntropy.HasValue) return _overallMassEntropy.GetValueOrDefault();

            var mw = OverallMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;
            var dblarr = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, dblarr, 1);
            if (dblarr[0] == AT_RMISS)
            {
                _overallMassEntropy = null;
                return Double.NaN;
            }

            var entropy = dblarr[0] / mw / 1000;
            _overallMassEntropy = entropy;
            return entropy;
        }

        /// <summary>
        /// Mole-weighted average converted to a mass basis. Example: fvap 0.25, cpv 2.0, vapor MW
        /// 20, cpl 3.0, liquid MW 40 and overall MW 35 give (10 + 90) / 35, about 2.857. A NaN
        /// vapor fraction fails both tests, so both terms drop out.
        /// </summary>
        public Double OverallMassHeatCapacity()
        {
            var vaporMolWt = VaporMolecularWeight();
            var liquidMolWt = LiquidMolecularWeight();
            var fvap = VaporFraction();
            var cpv = VaporMassHeatCapacity();
            var cpl = LiquidMassHeatCapacity();
            var molWt = OverallMolecularWeight();
            // An absent phase adds nothing, though its properties are NaN.
            return ((fvap > 0.0 ? fvap * cpv * vaporMolWt : 0.0)
                + (fvap < 1.0 ? (1.0 - fvap) * cpl * liquidMolWt : 0.0)) / molWt;
        }

        /// <summary>
        /// Cached after the first good read; a missing value returns NaN and is not cached.
        /// </summary>
        public Double OverallMolecularWeight()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprOverall == null) return Double.NaN;
            if (_overallmolwt.HasValue) return _overallmolwt.GetValueOrDefault();

            var molwt = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvAMW, molwt, 1);
            if (molwt[0] == AT_RMISS)
            {
                _overallmolwt = null;
                return Double.NaN;
            }
            _overallmolwt = molwt[0];
            return molwt[0];
        }
        /// <summary>
        /// PCMX divided by 1000, the same scaling that Pressure() applies.
        /// </summary>
        public Double OverallPseudoCriticalPressure()
        {
            return this._GetPhasePropertyByName(this._aprOverall, FluidPhaseRegime.Overall, "PCMX",
                _PhasePropertyBasis.Wet) / 1000;
        }
        // True critical pressure is not available for global phases, return NaN.
        public Double OverallTrueCriticalPressure()
        {
            // Not Applicable for Mixture Phases
            return Double.NaN;
        }
        /// <summary>
        /// Divides by 1000, so a stored 101325 reads as 101.325; the flash methods multiply by 1000
        /// on the way in.
        /// </summary>
        public Double Pressure()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprOverall == null) return Double.NaN;
            if (_pressure.HasValue) return _pressure.GetValueOrDefault();

            var pressure = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, pressure, 1);
            if (pressure[0] == AT_RMISS)
            {
                _pressure = null;
                return Double.NaN;
            }
            _pressure = pressure[0] / 1000;
            return pressure[0] / 1000;
        }
        /// <summary>
        /// Subtracts 273.15, so a stored 298.15 reads as 25; the flash methods add 273.15 to their
        /// temperature argument.
        /// </summary>
        public Double Temperature()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprOverall == null) return Double.NaN;
            if (_temperature.HasValue) return _temperature.GetValueOrDefault();

            var temp = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, temp, 1);
            if (temp[0] == AT_RMISS)
            {
                _temperature = null;
                return Double.NaN;
            }
            _temperature = temp[0] - 273.15;
            return temp[0] - 273.15;
        }
        /// <summary>
        /// Overall vapor fraction as stored, without scaling; HeatOfVaporization and
        /// OverallMassHeatCapacity branch on it.
        /// </summary>
        public Double VaporFraction()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprOverall == null) return Double.NaN;
            if (_vaporFraction.HasValue) return _vaporFraction.GetValueOrDefault();

            var fraction = new double[1];
            _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvVfrac, fraction, 1);
            if (fraction[0] == AT_RMISS)
            {
                _vaporFraction = null;
                return Double.NaN;
            }
            _vaporFraction = fraction[0];
            return fraction[0];
        }
        // Critical Pressure Used Only for Liquid Phase
        // Not well defined for mixtures.
        // Passing forceRigorous: true returns NaN because no rigorous method is available.
        // LiquidPseudoCriticalPressure() is recommended for general use.
        public Double LiquidCriticalPressure()
        {
            Boolean dummy;
            return LiquidCriticalPressure(out dummy, false);
        }
        public Double LiquidCriticalPressure(out Boolean usedRigorousMethod, Boolean forceRigorous = false)
        {
            usedRigorousMethod = forceRigorous;
            if (forceRigorous) {
                // Not implemented.
                return Double.NaN;
            }
            return LiquidPseudoCriticalPressure();
        }
        /// <summary>
        /// Liquid molecular weight over liquid molar volume; a zero volume gives NaN rather than
        /// infinity.
        /// </summary>
        public Double LiquidMassDensity()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprLiquid == null) return Double.NaN;
            var mw = LiquidMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;

            var dblarr = new double[1];
            _aprLiquid.GetRealPhaseVariable(cPHASEVARIABLE.cpvMolarVolume, dblarr, 1);
            if (dblarr[0] == AT_RMISS || dblarr[0] == 0) return Double.NaN;
            return mw / dblarr[0];
        }
        /// <summary>
        /// Liquid molar enthalpy divided by the liquid molecular weight and by 1000; unlike the
        /// overall value, it is not cached.
        /// </summary>
        public Double LiquidMassEnthalpy()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprLiquid == null) return Double.NaN;
            var mw = LiquidMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;
            var dblarr = new double[1];
            _aprLiquid.GetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, dblarr, 1);
            if (dblarr[0] == AT_RMISS) return Double.NaN;
            return dblarr[0] / mw / 1000;
        }
        public Double LiquidMassEntropy()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprLiquid == null) return Double.NaN;
            var mw = LiquidMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;
            var dblarr = new double[1];
            _aprLiquid.GetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, dblarr, 1);
            if (dblarr[0] == AT_RMISS) return Double.NaN;
            return dblarr[0] / mw / 1000;
        }
        /// <summary>
        /// The CPMX-M value is divided by 1000 and cached only when it is not NaN, so a failed
        /// query is tried again on the next call.
        /// </summary>
        public Double LiquidMassHeatCapacity()
        {
            if (_liquidmasscp.HasValue) return _liquidmasscp.GetValueOrDefault();

            var cp = _GetPhasePropertyByName(_aprLiquid, FluidPhaseRegime.Liquid, "CPMX-M", _PhasePropertyBasis.Wet) / 1000;
            if (!Double.IsNaN(cp))
                _liquidmasscp = cp;
            return cp;
        }
        /// <summary>
        /// Same caching pattern as OverallMolecularWeight, reading the liquid phase.
        /// </summary>
        public Double LiquidMolecularWeight()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprLiquid == null) return Double.NaN;
            if (_liquidmolwt.HasValue) return _liquidmolwt.GetValueOrDefault();

            var molwt = new double[1];
            _aprLiquid.GetRealPhaseVariable(cPHASEVARIABLE.cpvAMW, molwt, 1);
            if (molwt[0] == AT_RMISS)
            {
                _liquidmolwt = null;
                return Double.NaN;
            }
            _liquidmolwt = molwt[0];
            return molwt[0];
        }
        public Double LiquidPseudoCriticalPressure()
        {
            return _GetPhasePropertyByName(_aprLiquid, FluidPhaseRegime.Liquid, "PCMX", _PhasePropertyBasis.Wet) / 1000;
        }
        /// <summary>
        /// SIGMAMX multiplied by 1000; the viscosity getters apply the same factor.
        /// </summary>
        public Double LiquidSurfaceTension()
        {
            return _GetPhasePropertyByName(_aprLiquid, FluidPhaseRegime.Liquid, "SIGMAMX", _PhasePropertyBasis.Wet) * 1000;
        }
        // True critical pressure not available for global phases, return NaN.
        public Double LiquidTrueCriticalPressure()
        {
            // Not Applicable for Mixture Phases
            return Double.NaN;
        }
        public Double LiquidViscosity()
        {
            return _GetPhasePropertyByName(_aprLiquid, FluidPhaseRegime.Liquid, "MUMX", _PhasePropertyBasis.Wet) * 1000;
        }
        // Ratio of Ideal Gas Heat Capacity CpIG and Ideal Gas Heat Capacity at Constant Volume
        // In an ideal gas Cp - Cv equals R.
        public Double Cp_Cv_Ideal()
        {
            // Uses Cv = Cp - R: an ideal-gas Cp of 29100 gives 29100 / (29100 - 8314.4621), about
            // 1.40. CPIGMX is used without scaling, so the ratio holds only when it is in the same
            // units as R.
            var cpig = _GetPhasePropertyByName(_aprVapor, FluidPhaseRegime.Vapor, "CPIGMX", _PhasePropertyBasis.Wet);
            return cpig / (cpig - R);
        }
        // Ratio of Actual Vapor Heat Capacity CPV and Vapor Heat Capacity at Constant Volume
        public Double Cp_Cv_Rigorous()
        {
            return _GetPhasePropertyByName(_aprVapor, FluidPhaseRegime.Vapor, "CPCVMX", _PhasePropertyBasis.Wet);
        }
        // Ratio of Vapor Heat Capacity and Vapor Heat Capacity at Constant Volume
        public Double Cp_Cv_SemiIdeal()
        {
            // Applies the ideal-gas relation Cv = Cp - R to the vapor's CPMX value.
            var cp = _GetPhasePropertyByName(_aprVapor, FluidPhaseRegime.Vapor, "CPMX", _PhasePropertyBasis.Wet);
            return cp / (cp - R);
        }
        // Critical Pressure Used Only for Vapor Phase
        // Not well defined for mixtures.
        // Passing forceRigorous: true returns NaN because no rigorous method is available.
        // VaporPseudoCriticalPressure() is recommended for general use.
        public Double VaporCriticalPressure()
        {
            Boolean dummy;
            return VaporCriticalPressure(out dummy, false);
        }
        public Double VaporCriticalPressure(out Boolean usedRigorousMethod, Boolean forceRigorous = false)
        {
            usedRigorousMethod = forceRigorous;
            if (forceRigorous) {
                // Not implemented.
                return Double.NaN;
            }
            return VaporPseudoCriticalPressure();
        }
        /// <summary>
        /// Vapor molecular weight over vapor molar volume, with the same zero-volume guard as the
        /// liquid.
        /// </summary>
        public Double VaporMassDensity()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprVapor == null) return Double.NaN;
            var mw = VaporMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;

            var dblarr = new double[1];
            _aprVapor.GetRealPhaseVariable(cPHASEVARIABLE.cpvMolarVolume, dblarr, 1);
            if (dblarr[0] == AT_RMISS || dblarr[0] == 0) return Double.NaN;
            return mw / dblarr[0];
        }
        public Double VaporMassEnthalpy()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprVapor == null) return Double.NaN;
            var mw = VaporMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;
            var dblarr = new double[1];
            _aprVapor.GetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, dblarr, 1);
            if (dblarr[0] == AT_RMISS) return Double.NaN;
            return dblarr[0] / mw / 1000;
        }
        public Double VaporMassEntropy()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprVapor == null) return Double.NaN;
            var mw = VaporMolecularWeight();
            if (Double.IsNaN(mw)) return Double.NaN;
            var dblarr = new double[1];
            _aprVapor.GetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, dblarr, 1);
            if (dblarr[0] == AT_RMISS) return Double.NaN;
            return dblarr[0] / mw / 1000;
        }

        // Vapor mass fraction from the molar vapor fraction and the
        // vapor and overall molecular weights: x_vap_mass = x_vap_mole * (MW_vap / MW)
        public Double VaporMassFraction()
        {
            // Example: molar vapor fraction 0.5, vapor MW 30 and overall MW 25 give 0.5 * 30 / 25
            // = 0.6; any NaN input gives NaN.
            var vf = VaporFraction();
            var mv = VaporMolecularWeight();
            var m = OverallMolecularWeight();
            return vf * mv / m;
        }
        public Double VaporMassHeatCapacity()
        {

            // Cached only when not NaN, like the liquid heat capacity.
            if (_vapormasscp.HasValue) return _vapormasscp.GetValueOrDefault();

            var cp = _GetPhasePropertyByName(_aprVapor, FluidPhaseRegime.Vapor, "CPMX-M", _PhasePropertyBasis.Wet) / 1000;
            if (!Double.IsNaN(cp))
                _vapormasscp = cp;
            return cp;
        }
        public Double VaporMolecularWeight()
        {
            if (!_lastFlashSucceeded) return Double.NaN;
            if (_aprVapor == null) return Double.NaN;
            if (_vapormolwt.HasValue) return _vapormolwt.GetValueOrDefault();

            var molwt = new double[1];
            _aprVapor.GetRealPhaseVariable(cPHASEVARIABLE.cpvAMW, molwt, 1);
            if (molwt[0] == AT_RMISS)
            {
                _vapormolwt = null;
                return Double.NaN;
            }
            _vapormolwt = molwt[0];
            return molwt[0];
        }
        public Double VaporPseudoCriticalPressure()
        {
            return _GetPhasePropertyByName(_aprVapor, FluidPhaseRegime.Vapor, "PCMX", _PhasePropertyBasis.Wet) / 1000;
        }
        public Double VaporTrueCriticalPressure()
        {
            // Not Applicable for Mixture Phases
            return Double.NaN;
        }
        public Double VaporViscosity()
        {
            return _GetPhasePropertyByName(_aprVapor, FluidPhaseRegime.Vapor, "MUMX", _PhasePropertyBasis.Wet) * 1000;
        }
        public Double VaporZFactor()
        {
            // ZMX is returned without scaling.
            return _GetPhasePropertyByName(_aprVapor, FluidPhaseRegime.Vapor, "ZMX", _PhasePropertyBasis.Wet);
        }
        /// <summary>
        /// Restores the composition and state captured by _Initialize. The initial values are in
        /// the property system's units, so they are converted to caller units for TPFlash, which
        /// converts them back: 298.15 becomes 25, and 101325 becomes 101.325.
        /// </summary>
        public Boolean ResetFluid()
        {
            if (_aprOverall == null) return false;
            if (Double.IsNaN(_initTemp.GetValueOrDefault(Double.NaN))) return false;
            if (Double.IsNaN(_initPress.GetValueOrDefault(Double.NaN))) return false;
            if (_initNumComp == null) return false;
            if (_initComp == null || _initComp.Length != _initNumComp.Value) return false;

            _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _initComp, _initNumComp.Value);
            return TPFlash(_initTemp.Value - 273.15, _initPress.Value / 1000);
        }
        /// <summary>
        /// Rebuilds every COM binding from the cached path and then flashes back to the initial
        /// state; the result of ResetFluid is discarded.
        /// </summary>
        public void ReinitializeFluid()
        {
            this._ReleaseAll();
            this._Initialize(this._path);
            this.ResetFluid();
        }
        // Sets Overall Phase Composition to Weighted Average of Vapor and Liquid Fractions.
        public bool SetLiquidVaporRatio(double VF, double T, double P) {
            // This flash supplies the liquid and vapor compositions that the blend below mixes.
            bool flash= TPFlashOverall(T, P);
            if (!flash) return false;
            return SetLiquidVaporRatio(VF);
        }
        // Sets Overall Phase Composition to Weighted Average of Vapor and Liquid Fractions.
        public Boolean SetLiquidVaporRatio(Double VF)
        {
            // Writes a new overall composition only. No flash runs, so the getters keep reporting
            // the previous flash until the caller flashes again.
            if (_aprOverall == null) return false;
            if (_aprVapor == null) return false;
            if (_aprLiquid == null) return false;

            var overallNumComps = new int[1];
            var liquidNumComps = new int[1];
            var vaporNumComps = new int[1];

            try
            {
                _aprOverall.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, overallNumComps, 1);
                if (overallNumComps[0] == AT_IMISS) return false;
                _aprVapor.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, vaporNumComps, 1);
                if (vaporNumComps[0] == AT_IMISS) return false;
                _aprLiquid.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, liquidNumComps, 1);
                if (liquidNumComps[0] == AT_IMISS) return false;
                if (overallNumComps[0] != vaporNumComps[0] || overallNumComps[0] != liquidNumComps[0]) return false;

                double[] v = new double[vaporNumComps[0]];
                double[] l = new double[liquidNumComps[0]];
                _aprVapor.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, v, vaporNumComps[0]);
                _aprLiquid.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, l, liquidNumComps[0]);

                // The phase helper decides whether VF counts as all vapor, all liquid or a
                // mixture; only the mixed case blends the two compositions.
                FluidPhaseRegime phase = PSVDictionaries.GetPhaseFromVaporFraction(VF);
                if (phase == FluidPhaseRegime.Vapor)
                {
                    _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, v, vaporNumComps[0]);
                }
                else if (phase == FluidPhaseRegime.Liquid)
                {
                    _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, l, liquidNumComps[0]);
                }
                else
                {
                    // Example: vapor [0.8, 0.2] and liquid [0.1, 0.9] at VF 0.5 blend to [0.45,
                    // 0.55].
                    double[] res = new double[overallNumComps[0]];
                    for (int i = 0; i < overallNumComps[0]; i++)
                    {
                        res[i] = v[i] * VF + l[i] * (1.0 - VF);
                    }
                    _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, res, overallNumComps[0]);
                }
            }

            catch
            {
                return false;
            }


            return true;
        }
        /// <summary>
        /// Saves the mole fractions and entropy of the chosen phase as of the last flash, for later
        /// fire flashes and isentropic flashes. A selection that maps to no bound phase returns
        /// false.
        /// </summary>
        public Boolean StoreFireFractions(FluidPhaseSelection selectedPhase = FluidPhaseSelection.Vapor)
        {
            APVPhase sourcePhase = null;
            switch (selectedPhase)
            {
                case FluidPhaseSelection.Vapor:
                    sourcePhase = _aprVapor;
                    break;
                case FluidPhaseSelection.Liquid:
                    sourcePhase = _aprLiquid;
                    break;
                case FluidPhaseSelection.Overall:
                    sourcePhase = _aprOverall;
                    break;
            }
            if (sourcePhase == null) return false;

            try
            {
                int[] intArray = new int[1];
                sourcePhase.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, intArray, 1);
                if (intArray[0] == AT_IMISS) return false;
                _fireNumComp = intArray[0];
                _fireComp = new double[intArray[0]];
                sourcePhase.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _fireComp, intArray[0]);

                double[] dblArray = new double[1];
                sourcePhase.GetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, dblArray, 1);
                // A missing entropy clears _storedEntropy, which makes IsentropicFlash return
                // false until an entropy is stored again.
                if (dblArray[0] != AT_RMISS)
                    _storedEntropy = dblArray[0];
                else
                    _storedEntropy = null;
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the saved fire composition into the overall phase; the checks reject a store that
        /// is missing, empty or has a mismatched count.
        /// </summary>
        private Boolean _LoadFireFractions()
        {
            if (_aprOverall == null) return false;
            if (_fireNumComp.GetValueOrDefault() <= 0) return false;
            if (_fireComp == null || _fireComp.Length != _fireNumComp.Value) return false;

            try
            {
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _fireComp, _fireNumComp.Value);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Takes a snapshot of the overall composition as it stands now, which may be a composition
        /// loaded but not yet flashed.
        /// </summary>
        public Boolean StoreOverallFractions()
        {
            if (_aprOverall == null) return false;

            try
            {
                int[] numCompArray = new int[1];
                _aprOverall.GetIntegerPhaseVariable(cPHASEVARIABLE.cpvNumComp, numCompArray, 1);
                if (numCompArray[0] == AT_IMISS) return false;
                _storedNumComp = numCompArray[0];
                _storedComp = new double[numCompArray[0]];
                _aprOverall.GetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _storedComp, numCompArray[0]);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes the snapshot back without flashing; the snapshot is kept, so it can be reverted
        /// to repeatedly.
        /// </summary>
        public Boolean RevertOverallFractions()
        {
            if (_aprOverall == null) return false;
            if (_storedNumComp.GetValueOrDefault() <= 0) return false;
            if (_storedComp == null || _storedComp.Length != _storedNumComp.Value) return false;

            try
            {
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvMoleFracs, _storedComp, _storedNumComp.Value);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sets only the pressure; the flash holds the enthalpy already in the overall phase,
        /// normally left there by the previous flash, so the order of calls decides which enthalpy
        /// is used.
        /// </summary>
        public Boolean IsenthalpicFlash(double pout)
        {
            if (Double.IsNaN(pout) || Double.IsInfinity(pout)) return false;
            try
            {
                pout = pout * 1000;
                // A null overall phase throws here, and the catch reports it as false.
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new double[] { pout }, 1);

                return _ExecFlash(cFLASHTYPE.cftPQ);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Flashes to pout at the entropy stored by the last successful flash or by
        /// StoreFireFractions. Because _ExecFlash replaces that entropy on success, chained calls
        /// each start from the previous result's entropy.
        /// </summary>
        public Boolean IsentropicFlash(Double pout)
        {
            if (Double.IsNaN(pout) || Double.IsInfinity(pout)) return false;
            if (Double.IsNaN(_storedEntropy.GetValueOrDefault(Double.NaN))) return false;

            try
            {
                pout = pout * 1000;
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new double[] { pout }, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, new double[] { _storedEntropy.Value }, 1);

                return _ExecFlash(cFLASHTYPE.cftPS);
            }
            catch
            {
                return false;
            }
        }
        public Boolean IsentropicFlashFire(Double pout)
        {
            // Simple wrapper around IsentropicFlash().
            return IsentropicFlash(pout);
        }
        /// <summary>
        /// pout is multiplied by 1000 like the other pressures, and s by 1000 only; there is no NaN
        /// check here, unlike PHFlash.
        /// </summary>
        public Boolean PSFlash(double pout, double s)
        {
            try
            {
                pout = pout * 1000;
                s = s * 1000;
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new double[] { pout }, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvEntropy, new double[] { s }, 1);

                return _ExecFlash(cFLASHTYPE.cftPS);
            }
            catch
            {
                return false;
            }
        }
        public bool PSFlashOverall(Double P , Double S)
        {
            return PSFlash(P, S);
        }
        /// <summary>
        /// The vapor fraction is passed without scaling.
        /// </summary>
        public Boolean PVFlash(double P, double Vf)
        {
            try
            {
                P = P * 1000;
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new double[] { P }, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvVfrac, new double[] { Vf }, 1);

                return _ExecFlash(cFLASHTYPE.cftPV);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the fire composition first; if none is stored, nothing is flashed and the previous
        /// state remains.
        /// </summary>
        public Boolean PVFlashFire(Double P, Double VF)
        {
            if (!_LoadFireFractions()) return false;
            return PVFlash(P, VF);
        }
        /// <summary>
        /// The previous flash's liquid composition becomes the overall composition; if the copy
        /// fails, no flash runs.
        /// </summary>
        public Boolean PVFlashLiquid(Double P, Double VF)
        {
            if (!_SetCompositionByPhase(_aprLiquid)) return false;
            return PVFlash(P, VF);
        }
        public Boolean PVFlashOverall(Double P, Double VF)
        {
            return PVFlash(P, VF);
        }
        public Boolean PVFlashVapor(Double P, Double VF)
        {
            if (!_SetCompositionByPhase(_aprVapor)) return false;
            return PVFlash(P, VF);
        }
        public Boolean PHFlash(double pout, double h)
        {
            if (Double.IsNaN(pout) || Double.IsInfinity(pout)) return false;
            if (Double.IsNaN(h) || Double.IsInfinity(h)) return false;

            try
            {
                pout = pout * 1000;
                h = h * 1000;
                // The overall phase reference is fetched again from the collection before the
                // specifications are written.
                _aprOverall = _phaseCollection.GetPhaseReference(cPHASELABEL.cplOverall);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new double[] { pout }, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvEnthalpy, new double[] { h }, 1);

                return _ExecFlash(cFLASHTYPE.cftPQ);
            }
            catch
            {
                return false;
            }
        }
        // Sets composition to "Liquid" composition, then flashes.
        public Boolean PHFlashLiquid(Double P, Double H)
        {
            if (!_SetCompositionByPhase(_aprLiquid)) return false;
            return PHFlash(P, H);
        }
        public Boolean PHFlashOverall(Double P, Double H)
        {
            return PHFlash(P, H);
        }
        /// <summary>
        /// Example: t = 25 and p = 101.325 are written as 298.15 and 101325.
        /// </summary>
        public Boolean TPFlash(double t, double p)
        {
            if (_aprOverall == null) return false;
            try
            {
                t = t + 273.15;
                
                p = p * 1000;
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, new double[] { t }, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvPressure, new double[] { p }, 1);
                return _ExecFlash(cFLASHTYPE.cftTP);
            }
            catch
            {
                return false;
            }
        }
        public Boolean TPFlashFire(Double t, Double p)
        {
            if (!_LoadFireFractions()) return false;
            return TPFlash(t, p);
        }
        // Sets composition to "Liquid" composition, then flashes.
        public Boolean TPFlashLiquid(Double T, Double P)
        {
            if (!_SetCompositionByPhase(_aprLiquid)) return false;
            return TPFlash(T, P);
        }
        public Boolean TPFlashOverall(Double T, Double P)
        {
            return TPFlash(T, P);
        }
        public Boolean TPFlashVapor(Double T, Double P)
        {
            if (!_SetCompositionByPhase(_aprVapor)) return false;
            return TPFlash(T, P);
        }
        /// <summary>
        /// A null overall phase throws on the first write, and the catch returns false.
        /// </summary>
        public Boolean TVFlash(double t, double Vf)
        {
            try
            {
                t = t + 273.15;
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvTemperature, new double[] { t }, 1);
                _aprOverall.SetRealPhaseVariable(cPHASEVARIABLE.cpvVfrac, new double[] { Vf }, 1);
                if (!_ExecFlash(cFLASHTYPE.cftTV)) return false;
            }
            catch
            {
                return false;
            }
            return true;
        }
        public Boolean TVFlashOverall(Double T, Double VF)
        {
            return TVFlash(T, VF);
        }
        #endregion

        #region IPSVCXSModel Members

        /// <summary>
        /// Releases the COM references of the phases, then the collection, then the property
        /// system, nulling each one and marking the instance disposed. Afterwards the null checks
        /// make most flashes return false and most getters return NaN. Arrays such as the fire
        /// composition are kept, and a later _Initialize replaces only what it reads.
        /// </summary>
        private void _ReleaseAll()
        {
            if (_aprLiquid != null && Marshal.IsComObject(_aprLiquid)) Marshal.ReleaseComObject(_aprLiquid);
            if (_aprVapor != null && Marshal.IsComObject(_aprVapor)) Marshal.ReleaseComObject(_aprVapor);
            if (_aprOverall != null && Marshal.IsComObject(_aprOverall)) Marshal.ReleaseComObject(_aprOverall);
            if (_phaseCollection != null && Marshal.IsComObject(_phaseCollection)) Marshal.ReleaseComObject(_phaseCollection);
            if (_propSystem != null && Marshal.IsComObject(_propSystem)) Marshal.ReleaseComObject(_propSystem);
            _aprLiquid = null;
            _aprVapor = null;
            _aprOverall = null;
            _phaseCollection = null;
            _propSystem = null;
            disposedValue = true;
        }


        /// <summary>
        /// Setting the path rebinds to another case. Unlike ReinitializeFluid, no reset flash
        /// follows, so results describe the new case only after a flash.
        /// </summary>
        string IPSVCXSModel.CXSDataPath
        {
            get { return _path; }
            set
            {
                this._ReleaseAll();
                this._Initialize(value);
            }
        }

        #endregion IPSVCXSModel Members
    }
}
