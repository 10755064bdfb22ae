/*
 * Holds a work schedule table's algorithm link, original name, parent folder and access tag set.
 */
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	[DebuggerDisplay("{Owner.Name}")]
	public sealed class WorkScheduleTableDataBuffer : BOStandardDataBuffer, IFolderItemDataBuffer, IAccessTagTargetDataBuffer
	{
		#region Fields

		private Algorithm algorithm;
		internal string OriginalName;
		internal AccessTagSet AccessTagSet;
		#endregion

		#region Constructor

		private WorkScheduleTableDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal Algorithm Algorithm
		{
			get
			{
				return algorithm;
			}

			set
			{
				SetReferenceField(ref algorithm, value);
			}
		}

		public Folder ParentFolder { get; set; }

		/// <summary>
		/// Returns a reference to the field itself, so interface callers replace this buffer's own
		/// tag set rather than a copy.
		/// </summary>
		ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet
		{
			get
			{
				return ref AccessTagSet;
			}
		}

		#endregion
	}
}
