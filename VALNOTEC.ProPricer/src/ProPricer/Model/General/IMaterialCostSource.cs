using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side interface of a <see cref="MaterialCostSource"/> element, which represents a specific cost collection of a defined <see cref="Material"/>.</summary>
    /// <seealso cref="IMaterialCostSourceCollection{TObject}"/>
    /// <seealso cref="ICurrencyProvider"/>
    public interface IMaterialCostSource : IMaterialCostSourceComponent, IBusinessObject, IIdProvider, IEditableNameProvider, IPeriodProvider, ICurrencyProvider, ICustomFieldContainer {
        /// <summary>Defines the parent <see cref="IMaterial"/> element of this cost source element.</summary>
        new IMaterial Parent { get; }

        /// <summary>Defines the parent collection of this cost source element.</summary>
        new IMaterialCostSourceCollection<IMaterialCostSource> ParentCollection { get; }

        /// <summary>Defines the revision of this material cost source element.</summary>
        string Revision { get; set; }

        /// <summary>Defines the computer title for the current cost source object.</summary>
        /// <seealso cref="IIdProvider.Id"/>
        string Title { get; }

        /// <summary>Defines the start date of this material cost source element.</summary>
        TimeFrame FromDate { get; set; }

        /// <summary>Defines the end date of this material cost source element.</summary>
        TimeFrame? ToDate { get; set; }

        /// <summary>Defines the vendor information associated with this material cost source element.</summary>
        Vendor Vendor { get; set; }

        /// <summary>Defines the minimum buy quantity amount associated with this material cost source element.</summary>
        double? MinBuyQty { get; set; }

        /// <summary>Defines the comments for string of this material cost source element.</summary>
        string Comments { get; set; }

        /// <summary>Defines the base date for escalation of this material cost source element.</summary>
        TimeFrame? EscalationBaseDate { get; set; }

        /// <summary>Defines the specified escalation rate for all cost detail items in this material source, if any.</summary>
        /// <remarks>Setting this property has no effect if the value of <see cref="ActualEscalationRate"/> not equal to <see cref="Library.MaterialEscalationRate"/>; in other words, it has no effect if the value of <see cref="EnableDeEscalation"/> is false.</remarks>
        EscalationRateTableElement EscalationRate { get; set; }

        /// <summary>Defines the actual escalation rate table element to be used by this element. The actual escalation rate table for this element.</summary>
        /// <seealso cref="EscalationRate"/>
        /// <seealso cref="EnableDeEscalation"/>
        /// <seealso cref="Library.MaterialEscalationRate"/>
        EscalationRateTableElement ActualEscalationRate { get; }

        /// <summary>Defines whether escalation is enabled for this cost source or not, and whether its de-escalation should be calculated or not.</summary>
        bool EnableDeEscalation { get; set; }

        /// <summary>Defines the custom fields for this material cost source element.</summary>
        new CustomFieldCollection CustomFields { get; }

        /// <summary>Defines the notes for this material cost source element.</summary>
        MaterialCostSourceNotes Notes { get; }

        /// <summary>Defines the collection of cost details for this material cost source element.</summary>
        MaterialCostSourceDetailCollection CostDetails { get; }

        /// <summary>Retrieves the escalated unit cost of the underlying <see cref="Material"/> unit cost (<see cref="IMaterial.UnitCost"/> for a period, and its corresponding factor.</summary>
        /// <param name="period">The target period for the escalated value.</param>
        /// <returns>The escalated unit cost of the material of this source item for the provided period and the calculation factor.</returns>
        UnitCostInfo GetEscalatedUnitCost(TimeFrame period, double baseUnitCost);

        /// <summary>Retrieves the factor for the current material cost source at the given period.</summary>
        /// <param name="period">The target period for the escalated value.</param>
        /// <returns>The escalation factor of the current material cost source element for the given period.</returns>
        double GetEscalationFactor(TimeFrame period);
    }
}
