/*
 * Contract for macro variables: it lists variable keys, gives the name for a key, and resolves a
 * key's value against a source object.
 */
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.General
{
    public interface IMacroProvider
    {
        IEnumerable<string> GetVariableKeys();
        string GetVariableName(string key);
        string GetVariableValue(string key, object source);
    }
}
