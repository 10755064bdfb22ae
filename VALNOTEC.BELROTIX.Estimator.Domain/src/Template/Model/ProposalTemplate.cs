/*
 * Models a proposal template as an aggregate with a required name and an optional description,
 * taggable through its id. Factory.Create records a ProposalTemplateCreated event for a brand-new
 * template, while CreateFrom rebuilds one from a ProposalTemplateSnapshot without recording any
 * event. GetSnapshot and CreateFrom convert the name between TemplateName and its Name string.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model
{
    public sealed class ProposalTemplate
        : AggregateRoot, ITaggableSource
    {
        private TemplateName name;
        private StandardText description;

        private ProposalTemplate(EntityId id, TemplateName name, StandardText description) : base(id)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.description = description;
        }

        public TemplateName Name => name;

        public void Rename(TemplateName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Returns early when the new name compares equal with ==, leaving the field unchanged.
            if (this.name == name)
            {
                return;
            }

            this.name = name;
        }

        public StandardText Description => description;

        /// <summary>
        /// Unlike Rename, this accepts a null description and stores it.
        /// </summary>
        public void Update(StandardText description)
        {
            if (this.description == description)
            {
                return;
            }

            this.description = description;
        }

        public ProposalTemplateSnapshot GetSnapshot()
        {
            return new ProposalTemplateSnapshot
            {
                Id = id,
                Name = name.Name,
                Description = description
            };
        }

        /// <summary>
        /// Explicit ITaggableSource member that exposes the same Id the aggregate already has.
        /// </summary>
        EntityId ITaggableSource.Id => Id;

        public static class Factory
        {
            public static ProposalTemplate Create(EntityId id, TemplateName name, StandardText description)
            {
                ProposalTemplate proposalTemplate = new ProposalTemplate(id, name, description);

                // DOMAIN EVENT
                proposalTemplate.Record(new ProposalTemplateCreated(proposalTemplate));

                return proposalTemplate;
            }

            public static ProposalTemplate CreateFrom(ProposalTemplateSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // No event is recorded here, so loading a stored template does not appear as a new
                // creation.
                return new ProposalTemplate(snapshot.Id, new TemplateName(snapshot.Name), snapshot.Description);
            }
        }
    }
}
