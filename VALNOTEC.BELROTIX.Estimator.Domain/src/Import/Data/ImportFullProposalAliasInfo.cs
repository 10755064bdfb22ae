/*
 * Describes one resource alias in a full-proposal import: the task and PBS it belongs to, its
 * resource, an optional indirect pool, rate band and accounting calendar, and two sets of field
 * assignments. The alias name starts as the value passed in and can be replaced by
 * GenerateAliasName. That method either reuses the name of an alias with the same identity,
 * composes a name from the components, or makes the current name unique with a numbered suffix.
 * AliasName should therefore be read after GenerateAliasName when a derived name is wanted.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

    public sealed class ImportFullProposalAliasInfo : BaseInfo, IFullProposalSourceDataProvider
    {
        #region Constructor

        /// <summary>
        /// After construction, this field and localFields are never null, because null arguments
        /// become empty collections; GenerateName relies on that to enumerate them without checks.
        /// </summary>
        private ResourceFieldAssignmentCollection resourceFields;
        private CustomResourceFieldAssignmentCollection localFields;
        /// <summary>
        /// This is the only state GenerateAliasName changes; it is exposed read-only through
        /// AliasName.
        /// </summary>
        private String aliasName;

        /// <summary>
        /// pbs and resource are required, throwing ArgumentNullException when null. The pool, rate
        /// band, calendar and alias name may be null, but a null alias name breaks
        /// GenerateUniqueName, which reads its Length.
        /// </summary>
        private ImportFullProposalAliasInfo(Guid id, Guid taskId, PBSInfo pbs, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand,
                                            ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, AccountingCalendarInfo accountingCalendar, string aliasName, byte resourceIdType) : base(id)
        {
            this.TaskId = taskId;
            this.PBS = pbs ?? throw new ArgumentNullException("pbs");
            this.Resource = resource ?? throw new ArgumentNullException("resource");
            this.IndirectPool = burdenPool;
            this.RateBand = rateBand;
            this.AccountingCalendar = accountingCalendar;
            this.resourceFields = externalCustomFields ?? new ResourceFieldAssignmentCollection();
            this.localFields = customFields ?? new CustomResourceFieldAssignmentCollection();
            this.ResourceIdType = resourceIdType;
            this.aliasName = aliasName;
            this.ResourceIdType = resourceIdType;
        }

        #endregion


        #region Public Properties

        public Guid TaskId { get; private set; }

        public PBSInfo PBS { get; private set; }

        public ResourceInfo Resource { get; private set; }

        public IndirectPoolInfo IndirectPool { get; private set; }

        public RateBandInfo RateBand { get; private set; }

        public AccountingCalendarInfo AccountingCalendar { get; private set; }

        public string AliasName { get { return this.aliasName; } }

        public byte ResourceIdType { get; private set; }
        /// <summary>
        /// Generates alias name from the predefined components.
        /// </summary>
        public void GenerateAliasName(IEnumerable<ResourceAlias> collection, ResourceIdentity identity)
        {
            // A nonzero ResourceIdType skips both reuse and composition, and only de-duplicates
            // the name already held.
            if (this.ResourceIdType != 0)
            {
                this.GenerateUniqueName(collection, identity);
                return;
            }

            // With type 0, an alias already in the collection with an equal identity supplies its
            // name, so equal identities end up sharing one name.
            var existingAlias = collection.FirstOrDefault(x => x.Identity.Equals(identity));
            if (existingAlias != null)
            {
                this.aliasName = (string)existingAlias.Name;
                return;
            }

            // When no alias has a matching identity, the name is built from this alias's own
            // components.
            this.GenerateName();

        }


        #endregion

        #region Public Properties

        public ResourceFieldAssignmentCollection ResourceFields { get { return this.resourceFields; } }

        public CustomResourceFieldAssignmentCollection CustomFields { get { return this.localFields; } }

        #endregion


        #region Private Methods 

        /// <summary>
        /// Builds "Resource (Pool) (Calendar) (Band)", then one "(value)" per resource field and
        /// per custom field, in that order. Null components are skipped, and backslashes are
        /// removed from field values. For example, resource "Engineer" with pool "OH", no calendar,
        /// band "B2" and one field value "Day\Shift" gives "Engineer (OH) (B2) (DayShift)".
        /// </summary>
        private void GenerateName()
        {
            var builder = new System.Text.StringBuilder();

            builder.Append(this.Resource.Name);

            if (this.IndirectPool != null)
            {
                builder.Append(" (" + this.IndirectPool.Name + ")");
            }


            if (this.AccountingCalendar != null)
            {
                builder.Append(" (" + this.AccountingCalendar.Name + ")");
            }

            if (this.RateBand != null)
            {
                builder.Append(" (" + this.RateBand.Name + ")");
            }

            foreach (var item in this.ResourceFields.GetItems())
            {
                builder.Append(" (" + item.Value.Value.Replace("\\", "") + ")");
            }

            foreach (var item in this.CustomFields.GetItems())
            {
                builder.Append(" (" + item.Value.Value.Replace("\\", "") + ")");
            }

            // A result longer than 255 characters is cut to its first 254, while one of exactly
            // 255 is kept whole.
            var length = builder.Length > 255 ? 254 : builder.Length;
            this.aliasName = builder.ToString().Substring(0, length);
        }



        /// <summary>
        /// Appends " (1)", " (2)" and so on to the current name until no other alias (different Id
        /// and non-equal identity) has that name, compared ignoring case. For example, "Welder"
        /// beside existing "Welder" and "Welder (1)" becomes "Welder (2)". With no clash, the name
        /// stays unchanged.
        /// </summary>
        private void GenerateUniqueName(IEnumerable<ResourceAlias> collection, ResourceIdentity identity)
        {
            var newName = this.aliasName;
            var maxLength = 255;

            var index = 0;
            var serial = string.Empty;
            // The whole collection is rescanned on every pass, so each new suffix costs a full
            // pass over it.
            while (collection.Any(a => (Guid)a.Id != this.Id && a.Name.Value.Equals(newName + serial, StringComparison.OrdinalIgnoreCase) && !a.Identity.Equals(identity)))
            {
                if (serial.Length == maxLength - newName.Length && serial == " (" + new string('9', maxLength) + ")")
                {
                    serial = " (" + serial + ")";
                    break;
                }

                index++;
                var length = index.ToString().Length;

                // Only the digit count is weighed against 255 here. For example, a 255-character
                // base at index 1 is cut to 254 characters, and " (1)" is then appended to that.
                // Trimming accumulates across passes because newName is reassigned.
                if (newName.Length + length > maxLength)
                {
                    newName = newName.Substring(0, maxLength - length);
                }

                serial = " (" + index.ToString() + ")";
            }

            this.aliasName = newName + serial;

        }

        #endregion

        #region Factory
        public static class Factory
        {
            public static ImportFullProposalAliasInfo Create(Guid id, Guid taskId, PBSInfo pbs, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand,
                                                             ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, AccountingCalendarInfo accountingCalendar, string aliasName, byte resourceIdType)
            {
                return new ImportFullProposalAliasInfo(id, taskId, pbs, resource, burdenPool, rateBand, externalCustomFields, customFields, accountingCalendar, aliasName, resourceIdType);
            }
        }

        #endregion Factory
    }
}
