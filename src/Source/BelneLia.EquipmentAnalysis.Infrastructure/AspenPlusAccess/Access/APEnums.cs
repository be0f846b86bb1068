/*
 * Defines enumerations for diagnostic levels and categories, flash kinds, a component-or-element
 * basis, phase labels, phase variables and valid-phase sets, each with fixed integer values so
 * casting between these enums and int gives a fixed number.
 */
namespace APVCOMLib
{
    /// <summary>
    /// Values are not contiguous: they run 0 to 4 from cdlTerminal_Error to cdlInformation, then
    /// jump to 8 for cdlDetailed.
    /// </summary>
    public enum cDIAGLEVEL
    {
        cdlDetailed = 8,
        cdlError = 2,
        cdlInformation = 4,
        cdlSevere_Error = 1,
        cdlTerminal_Error = 0,
        cdlWarning = 3
    }

    public enum cDIAGTYPE
    {
        /// <summary>
        /// Each history member is its plain counterpart plus 4, for example cdtSystem 0 gives
        /// cdtHistorySystem 4.
        /// </summary>
        cdtComponents = 3,
        cdtHistoryComponents = 7,
        cdtHistoryProperties = 6,
        cdtHistorySimulation = 5,
        cdtHistorySystem = 4,
        cdtProperties = 2,
        cdtSimulation = 1,
        cdtSystem = 0
    }

    public enum cFLASHTYPE
    {
        cftPQ = 1,
        cftPS = 6,
        cftPU = 7,
        cftPV = 3,
        cftTP = 2,
        cftTQ = 4,
        cftTV = 5
    }

    public enum cHBASE
    {
        /// <summary>
        /// No explicit values, so chbComponent is 0 and chbElement is 1; reordering these members
        /// changes them.
        /// </summary>
        chbComponent,
        chbElement
    }

    public enum cPHASELABEL
    {
        cplAqueous = 7,
        cplLiquid = 2,
        cplLiquid2 = 4,
        cplOrganic = 6,
        cplOverall = 5,
        cplSolid = 3,
        cplUnknown = 8,
        cplVapor = 1
    }

    public enum cPHASEVARIABLE
    {
        /// <summary>
        /// Hex and decimal literals are mixed, yet together the members cover 0 through 30 once
        /// each, for example 0x10 is 16.
        /// </summary>
        cpvAMW = 0x10,
        cpvAqVol = 20,
        cpvBeta = 9,
        cpvCompIndex = 3,
        cpvEnthalpy = 10,
        cpvEntropy = 11,
        cpvFlowRatio = 0x11,
        cpvGibbsEnergy = 12,
        cpvIONSM = 0x17,
        cpvKVL = 14,
        cpvKVL2 = 15,
        cpvMoleFracs = 4,
        cpvMolarVolume = 13,
        cpvNumComp = 2,
        cpvOsmoticP = 0x16,
        cpvPH = 0x15,
        cpvPhaseLabel = 6,
        cpvPhaseState = 5,
        cpvPhaseStatus = 7,
        cpvPressure = 1,
        cpvSolIndex = 0x13,
        cpvTemperature = 0,
        cpvTrueAqCmp = 0x1d,
        cpvTrueBeta = 0x1b,
        cpvTrueComps = 0x12,
        cpvTrueSCmp = 0x19,
        cpvTrueSCp = 30,
        cpvTrueSfrac = 0x1c,
        cpvTrueVfrac = 0x1a,
        cpvTrueVisc = 0x18,
        cpvVfrac = 8
    }

    public enum cVALIDPHASE
    {
        cvpLiquidDirtyWater = 8,
        cvpLiquidFreeWater = 7,
        cvpLiquidOnly = 2,
        cvpSolidOnly = 3,
        cvpVaporLiquid = 4,
        cvpVaporLiquidDirtyWater = 9,
        cvpVaporLiquidFreeWater = 6,
        cvpVaporLiquidLiquid = 5,
        cvpVaporOnly = 1
    }
}
