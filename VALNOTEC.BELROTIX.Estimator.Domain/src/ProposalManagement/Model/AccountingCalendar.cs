using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// <c>AccountingCalendar</c> Entity class.
    /// </summary>
    public sealed class AccountingCalendar : DataBaseEntity
    {
        /// <summary>
        /// <c>AccountingCalendar</c> description.
        /// </summary>
        private StandardText description;

        /// <summary>
        /// Hours per period, held by reference as passed in; no copy is made here, so the caller's
        /// list and this calendar see the same items.
        /// </summary>
        private IList<AccountingHour> accountingHours;

        /// <summary>
        /// Construct a new instance of <c>AccountingCalendar</c>
        /// </summary>
        /// <param name="id">AccountingCalendar identifier.</param>
        /// <param name="name">AccountingCalendar name.</param>
        /// <param name="description">AccountingCalendar description.</param>
        /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
        private AccountingCalendar(EntityId id
            , StandardName name
            , StandardText description
            , IList<AccountingHour> accountingHours)
            : base(id, name)
        {
            this.description = description;
            // The list is stored without a null check, unlike Sync, so GetSnapshot fails on a
            // calendar built with a null list.
            this.accountingHours = accountingHours;
        }

        /// <summary>
        /// Gets the <c>AccountingCalendar</c> description
        /// </summary>
        public StandardText Description { get => description; }
        /// <summary>
        /// Returns the stored list itself, so adding or removing items through it changes this
        /// calendar without RaiseOnChanged.
        /// </summary>
        public IList<AccountingHour> AccountingHours { get => accountingHours; }

        /// <summary>
        /// Sync internal informations
        /// </summary>
        /// <param name="description"></param>
        public void Sync(StandardText description, IList<AccountingHour> accountingHours)
        {
            this.description = description;
            // A null list is rejected here, but the description may be null; the description is
            // assigned before the check, so it stays changed when the throw happens.
            this.accountingHours = accountingHours ?? throw new System.InvalidOperationException("Invalid accounting hours");
            // Raised on every call, even when the values passed in equal the current ones.
            RaiseOnChanged();
        }

        /// <summary>
        /// Retrieves a <c>AccountingCalendarSnapshot</c> containing the persistente informations of this calendar.
        /// </summary>
        /// <returns>A <c>AccountingCalendarSnapshot</c> object.</returns>
        public AccountingCalendarSnapshot GetSnapshot()
        {
            // A null description is stored as a null value; each hour is turned into its own
            // snapshot, so the result shares no objects with this calendar.
            return new AccountingCalendarSnapshot()
            {
                Id = Id.Value,
                Name = Name.Value,
                Description = description?.Value,
                AccountingHours = this.accountingHours.Select(x => x.GetSnapshot()).ToList()
            };
        }

        /// <summary>
        /// Defines a factory for <c>AccountingCalendar</c> objects.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Construct a new instance of <c>AccountingCalendar</c>.
            /// </summary>
            /// <param name="id">AccountingCalendar identifier.</param>
            /// <param name="name">AccountingCalendar name.</param>
            /// <param name="description">AccountingCalendar description.</param>
            /// <returns>A new instance of <c>AccountingCalendar</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static AccountingCalendar Create(EntityId id
                , StandardName name
                , StandardText description
                , List<AccountingHour> accountingHours)
            {
                return new AccountingCalendar(id, name, description, accountingHours);
            }

            /// <summary>
            /// Construct a new instance of <c>AccountingCalendar</c> using pre defined options values.
            /// </summary>
            /// <param name="snapshot">Pre loaded values.</param>
            /// <returns>A new instance of <c>AccountingCalendar</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static AccountingCalendar CreateFrom(AccountingCalendarSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                // Id, name and description are passed as raw snapshot values, so implicit
                // conversions to the value types are assumed. The hours are rebuilt as new
                // AccountingHour objects, one for each snapshot entry in the same order.
                return new AccountingCalendar(snapshot.Id
                    , snapshot.Name
                    , snapshot.Description
                    , snapshot.AccountingHours.Select(x => new AccountingHour(x.Period, x.Hours)).ToList());
            }

            /// <summary>
            /// Construct a new instance of <c>AccountingCalendar</c> copy of the given source.
            /// </summary>
            /// <param name="source">Source from wich copy.</param>
            /// <param name="relocator">Object for copy operation.</param>
            /// <returns>A new instance of <c>AccountingCalendar</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static AccountingCalendar CopyFrom(AccountingCalendar source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));

                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));

                // Only the id is remapped into the target proposal; the hours list is passed by
                // reference, so source and copy share one list.
                return new AccountingCalendar
                    (new EntityId(relocator.SourceData.AccountingCalendars.Relocate(source.Id.Value))
                    , source.Name
                    , source.Description
                    , source.accountingHours);
            }
        }
    }

    /// <summary>
    /// <c>AccountingHour</c> value object class.
    /// </summary>
    public sealed class AccountingHour : ValueObject<AccountingHour>
    {
        /// <summary>
        /// Construct a new instance of <c>AccountingHour</c>
        /// </summary>
        /// <param name="period">Period of time.</param>
        /// <param name="hours">Hours in period.</param>
        public AccountingHour(DateTime period, double hours)
        {
            Period = period;
            Hours = hours;
        }

        /// <summary>
        /// Gets the <c>AccountingHour</c> period
        /// </summary>
        public DateTime Period { get; private set; }

        /// <summary>
        /// Gets the <c>AccountingHour</c> hours
        /// </summary>
        public double Hours { get; private set; }

        /// <summary>
        /// Two hours are equal when both period and hours match exactly; the double is compared as
        /// is, with no tolerance.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>() { Period, Hours };
        }

        /// <summary>
        /// Retrieves a <c>AccountingHourSnapshot</c> containing the persistente informations of this entity.
        /// </summary>
        /// <returns>A <c>AccountingHourSnapshot</c> object.</returns>
        public AccountingHourSnapshot GetSnapshot()
        {
            return new AccountingHourSnapshot()
            { 
                Period = this.Period,
                Hours = this.Hours
            };
        }
    }

    /// <summary>
    /// Set up by either id or name; GetMessage shows the name when one is set, and the id
    /// otherwise.
    /// </summary>
    public sealed class AccountingCalendarNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public AccountingCalendarNotFoundException(EntityId id)
            : base(null)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public AccountingCalendarNotFoundException(StandardName name)
            : base(null)
        {
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; } = default!;
        public StandardName Name { get; private set; } = default!;

        protected override string GetMessage()
        {
            // The name is preferred; when the id constructor was used, Name is null and the id's
            // value is shown instead.
            return $"Accounting Calendar Data '{Name?.Value ?? Id.Value.ToString()}' not found.";
        }
    }
}
