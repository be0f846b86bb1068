using System;

namespace PSVSizingEngine
{
    // A model whose fluid is read from a case file.
    public interface IPSVCXSModel
    {
        /// <summary>
        /// Setting it on APlusProperties switches the case that ResetFluid then reads.
        /// </summary>
        String CXSDataPath { get; set; }
    }
}
