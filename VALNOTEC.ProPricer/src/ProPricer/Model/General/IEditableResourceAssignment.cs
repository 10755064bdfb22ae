using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side representation of an editable <see cref="ResourceAssignment"/> object.</summary>
    public interface IEditableResourceAssignment : IBusinessObject, IResourceSpreadContainer, ITimescaledConstrainingPeriodProvider, IScheduledRateTarget {
        /// <summary>Defines the parent collection that contains this data element.</summary>
        new IBusinessObjectCollection<IEditableResourceAssignment> ParentCollection { get; }

        /// <summary>Defines the parent task that contains this data element.</summary>
        new Task ParentTask { get; }

        /// <summary>Defines the information of the current resource assignment.</summary>
        new ResourceAssignmentInfo Info { get; }

        /// <summary>Retrieves or defines the amount type of the current resource assignment, which determines whether this assignment represents cost amounts or equivalent heads (which are [constant cost / numeric value of the 'Equivalent Head' system field for the bound <see cref="Resource"/>]).</summary>
        new ResourceAmountType AmountType { get; set; }

        /// <summary>Determines whether the resource assignment has cost actuals or not.</summary>
        /// <returns>True if the current <see cref="ResourceAssignment"/> element has any cost actuals; false otherwise.</returns>
        bool HasCostActuals();
    }
}
