/*
 * Serializes risk assessment content as a single XML string. WriteContent writes Data.GetXml()
 * after the base content, and ReadContent passes the string it reads back to Data.SetXml.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class RiskAssessmentsData : CoreEntityData
	{
		internal CoreRiskAssessmentsData Data;

		internal RiskAssessmentsData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.Data.GetXml());
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			this.Data.SetXml(reader.ReadString());
		}
	}
}
