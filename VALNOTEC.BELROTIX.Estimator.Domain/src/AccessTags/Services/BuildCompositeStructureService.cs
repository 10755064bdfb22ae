/*
 * Builds a Node tree from a ComponentStructure by choosing a build strategy from the target
 * component's Type, then passing the strategy the target, master and components. The private
 * factory creates a new strategy object on every call, so no state carries over between builds.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
	public sealed class BuildCompositeStructureService : IBuildCompositeStructureService
	{
		public Node Build(ComponentStructure structure)
		{
			var strategy = StrategyFactory.GetStrategy(structure.Target);

			return strategy.Build(structure.Target, structure.Master, structure.Components);
		}

		private static class StrategyFactory
		{
			public static IBuildCompositeStructureStrategy GetStrategy(TaggableComponent component)
			{
				// The checks run in order on the target alone; the master and components play no
				// part in choosing the strategy.
				if (component.Type == ComponentType.Proposal)
				{
					return new BuildProposalStructureStrategy();
				}
				else if (component.Type == ComponentType.PBS)
				{
					return new BuildPBSStructureStrategy();
				}
				else if (component.Type == ComponentType.Task)
				{
					return new BuildTaskStructureStrategy();
				}
				else if (component.Type == ComponentType.ProposalTemplate)
				{
					return new BuildProposalTemplateStructureStrategy();
				}
				else
				{
					// Any Type other than Proposal, PBS, Task or ProposalTemplate ends here, with
					// an exception that carries no message.
					throw new InvalidOperationException();
				}
			}
		}
	}
}
