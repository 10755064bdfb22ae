/*
 * Root buffer with a name and a description. UpdateContent copies both from a StandardEntityData
 * record, and PushContent copies both into one, but only when that record has the Master flag.
 * InitializeNew sets both to empty strings. Equals matches buffers that agree on the Master flag
 * and, when it is set, on both texts.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BOStandardDataBuffer : BONameDataBuffer {
		internal string Description;

		internal BOStandardDataBuffer() {
		}

		internal static void InitializeNew(BOStandardDataBuffer dataBuffer) {
			dataBuffer.Name = string.Empty;
			dataBuffer.Description = string.Empty;
		}

		internal static void UpdateContent(BOStandardDataBuffer dataBuffer, StandardEntityData source) {
			if (source.GetDataFlags(CoreDataFlags.Master)) {
				dataBuffer.Name = (string)source.Name;
				dataBuffer.Description = (string)source.Description;
			}
		}

		internal static void PushContent(BOStandardDataBuffer dataBuffer, StandardEntityData target) {
			if (target.GetDataFlags(CoreDataFlags.Master)) {
				target.Name = dataBuffer.Name;
				target.Description = dataBuffer.Description;
			}
		}

		internal static bool Equals(BOStandardDataBuffer x, BOStandardDataBuffer y) {
			return x.GetDataFlags(CoreDataFlags.Master) == y.GetDataFlags(CoreDataFlags.Master)
				&& (!x.GetDataFlags(CoreDataFlags.Master) || x.Name == y.Name && x.Description == y.Description);
		}
	}
}
