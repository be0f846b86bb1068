/*
 * Declares the property-system calls used here. CalcPhaseEquilibrium1 solves equilibrium over a
 * phase collection. Each phase is then fetched by its label, and its variables are read or written
 * through arrays sized by count. Component data and property names pass as sbyte buffers.
 */
namespace APVCOMLib
{
    using System;

    public interface APVPropSystem
    {
        // Both return the HRESULT: 0 on success, positive where no result is found, negative on an error.
        Int32 CalcPhaseEquilibrium1(APVPhaseCollection phases, cFLASHTYPE flashType, cVALIDPHASE validPhases,
            Int32 maxIterations, Double tolerance);
        Int32 GetPropSetProperty(sbyte[] property, Double temperature, Double pressure, Int32 count,
            Double[] composition, Int32[] positions, cVALIDPHASE validPhase, Int32 basis, Int32 phase,
            Double[] results);
        cDIAGLEVEL GetDiagLevel(cDIAGTYPE diagType);
        void SetDiagLevel(cDIAGTYPE diagType, cDIAGLEVEL diagLevel);
        void SetHBase(cHBASE hBase);
        Int32 TotalComp();
        void GetPackageComponents(Int32 count, sbyte[] aliases, sbyte[] casNumbers, sbyte[] names,
            sbyte[] formulas);
    }

    /// <summary>
    /// Phases are looked up by label, so one collection serves each phase that an equilibrium call
    /// fills.
    /// </summary>
    public interface APVPhaseCollection
    {
        APVPhase GetPhaseReference(cPHASELABEL phaseLabel);
    }

    public interface APVPhase
    {
        void GetRealPhaseVariable(cPHASEVARIABLE variable, Double[] values, Int32 count);
        void GetIntegerPhaseVariable(cPHASEVARIABLE variable, Int32[] values, Int32 count);
        void SetRealPhaseVariable(cPHASEVARIABLE variable, Double[] values, Int32 count);
    }
}
