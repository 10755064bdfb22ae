/*
 * Extension methods that convert between ProposalProcess and ChangeLogProcess and test whether a
 * change-log process exists in the current data model. A nested static class builds two
 * dictionaries once. They pair each non-default proposal process with the change-log member named
 * "Proposal_" plus its name.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data
{
	public static class ChangeLogProcessDescriptor
	{
		/// <summary>
		/// Throws KeyNotFoundException for the default ProposalProcess, which the map leaves out.
		/// </summary>
		public static ChangeLogProcess ToChangeLogProcess(this ProposalProcess source) => Maps.FromProposalProcess[source];

		public static bool IsProposalProcess(this ChangeLogProcess source, out ProposalProcess target) => Maps.ToProposalProcess.TryGetValue(source, out target);

		public static bool IsDefined(this ChangeLogProcess source) {
			if (source == ChangeLogProcess.Unknown)
				return false;

			ProposalProcess provider;
			// A process that maps back to a proposal process is judged by that proposal process;
			// any other value is checked directly.
			return IsProposalProcess(source, out provider) ? DataModel.IsDefined(provider) : DataModel.IsDefined(source);
		}

		private static class Maps
		{
			public static readonly Dictionary<ProposalProcess, ChangeLogProcess> FromProposalProcess = EnumDescriptor
				.GetValues<ProposalProcess>()
				.Where(item => item != default(ProposalProcess))
				.ToDictionary(item => item, item => EnumDescriptor.ToEnum<ChangeLogProcess>(@"Proposal_" + EnumDescriptor.GetName(item)));
			/// <summary>
			/// Inverse of FromProposalProcess, built from it so both directions always agree.
			/// </summary>
			public static readonly Dictionary<ChangeLogProcess, ProposalProcess> ToProposalProcess = FromProposalProcess.ToDictionary(item => item.Value, item => item.Key);
		}
	}
}
