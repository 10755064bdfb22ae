using VALNOTEC.BELROTIX.Estimator.FieldDefinitions.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class ResourceValueReader
	{
		private ResourceValueReader()
		{
		}

		/// <summary>
		/// Returns null for a null list or when no value has this definition Id; the first match
		/// wins if there are duplicates.
		/// </summary>
		protected ResourceFieldValue GetResourceFieldValue(IEnumerable<ResourceFieldValue> source, Guid id)
		{
			if(source == null)
			{
				return null;
			}
			return source.FirstOrDefault(f => f.DefinitionId == id);
		}

		public static ResourceValueReader Instance = new ResourceValueReader();
	}
}
