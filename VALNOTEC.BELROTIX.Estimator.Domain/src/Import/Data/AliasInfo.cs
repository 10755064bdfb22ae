/*
 * Describes one resource alias being imported: the PBS and resource it belongs to, an optional
 * burden pool, rate band and accounting calendar, two sets of custom resource field values, and
 * the alias name. GenerateAliasName settles the final name against the aliases already present.
 * For a nonzero ResourceIdType it keeps the requested name and adds a numeric suffix until no
 * other alias holds it. Otherwise it reuses the name of an alias with the same identity, or builds
 * one from the resource and its attributes. Until it runs, AliasName holds the name passed to the
 * factory.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class AliasInfo : BaseInfo, ISourceDataProvider
    {
        /// <summary>
        /// Filled from the factory's externalCustomFields argument and exposed as ResourceFields;
        /// localFields is exposed as CustomFields.
        /// </summary>
        private CustomResourceFieldAssignmentCollection resourceFields;
        private CustomResourceFieldAssignmentCollection localFields;
        private string aliasName;

        private AliasInfo(Guid id,
            PBSInfo pbs,
            ResourceInfo resource,
            IndirectPoolInfo burdenPool,
            RateBandInfo rateBand,
            CustomResourceFieldAssignmentCollection externalCustomFields,
            CustomResourceFieldAssignmentCollection customFields,
            AccountingCalendarInfo accountingCalendar,
            string aliasName,
            byte resourceIdType)
            : base(id)
        {
            // PBS and resource are required; pool, rate band and calendar may be null, and
            // GenerateName then leaves them out.
            PBS = pbs ?? throw new ArgumentNullException("pbs");
            Resource = resource ?? throw new ArgumentNullException("resource");
            IndirectPool = burdenPool;
            RateBand = rateBand;
            AccountingCalendar = accountingCalendar;
            // A missing field collection becomes an empty one, so GenerateName can enumerate both
            // without null checks.
            resourceFields = externalCustomFields ?? new CustomResourceFieldAssignmentCollection();
            localFields = customFields ?? new CustomResourceFieldAssignmentCollection();
            this.aliasName = aliasName;
            ResourceIdType = resourceIdType;
        }

        public PBSInfo PBS { get; private set; }
        public ResourceInfo Resource { get; private set; }
        public IndirectPoolInfo IndirectPool { get; private set; }
        public RateBandInfo RateBand { get; private set; }
        public AccountingCalendarInfo AccountingCalendar { get; private set; }
        public CustomResourceFieldAssignmentCollection ResourceFields { get { return resourceFields; } }
        public CustomResourceFieldAssignmentCollection CustomFields { get { return localFields; } }
        public byte ResourceIdType { get; private set; }
        public string AliasName { get { return aliasName; } }

        public void GenerateAliasName(IEnumerable<ResourceAlias> collection, ResourceIdentity identity)
        {
            // Any nonzero ResourceIdType keeps the requested name and only makes it unique; in
            // that case the identity serves only to ignore aliases of the same identity.
            if (ResourceIdType != 0)
            {
                GenerateUniqueName(collection, identity);
                return;
            }

            // With type 0, an alias of equal identity lends its name, so equal identities end up
            // with the same alias name.
            var existingAlias = collection.FirstOrDefault(x => x.Identity.Equals(identity));

            if (existingAlias != null)
            {
                this.aliasName = (string)existingAlias.Name;
                return;
            }

            GenerateName();
        }

        /// <summary>
        /// Appends the resource name and then each present attribute in parentheses, in this order:
        /// pool, calendar, rate band, external fields, custom fields. For example, resource
        /// Engineer with pool Overhead and calendar Standard gives "Engineer (Overhead)
        /// (Standard)".
        /// </summary>
        private void GenerateName()
        {
            var sb = new StringBuilder();
            sb.Append(Resource.Name);

            if (IndirectPool != null)
            {
                sb.Append(" (" + IndirectPool.Name + ")");
            }

            if (AccountingCalendar != null)
            {
                sb.Append(" (" + AccountingCalendar.Name + ")");
            }

            if (RateBand != null)
            {
                sb.Append(" (" + RateBand.Name + ")");
            }

            foreach (var field in ResourceFields.GetItems())
            {
                // Backslashes are removed from each field value before it is appended.
                sb.Append(" (" + field.Value.Value.Replace("\\","") + ")");
            }

            foreach (var field in CustomFields.GetItems())
            {
                sb.Append(" (" + field.Value.Value.Replace("\\", "") + ")");
            }

            // The result is cut to its first 255 characters, so a long combination can lose its
            // trailing parentheses.
            int length = sb.Length > 255 ? 255 : sb.Length;
            aliasName = sb.ToString().Substring(0, length);
        }

        /// <summary>
        /// Tries the requested name, then suffixes " (1)", " (2)" and so on. An existing alias
        /// blocks a candidate only if it has a different Id, a different identity and the same
        /// name, ignoring case. Example: requested "Analyst", with other aliases named "Analyst"
        /// and "analyst (1)", is rejected twice and settles on "Analyst (2)".
        /// </summary>
        private void GenerateUniqueName(IEnumerable<ResourceAlias> collection, ResourceIdentity identity)
        {
            var name = aliasName; // Requested name.
            var maxLength = 255;
            var i = 0;

            var newName = string.Empty;

            while (collection.Any(a => (Guid)a.Id != Id && a.Name.Value.Equals(name + newName, StringComparison.OrdinalIgnoreCase) && !a.Identity.Equals(identity)))
            {
                // Check for overflow condition.  This means that we're trying to generate a new unique
                // alias, but it has gotten so long that we're past the (255 - requested alias length)
                // mark.  String concantenation begins to chop off the end of the Alias, meaning
                // that it will never be unique.  Stop.

                if (newName.Length == (maxLength - name.Length) && newName == " (" + new string('9', (maxLength)) + ")")
                {
                    newName = " (" + newName + ")";
                    break;
                }

                // Append a monotonically increasing increment onto the original (requested) name.

                ++i;

                // Determine how big the potentially new affixed name will become.  If it's already
                // bigger than what's allowed in the database table, chop it.

                var newNameLength = i.ToString().Length;

                // The shortened base is kept for later rounds because name is reassigned. For
                // example, a 254-character name with i = 10 is cut to 253 characters.
                if (name.Length + newNameLength > maxLength)
                {
                    name = name.Substring(0, (maxLength - newNameLength));
                }

                // Archive the new name so we can test it by iterating over the monotonically
                // increasing loop.

                newName = " (" + i.ToString() + ")";
            }

            // If the first candidate is already free, the loop never runs and the requested name
            // is kept unchanged.
            aliasName = name + newName;
        }

        public static class Factory
        {
            public static AliasInfo Create(Guid id,
                PBSInfo pbs,
                ResourceInfo resource,
                IndirectPoolInfo burdenPool,
                RateBandInfo rateBand,
                CustomResourceFieldAssignmentCollection externalCustomFields,
                CustomResourceFieldAssignmentCollection customFields,
                AccountingCalendarInfo accountingCalendar,
                string aliasName,
                byte resourceIdType
                )
            {
                return new AliasInfo(
                    id,
                    pbs,
                    resource,
                    burdenPool,
                    rateBand,
                    externalCustomFields,
                    customFields,
                    accountingCalendar,
                    aliasName,
                    resourceIdType
                    );
            }
        }
    }
}
