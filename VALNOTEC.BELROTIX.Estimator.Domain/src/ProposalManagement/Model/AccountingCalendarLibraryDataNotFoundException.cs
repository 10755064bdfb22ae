/*
 * Exception carrying the EntityId of accounting calendar library data that could not be found,
 * with a message built from that id's value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model {
    public sealed class AccountingCalendarLibraryDataNotFoundException : EstimatorException {
        public AccountingCalendarLibraryDataNotFoundException(EntityId id) : base() {
            // A null id throws at construction, and Id is only set here, so GetMessage can read
            // Id.Value.
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }
        public EntityId Id { get; private set; }
        protected override string GetMessage() => $"Accounting Calendar Library Data '{Id.Value}' not found.";
    }
}
