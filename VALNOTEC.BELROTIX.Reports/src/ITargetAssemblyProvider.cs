/*
 * Supplies the assembly scanned for data group reader types.
 */
using System.Reflection;

namespace VALNOTEC.BELROTIX.Reports {

    public interface ITargetAssemblyProvider {

        Assembly GetTargetAssmebly();

    }

}
