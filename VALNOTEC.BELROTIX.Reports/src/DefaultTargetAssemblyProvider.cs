/*
 * Supplies the process's entry assembly as the assembly scanned for report models and custom
 * parameter types.
 */
namespace VALNOTEC.BELROTIX.Reports
{
    using System.Reflection;

    public class DefaultTargetAssemblyProvider : ITargetAssemblyProvider
    {
        public Assembly GetTargetAssmebly()
        {
            return Assembly.GetEntryAssembly();
        }
    }
}
