/*
 * Declares a report category that carries only the inherited named-entity data.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ReportCategoryData : NamedEntityData
	{
		internal ReportCategoryData() { }
	}
}
