/*
 * Defines the disclosure cost list as one flat DisclosureCostList group with a string name, an
 * integer level and a string proposal id. That group is added and made the top group.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class DisclosureCostDataSourceStrucure : EstimatorDataSourceStructure
    {
        public DisclosureCostDataSourceStrucure(string name)
            :base(name)
        { }

        /// <summary>
        /// The context is not read, so every load produces the same three fields.
        /// </summary>
        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {
            var listGroupDescriptor = new DataGroupDescriptor("DisclosureCostList", "Disclosure Cost List");
            listGroupDescriptor.AddField(new DataFieldDescriptor("DisclosureCostName", "Disclosure Level Name", DataValueType.String));
            listGroupDescriptor.AddField(new DataFieldDescriptor("DisclosureCostLevel", "Disclosure Level", DataValueType.Integer));
            listGroupDescriptor.AddField(new DataFieldDescriptor("DisclosureCostProposalId", "Disclosure Level Proposal Id", DataValueType.String));
            AddGroup(listGroupDescriptor);
            // No collection is added, so the list has only this one level of records.
            SetTopGroup(listGroupDescriptor);
        }
    }
}
