/*
 * Holds access-tag entity ids and carries the AccessTags data flag (16).
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core {
	[Serializable]
	[DataFlags(CoreDataFlags.AccessTags)]
	internal struct AccessTagDataContainer {
		internal DataContainer<EntityId> Data;
	}
}
