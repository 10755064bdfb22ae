/*
 * Declares an activity resource record that adds nothing to its assignment base class beyond the
 * descriptor attribute.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	[DataDescriptorType( typeof( ResourceAssignmentIdentityData.IncludeWorksheduleFieldsDescriptor ) )]
	public sealed class ActivityResourceData : ResourceAssignmentBaseData { internal ActivityResourceData() { } }
}
