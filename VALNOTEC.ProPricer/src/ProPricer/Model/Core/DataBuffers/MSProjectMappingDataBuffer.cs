/*
 * Holds a single text value for one mapping. A null value is stored as an empty string, so Value
 * is never null after Initialize. UpdateContent and PushContent convert the value to and from the
 * DTO's NText.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class MSProjectMappingDataBuffer : BODataBuffer
	{
		#region Fields

		private string value;

		#endregion

		#region Constructor

		private MSProjectMappingDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal MSProjectMapping Owner
		{
			get
			{
				return (MSProjectMapping)base.Owner;
			}
		}

		internal string Value
		{
			get
			{
				return value;
			}

			set
			{
				SetContent(value);
			}
		}

		#endregion

		#region Methods

		internal override void Initialize(General.BusinessObject owner)
		{
			base.Initialize(owner);

			SetContent(null);
		}

		internal void UpdateContent(MSProjectMappingData source)
		{
			SetContent((string)source.Value);
		}

		internal void PushContent(MSProjectMappingData target)
		{
			target.Value = (Data.Core.NText)Value;
		}

		internal bool DataEquals(MSProjectMappingDataBuffer other)
		{
			return
				Value == other.Value;
		}

		/// <summary>
		/// Normalizing null here means DataEquals treats null and empty input as the same value.
		/// </summary>
		private void SetContent(string value)
		{
			this.value = value ?? string.Empty;
		}

		#endregion
	}
}
