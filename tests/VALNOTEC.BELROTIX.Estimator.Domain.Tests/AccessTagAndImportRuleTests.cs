using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Tests
{
    public class AccessTagAndImportRuleTests
    {
        [Fact]
        public void A_proposal_tag_edit_is_refused_when_the_user_keeps_none_of_its_tags()
        {
            var userTag = EntityId.NextId();
            var proposalTag = EntityId.NextId();
            var otherTag = EntityId.NextId();
            var component = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), EntityId.NextId(), new[] { new TagInfo(proposalTag) });
            var tree = ProposalNode.Factory.Create(component);
            var visitor = new ProposalVisitor(new UpdateInfo(component, new[] { userTag }, add: new[] { otherTag }), new TaggableEditContext());

            Assert.Throws<AssignNotSupportedByUserTagsException>(() => tree.Accept(visitor));
        }

        [Fact]
        public void A_breakdown_tag_edit_leaves_the_element_after_the_target_alone()
        {
            var (first, second) = (EntityId.NextId(), EntityId.NextId());
            var proposal = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), EntityId.NextId(), new[] { new TagInfo(first), new TagInfo(second) });
            var target = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), EntityId.NextId(), proposal.Id, proposal.Id, new[] { new TagInfo(first) });
            var sibling = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), EntityId.NextId(), proposal.Id, proposal.Id, new[] { new TagInfo(first) });
            var tree = ProposalNode.Factory.Create(proposal);
            tree.Add(PBSNode.Factory.Create(target));
            tree.Add(PBSNode.Factory.Create(sibling));
            var context = new TaggableEditContext();

            tree.Accept(new PBSVisitor(new UpdateInfo(target, new[] { first, second }, add: new[] { second }), context));

            Assert.Equal(new[] { target }, context.GetUpdated());
            Assert.Equal(new[] { first }, sibling.Tags.Select(t => t.Tag));
        }

        [Fact]
        public void A_task_tag_edit_is_checked_against_its_own_container_and_not_a_tagged_sibling_before_it()
        {
            var (first, second) = (EntityId.NextId(), EntityId.NextId());
            var proposal = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), EntityId.NextId(), new[] { new TagInfo(first), new TagInfo(second) });
            var sibling = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), EntityId.NextId(), proposal.Id, proposal.Id, new[] { new TagInfo(first) });
            var container = TaggableComponent.Factory.CreatePBS(EntityId.NextId(), EntityId.NextId(), proposal.Id, proposal.Id);
            var task = TaggableComponent.Factory.CreateTask(EntityId.NextId(), EntityId.NextId(), container.Id, proposal.Id);
            var containerNode = PBSNode.Factory.Create(container);
            containerNode.Add(TaskNode.Factory.Create(task));
            var tree = ProposalNode.Factory.Create(proposal);
            tree.Add(PBSNode.Factory.Create(sibling));
            tree.Add(containerNode);

            tree.Accept(new TaskVisitor(new UpdateInfo(task, new[] { first, second }, add: new[] { second }), new TaggableEditContext()));

            Assert.Equal(new[] { second }, task.Tags.Select(t => t.Tag));
        }

        [Fact]
        public void An_imported_task_field_may_not_take_the_breakdown_name()
        {
            var sharedInfo = new ImportFullProposalSharedInfo();
            sharedInfo.TaskFieldDefinitions.Add(Guid.NewGuid(), "wbs", "Text", "Alphabetic", false);
            var generalInfo = ProposalGeneralInfo.Factory.Import(EntityId.NextId(), EntityId.NextId(),
                new ProposalDefaults { PBSName = new PBSName("WBS"), TaskIdName = new TaskIdName("Task ID") });
            var service = new ImportTaskCustomFieldsService(new ServiceProviderStub());

            Assert.Throws<CustomTaskFieldNameExistsAsPBSNameException>(() => service.Import(sharedInfo, EntityId.NextId(), generalInfo));
        }

        private sealed class ServiceProviderStub : IServiceProvider
        {
            public object GetService(Type serviceType) => null;
        }
    }
}
