/*
 * Holds one standard value of a summary field, a value string and a description, which are copied
 * to and from its data object and compared with ordinal string equality.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class SummaryFieldStandardValueDataBuffer : BODataBuffer
	{
		internal string Value;
		internal string Description;

		private SummaryFieldStandardValueDataBuffer() { }

		/// <summary>
		/// New values start with empty strings rather than null.
		/// </summary>
		internal static void InitializeNew(SummaryFieldStandardValueDataBuffer dataBuffer)
		{
			dataBuffer.Value = string.Empty;
			dataBuffer.Description = string.Empty;
		}

		internal void UpdateContent(SummaryFieldStandardValueData source)
		{
			Value = source.Value;
			Description = source.Description;
		}

		internal void PushContent(SummaryFieldStandardValueData target)
		{
			target.Value = Value;
			target.Description = Description;
		}

		internal bool DataEquals(SummaryFieldStandardValueDataBuffer other)
		{
			return Value == other.Value
				&& Description == other.Description;
		}
	}
}
