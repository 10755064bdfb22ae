/*
 * Carries the Value and Description strings of one custom field standard value. Both are copied to
 * and from the DTO on every call, with no data-flag check.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class CustomFieldStandardValueDataBuffer : BODataBuffer
	{
		internal string Value;

		internal string Description;

		private CustomFieldStandardValueDataBuffer()
		{
		}

		/// <summary>
		/// Sets both strings to empty rather than null, so DataEquals treats two new buffers as
		/// equal.
		/// </summary>
		internal static void InitializeNew(CustomFieldStandardValueDataBuffer dataBuffer)
		{
			dataBuffer.Value = string.Empty;
			dataBuffer.Description = string.Empty;
		}

		internal void UpdateContent(Data.Core.DTO.CustomFieldStandardValueData source)
		{
			this.Value = source.Value;
			this.Description = source.Description;
		}

		internal void PushContent(Data.Core.DTO.CustomFieldStandardValueData target)
		{
			target.Value = this.Value;
			target.Description = this.Description;
		}

		internal bool DataEquals(CustomFieldStandardValueDataBuffer other)
		{
			return this.Value == other.Value && this.Description == other.Description;
		}
	}
}
