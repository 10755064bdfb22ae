/*
 * Holds a composite rate table element. Its composite rates follow the base content and are
 * serialized under the Detail flag.
 */
#region Using directives
using System;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class CompositeRateTableElementData : ResourceRateTableElementData
	{
		internal CompositeRateDefinitionData Rates;
		
		internal CompositeRateTableElementData()
			: base() { }

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			// Detail is passed as the flag that gates the composite details, and ReadContent
			// passes the same one.
			this.Rates.WriteContent(writer, this.DataFlags, CoreDataFlags.Detail);
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			this.Rates.ReadContent(reader, this.DataFlags, CoreDataFlags.Detail);
		}
	}
}
