/*
 * Describes, for each kind of core component, which columns an object-usage location row shows and
 * how some of those column values are turned into display text. ObjectUsageLocationProperty
 * describes one column: its name, data type, whether it is an attribute, and an optional
 * formatter. ObjectUsageLocationPropertySet wraps a fixed array of these, and its positional and
 * case-insensitive name lookups give the column indexes used to read row values.
 * ObjectUsageLocationDescriptor builds a map from CoreComponentType to property set once, in its
 * static constructor, and GetProperties reads that map, using a Name/Description set for any type
 * that was not registered. Some formatters read other cells of the same row; for example, report
 * names are looked up through the row's Id column.
 */
#region Using Directives

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Registration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Algorithm = VALNOTEC.ProPricer.Model.Algorithm;
using AssociatedCost = VALNOTEC.ProPricer.Model.MaterialAssociatedCost;
using CerTable = VALNOTEC.ProPricer.Model.CerTable;
using EntityId = VALNOTEC.ProPricer.Data.EntityId;
using ESRateTable = VALNOTEC.ProPricer.Model.EscalationRateTable;
using Factor = VALNOTEC.ProPricer.Model.Factor;
using Folder = VALNOTEC.ProPricer.Model.Folder;
using FolderCategory = VALNOTEC.ProPricer.Data.FolderCategory;
using Material = VALNOTEC.ProPricer.Model.General.Material;
using MaterialLibrary = VALNOTEC.ProPricer.Model.MaterialLibrary;
using Proposal = VALNOTEC.ProPricer.Model.Proposal;
using SystemReportCategory = VALNOTEC.ProPricer.Data.SystemReportCategory;
using ResourceClass = VALNOTEC.ProPricer.Model.ResourceClass;
using ResourceSet = VALNOTEC.ProPricer.Model.ResourceSet;
using SystemReport = VALNOTEC.ProPricer.Data.SystemReport;
using SystemResourceSummary = VALNOTEC.ProPricer.Data.SystemResourceSummary;
using Title = VALNOTEC.ProPricer.Model.Title;
using TitleTable = VALNOTEC.ProPricer.Model.TitleTable;
using Travel = VALNOTEC.ProPricer.Model.Travel;
using TravelRateTable = VALNOTEC.ProPricer.Model.TravelRateTable;

