/*
 * Defines the resource side of the proposal data: resources, resource fields with their values,
 * and travel expense definitions. Resources, fields and expense definitions each belong to a
 * library by id, while a field value belongs to its field through ResourceFieldId. The many
 * collections on ResourceFieldData and ResourceFieldValueData are back-references from every
 * record that selects a field value. Those records cover direct, alias, travel and travel expense
 * defaults and selections.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    /// <summary>
    /// Type, Class and InputType are free strings; this class puts no limit on their values.
    /// </summary>
    public class ResourceData
    {
        public Guid Id { get; set; }
        public Guid ResourceLibraryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Class { get; set; }
        public string InputType { get; set; }
        public bool Conflicted { get; set; }

        public ResourceLibraryData ResourceLibrary { get; set; }
        /// <summary>
        /// A single direct rate element, not a collection, unlike the travel elements and expenses
        /// below.
        /// </summary>
        public DirectRateTableElementData DirectRateTableElement { get; set; }
        public ICollection<TravelRateTableElementData> TravelElements { get; set; }
        public ICollection<TravelRateTableElementExpenseData> TravelElementExpenses { get; set; }
        public ICollection<ResourceAliasData> Aliases { get; set; }
        public ICollection<TravelData> Trips { get; set; }
        public ICollection<TravelExpenseData> TripExpenses { get; set; }
    }

    public class ResourceFieldData
    {
        public Guid Id { get; set; }
        public Guid ResourceFieldLibraryId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// DataType is a string and Position an int; ordering by Position is left to callers.
        /// </summary>
        public string DataType { get; set; }
        public int Position { get; set; }

        /// <summary>
        /// Values a field can take; each ResourceFieldValueData refers back through
        /// ResourceFieldId.
        /// </summary>
        public ICollection<ResourceFieldValueData> Values { get; set; }
        public ResourceFieldLibraryData ResourceFieldLibrary { get; set; }
        public ICollection<DefaultResourceFieldInfoData> DefaultResourceFields { get; set; }
        public ICollection<AliasResourceFieldInfoData> AliasResourceFields { get; set; }
        public ICollection<DefaultTravelResourceFieldInfoData> DefaultTravelResourceFields { get; set; }
        public ICollection<DefaultTravelExpenseResourceFieldInfoData> DefaultTravelExpenseResourceFields { get; set; }
        public ICollection<TravelResourceFieldInfoData> TravelResourceFields { get; set; }
        public ICollection<TravelExpenseResourceFieldInfoData> TravelExpenseResourceFields { get; set; }
    }

    public class ResourceFieldValueData
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Owning field; all six back-reference collections below mirror those on
        /// ResourceFieldData, so a selection record links to both the field and the value.
        /// </summary>
        public Guid ResourceFieldId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Conflicted { get; set; }

        public ResourceFieldData ResourceField { get; set; }
        public ICollection<DefaultResourceFieldInfoData> DefaultResourceFields { get; set; }
        public ICollection<AliasResourceFieldInfoData> AliasResourceFields { get; set; }
        public ICollection<DefaultTravelResourceFieldInfoData> DefaultTravelResourceFields { get; set; }
        public ICollection<DefaultTravelExpenseResourceFieldInfoData> DefaultTravelExpenseResourceFields { get; set; }
        public ICollection<TravelResourceFieldInfoData> TravelResourceFields { get; set; }
        public ICollection<TravelExpenseResourceFieldInfoData> TravelExpenseResourceFields { get; set; }
    }

    public class TravelExpenseDefinitionData
    {
        public Guid Id { get; set; }
        /// <summary>
        /// The library id is named TravelExpenseLibraryId, while the navigation below is
        /// TravelExpenseDefinitionLibrary of type TravelExpenseDefinitionLibraryData.
        /// </summary>
        public Guid TravelExpenseLibraryId { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// Type and DefaultQuantityFormula are bytes (0 to 255) whose meanings are not defined in
        /// this class.
        /// </summary>
        public byte Type { get; set; }
        public byte DefaultQuantityFormula { get; set; }

        public TravelExpenseDefinitionLibraryData TravelExpenseDefinitionLibrary { get; set; }
        public ICollection<TravelRateTableElementExpenseData> TravelElementExpenses { get; set; }
        public ICollection<TravelEstimateExpenseData> TravelEstimateExpenses { get; set; }
        public ICollection<TravelExpenseData> TravelExpenses { get; set; }
    }
}
