using System;

namespace BelneLia.AspenCxs.CxsViewModel
{
    // The outcome of an action invoked on an open case.
    public class CxvActionResult
    {
        public Boolean Succeeded { get; set; }
        public Object Result { get; set; }
    }
}