#endregion

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// Represents information about a property for a displayable area's location item.
	/// </summary>
	[DebuggerDisplay("Name: \"{Name}\" Type: {DataType.Name}")]
	public sealed class ObjectUsageLocationProperty
	{
		/// <summary>
		/// Gets the name of this location property.
		/// </summary>
		/// <value>The name of this location property.</value>
		public String Name { get; private set; }

		/// <summary>
		/// Gets the data type of this location property.
		/// </summary>
		/// <value>The data type of this location property.</value>
		public Type DataType { get; private set; }

		/// <summary>
		/// Gets a <see cref="Boolean">bool</see> value indicating whether this location property represents an
		/// attribute (<b>true</b>) or not (<b>false</b>).
		/// </summary>
		/// <value><b>true</b> if this location property represents an attribute; otherwise, <b>false</b>.</value>
		public Boolean IsAttribute { get; internal set; }

		/// <summary>
		/// Defaults the data type to String, which most of the shared CommonProperty columns use.
		/// </summary>
		internal ObjectUsageLocationProperty(String name)
			: this(name, typeof(String))
		{
		}

		/// <summary>
		/// Leaves IsAttribute false and Formatter null; callers set those through object
		/// initializers or WithFormatter.
		/// </summary>
		internal ObjectUsageLocationProperty(String name, Type dataType)
		{
			Name = name;
			DataType = dataType;
		}
		
		/// <summary>
		/// Called with the row's LocationInfo and the raw cell value, and returns the display
		/// string (see GetMaterialLibraryName for the shape). Both constructors leave it null, so
		/// only columns given one here carry a formatter.
		/// </summary>
		internal ObjectUsageArea.ValueFormatter Formatter { get; set; }

		/// <summary>
		/// Returns a copy instead of setting Formatter on this instance, because the CommonProperty
		/// columns are static and shared by many sets. Changing Name's formatter in place would
		/// change it for every component type that lists Name. The copy keeps Name, DataType and
		/// IsAttribute but replaces any existing formatter.
		/// </summary>
		internal ObjectUsageLocationProperty WithFormatter(ObjectUsageArea.ValueFormatter formatter)
		{
			return new ObjectUsageLocationProperty(Name, DataType)
			{
			    IsAttribute = IsAttribute,
			    Formatter = formatter
			};
		}
	}

	/// <summary>
	/// Represents a set of <see cref="ObjectUsageLocationProperty">ObjectUsageLocationProperties</see>.
	/// </summary>
	[DebuggerDisplay("Count: {Count}")]
	public sealed class ObjectUsageLocationPropertySet :
		ICountProvider,
		IEnumerable<ObjectUsageLocationProperty>
	{
		/// <summary>
		/// Holds the caller's params array by reference, without copying it. Its order defines the
		/// column indexes that IndexOf returns.
		/// </summary>
		private ObjectUsageLocationProperty[] items;

		/// <summary>
		/// Calling with no arguments gives an empty array and Count 0, which is how component types
		/// with no location columns are registered.
		/// </summary>
		internal ObjectUsageLocationPropertySet(params ObjectUsageLocationProperty[] items)
		{
			this.items = items;
		}

		/// <summary>
		/// Gets the count of properties in this location property set.
		/// </summary>
		/// <value>The count of properties in this location property set.</value>
		public Int32 Count { get { return items.Length; } }

		/// <summary>
		/// Gets the index of the location property that has the given name.
		/// </summary>
		/// <param name="name">The name of the location property to find.</param>
		/// <returns>
		/// The index of the location property that has the given <paramref name="name"/>, or -1 if no property
		/// with the given name was found.
		/// </returns>
		/// <remarks>This method performs a case-insensitive comparison.</remarks>
		public Int32 IndexOf(String name)
		{
			// Linear scan in which the first match wins, so if two columns shared a name, only the
			// lower index would ever be found. A name that matches nothing, including null, leaves
			// -1.
			var value = -1;
			for (var index = 0; index < items.Length; index++)
			{
				if (!items[index].Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				    continue;
					
				value = index;
				break;
			}
		
			return value;
		}
		
		/// <summary>
		/// Finds the location property that has the given name.
		/// </summary>
		/// <param name="name">The name of the location property to find.</param>
		/// <returns>
		/// The <see cref="ObjectUsageLocationProperty">ObjectUsageLocationProperty</see> object that has the
		/// given <paramref name="name"/>, or <b>null</b> if no property with the given name was found.
		/// </returns>
		/// <remarks>This method performs a case-insensitive comparison.</remarks>
		public ObjectUsageLocationProperty Find(String name)
		{
			// Shares IndexOf's case-insensitive, first-match rule; for example, Find("name")
			// returns the column named "Name".
			var index = IndexOf(name);
			return index < 0 ? null : items[index];
		}

		/// <summary>
		/// Gets the location property at the specified index.
		/// </summary>
		/// <value>The location property at the <paramref name="index"/>.</value>
		/// <param name="index">The index of the location property to get.</param>
		public ObjectUsageLocationProperty this[Int32 index]
		{
			// Plain array indexing, so an index below 0 or at or past Count throws
			// IndexOutOfRangeException.
			get { return items[index]; }
		}

		/// <summary>
		/// Gets the location property that has the given name.
		/// </summary>
		/// <value>The location property that has the specified <paramref name="name"/>.</value>
		/// <param name="name">The name of the location property to get.</param>
		/// <remarks>This property performs a case-insensitive comparison.</remarks>
		public ObjectUsageLocationProperty this[String name]
		{
			// Uses the same lookup as Find, but the result passes through Optional.Value instead
			// of being returned directly.
			get { return Optional.Value(Find(name)); }
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// An enumerator object that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<ObjectUsageLocationProperty> GetEnumerator()
		{
			// The cast is needed because an array's public GetEnumerator is the non-generic one.
			return ((IEnumerable<ObjectUsageLocationProperty>)items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Non-generic enumeration over the same array, in the same column order.
			return items.GetEnumerator();
		}

	}

	/// <summary>
	/// Provides information about properties for displayable area location items.
	/// </summary>
	internal static class ObjectUsageLocationDescriptor
	{
		/// <summary>
		/// Filled only during the static constructor and afterwards only read by GetProperties.
		/// </summary>
		private static MapBuffer<CoreComponentType, ObjectUsageLocationPropertySet> locationInfo;

		static ObjectUsageLocationDescriptor()
		{
			// Both shared sets must be assigned before Initialize runs, because Add(type) and
			// AddResourceRateTableElement read them. Building them first also triggers the nested
			// CommonProperty static fields to initialize.
			DefaultProperties = new ObjectUsageLocationPropertySet(
				CommonProperty.Name,
				CommonProperty.Description
				);
			
			ResourceRateTableElementProperties = new ObjectUsageLocationPropertySet(
				CommonProperty.Table,
				CommonProperty.Resource
				);

			// Starts empty, is filled by Initialize, and has TrimToSize called once all
			// registrations are done, since no entries are added after this constructor.
			locationInfo = new MapBuffer<CoreComponentType,ObjectUsageLocationPropertySet>(0);
			Initialize();
			locationInfo.TrimToSize();
		}

		/// <summary>
		/// Registers a type with the shared Name/Description set, so the type gets the same columns
		/// as an unregistered one.
		/// </summary>
		private static void Add(CoreComponentType type)
		{
			Add(type, DefaultProperties);
		}
		
		/// <summary>
		/// All registrations funnel through here into the single map.
		/// </summary>
		private static void Add(CoreComponentType type, ObjectUsageLocationPropertySet properties)
		{
			locationInfo.Add(type, properties);
		}
		
		/// <summary>
		/// Types with no entry fall back to DefaultProperties. Registering an empty set is
		/// different from not registering: SystemSettings returns a set with Count 0, while a type
		/// missing from the map returns the two default columns.
		/// </summary>
		public static ObjectUsageLocationPropertySet GetProperties(CoreComponentType type)
		{
			ObjectUsageLocationPropertySet value;
			if (!locationInfo.TryGetValue(type, out value))
				value = DefaultProperties;

			return value;
		}

		/// <summary>
		/// Direct, Composite and TM rate table elements all receive this one shared Table/Resource
		/// instance.
		/// </summary>
		private static void AddResourceRateTableElement(CoreComponentType type)
		{
			Add(type, ResourceRateTableElementProperties);
		}

        #region CommonAttribute

        /// <summary>
        /// Columns here are flagged IsAttribute and are not String-typed. Id is the Guid column
        /// that GetItemProperty reads to find built-in system items.
        /// </summary>
        private static class CommonAttribute
        {
            public static readonly ObjectUsageLocationProperty HasDetails = new ObjectUsageLocationProperty("HasDetails", typeof(Boolean))
            {
                IsAttribute = true
            };
            
            public static readonly ObjectUsageLocationProperty Id = new ObjectUsageLocationProperty("Id", typeof(Guid))
			{
				IsAttribute = true
			};
        }
        
        #endregion
        
        #region CommonProperty

        /// <summary>
        /// Shared String-typed column definitions reused across many sets. Because the instances
        /// are shared, a per-type formatter must be attached with WithFormatter, as the System
        /// Library entries do, and not by setting Formatter on these fields.
        /// </summary>
        private static class CommonProperty
        {
            public static readonly ObjectUsageLocationProperty Activity = new ObjectUsageLocationProperty("Activity");

            public static readonly ObjectUsageLocationProperty AssociatedCost = new ObjectUsageLocationProperty("AssociatedCost");
            public static readonly ObjectUsageLocationProperty Description = new ObjectUsageLocationProperty("Description");

            public static readonly ObjectUsageLocationProperty Material = new ObjectUsageLocationProperty("Material");

			public static readonly ObjectUsageLocationProperty MaterialAssignment = new ObjectUsageLocationProperty("MaterialAssignment");

			/// <summary>
			/// The formatter sits on the shared instance itself, so every set that lists
			/// MaterialLibrary gets the same fallback. That includes Material, Assembly, Vendor and
			/// the purchasing types.
			/// </summary>
			public static readonly ObjectUsageLocationProperty MaterialLibrary = new ObjectUsageLocationProperty("MaterialLibrary")
			{
				Formatter = GetMaterialLibraryName
			};
			
            public static readonly ObjectUsageLocationProperty Name = new ObjectUsageLocationProperty("Name");
            public static readonly ObjectUsageLocationProperty OfferorTitle = new ObjectUsageLocationProperty("OfferorTitle");
            public static readonly ObjectUsageLocationProperty RateBand = new ObjectUsageLocationProperty("RateBand");
            public static readonly ObjectUsageLocationProperty Resource = new ObjectUsageLocationProperty("Resource");
            public static readonly ObjectUsageLocationProperty ResourceGroup = new ObjectUsageLocationProperty("ResourceGroup");
            public static readonly ObjectUsageLocationProperty Revision = new ObjectUsageLocationProperty("Revision");
            public static readonly ObjectUsageLocationProperty Table = new ObjectUsageLocationProperty("Table");
            public static readonly ObjectUsageLocationProperty Task = new ObjectUsageLocationProperty("Task");

			/// <summary>
			/// The raw value is cast straight to String, so a non-string value throws
			/// InvalidCastException. A null or empty name is replaced with the name of the context
			/// library's common material library, while a value such as "Lib A" is returned
			/// unchanged.
			/// </summary>
			private static String GetMaterialLibraryName(ObjectUsageArea.LocationInfo source, Object value)
			{
				var libraryName = (String)value;
				if (String.IsNullOrEmpty(libraryName))
					libraryName = source.Context.Library.MaterialLibraries.CommonLibrary.Name;

				return libraryName;
			}
		}

        #endregion
        
        /// <summary>
        /// Holds Name then Description, and is returned for every component type not found in the
        /// map.
        /// </summary>
        private static readonly ObjectUsageLocationPropertySet DefaultProperties;

		/// <summary>
		/// Holds Table then Resource, shared by the resource rate table element types.
		/// </summary>
		private static readonly ObjectUsageLocationPropertySet ResourceRateTableElementProperties;

        /// <summary>
        /// This and the two wrappers below only bind the lookup for one kind of system item, and
        /// then defer to GetItemProperty.
        /// </summary>
        private static string GetReportCategoryProperty(ObjectUsageArea.LocationInfo source, object value, Func<SystemReportCategory, string> systemItemPropertySelector)
		{
			return GetItemProperty(source, value, id => SystemReportCategory.Items.Find(id), systemItemPropertySelector);
		}

        private static string GetRegularReportProperty(ObjectUsageArea.LocationInfo source, object value, Func<SystemReport, string> systemItemPropertySelector)
		{
			return GetItemProperty(source, value, id => SystemReport.Items.Find(id), systemItemPropertySelector);
		}
		
		private static string GetResourceSummaryProperty(ObjectUsageArea.LocationInfo source, object value, Func<SystemResourceSummary, string> systemItemPropertySelector)
		{
			return GetItemProperty(source, value, id => SystemResourceSummary.Items.Find(id), systemItemPropertySelector);
		}
		
		/// <summary>
		/// Finds the Id column by name in the row's own area, reads that cell at the row index as a
		/// Guid, and casts it to EntityId for the lookup. If a system item is found, the selected
		/// property, such as its Name, replaces the stored text; if none is found, the raw value is
		/// returned as a string. Each set using these formatters lists CommonAttribute.Id so that
		/// this lookup has a column to read, and the unboxing cast requires that cell to hold a
		/// Guid.
		/// </summary>
		private static string GetItemProperty<TSystemItem>(ObjectUsageArea.LocationInfo source, object value, Func<EntityId, TSystemItem> systemItemLocator, Func<TSystemItem, string> systemItemPropertySelector)
		{
			var idIndex = source.Area.LocationProperties.IndexOf(CommonAttribute.Id.Name);
			var id = (Guid)source.Area.GetValue(source.Index, idIndex);
			var systemItem = systemItemLocator((EntityId)id);
			return systemItem == null ? (string)value : systemItemPropertySelector(systemItem);
		}

        /// <summary>
        /// The order of registration does not affect lookups. Within each set, though, argument
        /// order fixes the column indexes used by IndexOf and GetValue.
        /// </summary>
        private static void Initialize()
        {
            #region Core

            // Empty sets make these core types show no location columns, instead of the
            // Name/Description fallback.
            Add(CoreComponentType.SystemSettings, new ObjectUsageLocationPropertySet());
            Add(CoreComponentType.ProposalDefaults, new ObjectUsageLocationPropertySet());

            #endregion
            // Resources > Rate Tables > Elements

            AddResourceRateTableElement(CoreComponentType.DirectRateTableElement);
			// Shares the set registered for DirectRateTableElement just above.
			AddResourceRateTableElement(CoreComponentType.CompositeRateTableElement);
			AddResourceRateTableElement(CoreComponentType.TMRateTableElement);

            // Band elements are identified by table and rate band, plus the Id attribute, instead
            // of by resource.
            Add(
				CoreComponentType.BandRateTableElement,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.RateBand, CommonAttribute.Id)
				);

            // Resources > Materials > Library

            Add(
				CoreComponentType.MaterialLibrary,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Description)
				);

            // Resources > Materials > Library > Materials

            Add(
				CoreComponentType.Material,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Name, CommonProperty.Description)
				);

            // Same as Material plus the Id attribute; MaterialLibrary's formatter supplies the
            // common library name when the stored name is empty.
            Add(
				CoreComponentType.Assembly,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Name, CommonProperty.Description, CommonAttribute.Id)
				);

            // Associated costs are located by library, owning material and cost, with the library
            // name formatted as for materials.
            Add(
				CoreComponentType.MaterialAssociatedCost,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Material, CommonProperty.AssociatedCost)
				);

            // Proposals

            Add(
				CoreComponentType.Proposal,
				new ObjectUsageLocationPropertySet(
					CommonProperty.Name,
					new ObjectUsageLocationProperty("Version"),
					CommonProperty.Description,
					CommonAttribute.Id,
					CommonAttribute.HasDetails
					)
				);

            // Proposals > Task Resource Assignments

            Add(
				CoreComponentType.ResourceAssignment,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, CommonProperty.Resource)
				);

            // Proposals > Activities

            Add(
				CoreComponentType.Activity,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, CommonProperty.Activity)
				);

            // Extends the Activity columns with the resource assigned to the activity.
            Add(
				CoreComponentType.ActivityResource,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, CommonProperty.Activity, CommonProperty.Resource)
				);

            // Proposals > Task Formula Assignments

            Add(
				CoreComponentType.FormulaAssignment,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, new ObjectUsageLocationProperty("Formula"))
				);

            // Proposals > Task Travel Assignments

            Add(
				CoreComponentType.TravelAssignment,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, new ObjectUsageLocationProperty("Trip"))
				);

            // Proposals > Material Assignments

            Add(
				CoreComponentType.MaterialAssignment,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, CommonProperty.MaterialAssignment)
				);

            // Adds the associated cost to the MaterialAssignment columns, following the same
            // pattern as MaterialAssociatedCost under libraries.
            Add(
				CoreComponentType.MaterialAssignmentAssociatedCost,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, CommonProperty.MaterialAssignment, CommonProperty.AssociatedCost)
				);
            
            // Proposals > Resource Group Assignments

            Add(
				CoreComponentType.ResourceGroupAssignment,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, new ObjectUsageLocationProperty("ResourceGroupID"))
				);

            // The collection is located by task and its description, not by a group identifier as
            // in ResourceGroupAssignment.
            Add(
				CoreComponentType.ResourceGroupAssignmentCollection,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, new ObjectUsageLocationProperty("TaskDescription"))
				);

            // Proposals > Resource Set Assignments

            Add(
				CoreComponentType.ResourceSetAssignment,
				new ObjectUsageLocationPropertySet(CommonProperty.Task, new ObjectUsageLocationProperty("ResourceSetId"))
				);

            // Proposals > Autogroups

            Add(
				CoreComponentType.Autogroup,
				new ObjectUsageLocationPropertySet(CommonProperty.ResourceGroup, CommonProperty.Description)
				);

            // Registered empty so that collection rows show no columns instead of Name and
            // Description.
            Add(CoreComponentType.AutogroupCollection, new ObjectUsageLocationPropertySet());
			
			// Purchasing
			
            Add(
				CoreComponentType.Vendor,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Name)
				);
			
            // Purchase orders, quotes and other costs share one shape: library, material, their
            // own column, then revision.
            Add(
				CoreComponentType.PurchaseOrder,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Material, new ObjectUsageLocationProperty("PurchaseOrder"), CommonProperty.Revision)
				);
			
            // Same shape as PurchaseOrder, with a Quote column.
            Add(
				CoreComponentType.Quote,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Material, new ObjectUsageLocationProperty("Quote"), CommonProperty.Revision)
				);
			
            // Same shape again, with an OtherCost column.
            Add(
				CoreComponentType.OtherCost,
				new ObjectUsageLocationPropertySet(CommonProperty.MaterialLibrary, CommonProperty.Material, new ObjectUsageLocationProperty("OtherCost"), CommonProperty.Revision)
				);

            // System Library

            Add(
                CoreComponentType.ReportCategory,
                new ObjectUsageLocationPropertySet(
                    CommonProperty.Name.WithFormatter((source, value) => GetReportCategoryProperty(source, value, item => item.Name)),
                    CommonAttribute.Id
                    )
                );

            // Name and Description each get their own formatter copy, so the shared CommonProperty
            // instances stay unformatted for other types. The Id column is what those formatters
            // read to find the built-in report.
            Add(
				CoreComponentType.RegularReport,
				new ObjectUsageLocationPropertySet(
					CommonProperty.Name.WithFormatter((source, value) => GetRegularReportProperty(source, value, item => item.Name)),
					CommonProperty.Description.WithFormatter((source, value) => GetRegularReportProperty(source, value, item => item.Description)),
					CommonAttribute.Id
					)
				);

            // Same pattern as RegularReport, resolving text through SystemResourceSummary items.
            Add(
				CoreComponentType.ResourceSummaryDefinition,
				new ObjectUsageLocationPropertySet(
					CommonProperty.Name.WithFormatter((source, value) => GetResourceSummaryProperty(source, value, r => r.Name)),
					CommonProperty.Description.WithFormatter((source, value) => GetResourceSummaryProperty(source, value, r => r.Description)),
					CommonAttribute.Id
					)
				);
			
            // Company Library
			
            Add(
				CoreComponentType.DirectRateOverrideCollection,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // The override collections register Name/Description explicitly, with the same columns
            // as the default set but as separate set instances.
            Add(
				CoreComponentType.BandRateOverrideCollection,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same Name/Description columns as the other override collections.
            Add(
				CoreComponentType.BurdenRateOverrideCollection,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same Name/Description columns as the other override collections.
            Add(
				CoreComponentType.ScheduledRateOverrideCollection,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same Name/Description columns as the other override collections.
            Add(
				CoreComponentType.ExchangeRateOverrideCollection,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Table elements are located by their parent table and their own name.
            Add(
				CoreComponentType.TravelRateTableElement,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.Name)
				);

            // Adds Resource and OfferorTitle to Name to identify a project resource row.
            Add(
                CoreComponentType.ProjectResource,
                new ObjectUsageLocationPropertySet(
                    CommonProperty.Name,
                    CommonProperty.Resource,
                    CommonProperty.OfferorTitle
                    )
                );

            // Like ProjectResource but without the Resource column.
            Add(
                CoreComponentType.ProjectItem,
                new ObjectUsageLocationPropertySet(
                    CommonProperty.Name,
                    CommonProperty.OfferorTitle
                    )
                );

            // Mirrors the Proposal columns Name, Version and Description, but without the Id and
            // HasDetails attributes.
            Add(
                CoreComponentType.FactorRateOverride,
                new ObjectUsageLocationPropertySet(
                    CommonProperty.Name, 
                    new ObjectUsageLocationProperty("Version"), 
                    CommonProperty.Description
                    )
            );

            // Same columns as the default set, registered explicitly.
            Add(
                CoreComponentType.LaborCategory,
                new ObjectUsageLocationPropertySet(
                    CommonProperty.Name,
                    CommonProperty.Description
                    )
                );

            // Table-level entry; its elements, registered next, add a Table column.
            Add(
				CoreComponentType.WorkScheduleTable,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Elements are located by parent table and work schedule.
            Add(
				CoreComponentType.WorkScheduleTableElement,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, new ObjectUsageLocationProperty("WorkSchedule"))
				);

            // Both estimate types register empty sets and so show no location columns.
            Add(CoreComponentType.ThreePointEstimate, new ObjectUsageLocationPropertySet());
            Add(CoreComponentType.DefaultThreePointEstimate, new ObjectUsageLocationPropertySet());

            // Uses the same Table/Name shape as the other table elements.
            Add(
				CoreComponentType.CerTableElement,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.Name)
				);

            // Log entries register an empty set and show no location columns.
            Add(CoreComponentType.ProcessLogEntry, new ObjectUsageLocationPropertySet());

            // Uses the same Table/Name shape as the other table elements.
            Add(
				CoreComponentType.ResourceSetTableElement,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.Name)
				);

            // Registered empty, so no location columns are shown.
            Add(CoreComponentType.SummaryFieldTextElement, new ObjectUsageLocationPropertySet());

            // Registered empty, so no location columns are shown.
            Add(CoreComponentType.ResourceInfoMap, new ObjectUsageLocationPropertySet());

            // Common Library

            Add(
				CoreComponentType.User,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Parent entry for the CerTableElement rows registered above.
            Add(
				CoreComponentType.CerTable,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Parent entry for EscalationRateTableElement, registered next.
            Add(
				CoreComponentType.EscalationRateTable,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Uses the same Table/Name shape as the other table elements.
            Add(
				CoreComponentType.EscalationRateTableElement,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.Name)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.Factor,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.Travel,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Parent entry for TravelRateTableElement, registered earlier.
            Add(
				CoreComponentType.TravelRateTable,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.ResourceGroup,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.Algorithm,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Parent entry for ScheduledRateTableElement, registered next.
            Add(
				CoreComponentType.ScheduledRateTable,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Uses the same Table/Name shape as the other table elements.
            Add(
				CoreComponentType.ScheduledRateTableElement,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.Name)
				);

            // Same columns as the default set, registered explicitly.
            Add(
                CoreComponentType.ResourceClass,
                new ObjectUsageLocationPropertySet(
                    CommonProperty.Name,
                    CommonProperty.Description
                    )
                );

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.RateBand,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Text Template Library

            Add(
				CoreComponentType.SOWTextTemplate,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same Name/Description columns as SOWTextTemplate.
            Add(
				CoreComponentType.BOETextTemplate,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Title Table

            Add(
				CoreComponentType.TitleTable,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.Description)
				);

            // Titles are located by their title table and name, while the table itself uses Table
            // and Description.
            Add(
				CoreComponentType.Title,
				new ObjectUsageLocationPropertySet(CommonProperty.Table, CommonProperty.Name)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.ResourceSet,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.BurdenPool,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.AccountingCalendar,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // Same columns as the default set, registered explicitly.
            Add(
				CoreComponentType.MaterialCostRuleSet,
				new ObjectUsageLocationPropertySet(CommonProperty.Name, CommonProperty.Description)
				);

            // The category column is typed Byte. Its inline formatter unboxes the raw value
            // directly as FolderCategory and shows the text from EnumTextProvider instead of the
            // number.
            Add(
                CoreComponentType.Folder,
                new ObjectUsageLocationPropertySet(
                    CommonProperty.Name,
                    new ObjectUsageLocationProperty("FolderCategory", typeof(Byte))
                    {
                        Formatter = (source, value) => EnumTextProvider.GetText((FolderCategory)value)
                    }
                    )
                );

            // The four form info types register empty sets, so they show no location columns.
            Add(CoreComponentType.DefaultDOEForm4620Info, new ObjectUsageLocationPropertySet());
            Add(CoreComponentType.ProposalDOEForm4620Info, new ObjectUsageLocationPropertySet());
            Add(CoreComponentType.DefaultFWPFormInfo, new ObjectUsageLocationPropertySet());
            Add(CoreComponentType.ProposalFWPFormInfo, new ObjectUsageLocationPropertySet());
        }
	}
}
