using System;
using System.Collections.Concurrent;
using AspenPlus;

namespace BelneLia.AspenCxs.CxsViewModel
{
    // Opens case files in Aspen Plus and invokes actions on them.
    public class CxsDataProvider
    {
        // Each case is opened once per path and kept open.
        private readonly ConcurrentDictionary<String, AspenPlusCase> _cases = new ConcurrentDictionary<String, AspenPlusCase>();

        // Invokes the named action of the case at path with args; Succeeded is false where the case
        // can't be opened or the action fails. reopen drops the open case and opens the file again.
        public CxvActionResult InvokeAction(String path, String action, Boolean reopen, params Object[] args)
        {
            try
            {
                if (reopen) _cases.TryRemove(path, out _);
                AspenPlusCase openCase = _cases.GetOrAdd(path, p => new AspenPlusCase(p));
                Object result = typeof(AspenPlusCase).GetMethod(action).Invoke(openCase, args);
                return new CxvActionResult { Succeeded = true, Result = result };
            }
            catch (Exception)
            {
                return new CxvActionResult { Succeeded = false };
            }
        }
    }
}
