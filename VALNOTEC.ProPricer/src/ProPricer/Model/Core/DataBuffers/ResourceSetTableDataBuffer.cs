/*
 * Holds the data of a table that can sit in a folder and carry access tags. It adds an original
 * name, a parent folder and an access tag set to the standard buffer fields.
 */
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	[DebuggerDisplay("{Owner.Name}")]
	public sealed class ResourceSetTableDataBuffer : BOStandardDataBuffer, IFolderItemDataBuffer, IAccessTagTargetDataBuffer
	{
		#region Fields

		internal string OriginalName;
		internal AccessTagSet AccessTagSet;
		#endregion

		#region Constructor

		private ResourceSetTableDataBuffer()
		{
		}

		#endregion

		#region Properties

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
