/*
 * Adds a Name, reported as OwnerTitle. Equals matches buffers that agree on the Master flag and,
 * when it is set, on Name.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BONameDataBuffer : BODataBuffer {
		internal string Name;

		internal BONameDataBuffer() {
		}

		internal override string OwnerTitle => Name;

		internal static bool Equals(BONameDataBuffer x, BONameDataBuffer y) {
			return x.GetDataFlags(CoreDataFlags.Master) == y.GetDataFlags(CoreDataFlags.Master)
				&& (!x.GetDataFlags(CoreDataFlags.Master) || x.Name == y.Name);
		}
	}
}
