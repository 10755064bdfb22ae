/*
 * Holds copy settings for resource assignments, adding an internal AddToSpread flag to the base
 * copy options and offering a shared default instance built with the parameterless constructor.
 */
using System.ServiceModel;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;

using static VALNOTEC.Core.Collections.Algorithms;
using static VALNOTEC.ProPricer.Data.EntityId;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public sealed class ResourceAssignmentCopyOptions : CopyOptions
	{
		internal bool AddToSpread;

		public ResourceAssignmentCopyOptions()
		{ }

		/// <summary>
		/// Every caller that uses Default gets this same instance, so a field changed on it is seen
		/// by all of them.
		/// </summary>
		public static readonly ResourceAssignmentCopyOptions Default = new ResourceAssignmentCopyOptions();
	}

}
