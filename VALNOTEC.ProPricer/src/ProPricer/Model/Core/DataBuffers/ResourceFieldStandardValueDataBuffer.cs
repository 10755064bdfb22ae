/*
 * Buffers a resource field standard value, an arbitrary value object with a description, and
 * copies both fields to and from its DTO every time, with no data-flag checks.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;


namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ResourceFieldStandardValueDataBuffer : BODataBuffer
	{
		private ResourceFieldStandardValueDataBuffer() { }

		internal object Value;
		internal string Description;

		/// <summary>
		/// A new standard value starts with no value and an empty description.
		/// </summary>
		internal static void InitializeNew( ResourceFieldStandardValueDataBuffer dataBuffer )
		{
			dataBuffer.Value = null;
			dataBuffer.Description = string.Empty;
		}

		internal void UpdateContent( ResourceFieldStandardValueData source )
		{
			this.Value = source.Value;
			this.Description = source.Description;
		}

		internal void PushContent( ResourceFieldStandardValueData target )
		{
			target.Value =Value;
			target.Description = Description;
		}

		/// <summary>
		/// Returns true only when both the value and the description match.
		/// </summary>
		internal bool DataEquals( ResourceFieldStandardValueDataBuffer other ) => this.Value == other.Value && this.Description == other.Description;
	}
}
