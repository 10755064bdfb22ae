/*
 * Holds an autogroup's task selection and packs its position and task type into the one Flags
 * byte, so both enum properties read and write shared bits.
 */
using System;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class AutogroupDataBuffer: ResourceGroupAssignmentDefinitionDataBuffer
	{
		#region Fields

		private TaskSelection taskSelection;

		internal byte Flags;

		#endregion

		#region Properties

		internal TaskSelection TaskSelection
		{
			get { return taskSelection; }
			set { this.SetReferenceField(ref taskSelection, value); }
		}

		internal AutogroupPosition Position
		{
			// Position is bits 0–1, so Flags 6 (binary 110) reads as 2.
			get { return (AutogroupPosition)(byte)(Flags & 0x3); }
			set { Flags = (byte)((Flags & ~0x3) | (byte)value); }
		}

		internal AutogroupTaskType TaskType
		{
			get { return (AutogroupTaskType)(byte)(Flags >> 2); }
			// Clears bits 2–3 and ORs the value in there, leaving the position bits alone. Flags 2
			// with task type 1 becomes 6, which the getter shifts back to 1.
			set { Flags = (byte)((Flags & ~0xC) | ((byte)value << 2)); }
		}

		#endregion

		#region Construction

		private AutogroupDataBuffer() {}

		#endregion

		#region Items Access

		internal Autogroup Owner
		{
			get { return (Autogroup)base.Owner; }
		}

		#endregion
	}
}
