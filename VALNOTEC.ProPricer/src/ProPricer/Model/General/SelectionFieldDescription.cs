/*
 * Supplies display text for selection fields and proposal header values, read from a resource set
 * embedded in the assembly that defines this type. Each constant in Keys names one resource entry.
 * Each static property reads its entry by passing the matching constant to GetEntry. GetEntry goes
 * to a shared provider keyed by this type rather than to an instance, so all lookups share one
 * source of text.
 */
using System;
using System.Reflection;
using System.Resources;

namespace VALNOTEC.ProPricer.Model.General
{
	using VALNOTEC.ProPricer.General;

	public class SelectionFieldDescription : SRTextProvider
	{
        /// <summary>
        /// Binds lookups to the resource set with this base name in this type's assembly. If the
        /// name does not match the embedded resource, no entry can be found. The constructor is
        /// private, so code outside the class cannot create instances.
        /// </summary>
        private SelectionFieldDescription() :
            base(new ResourceManager("VALNOTEC.ProPricer.Client.Resources.SelectionFieldDescription", typeof(SelectionFieldDescription).GetTypeInfo().Assembly))
        {
        }

        /// <summary>
        /// Each constant's value is the resource entry name and equals its own identifier. Changing
        /// a value without renaming the entry in the resource set breaks that lookup. Because these
        /// are const, their values are copied into calling code at build time, so changing one also
        /// means rebuilding those callers.
        /// </summary>
        public static class Keys
        {
           	public const string BaseUnitCost = "BaseUnitCost";
			public const string BurdenPool = "BurdenPool";
			public const string Calendar = "Calendar";
			public const string CostRule = "CostRule";
			public const string CostSource = "CostSource";
			public const string CostType = "CostType";
			public const string Currency = "Currency";
			public const string Curve = "Curve";
			public const string Description = "Description";
			public const string Discount = "Discount";
			public const string EndDate = "EndDate";
			public const string Formula = "Formula";
			public const string MakeBuy = "MakeBuy";
			public const string Material = "Material";
			public const string MaterialDescription = "MaterialDescription";
			public const string MaterialName = "MaterialName";
			public const string MaterialType = "MaterialType";
			public const string PartDescription = "PartDescription";
			public const string Product = "Product";
			public const string Quantity = "Quantity";
			public const string RateBand = "RateBand";
			public const string Resource = "Resource";
			public const string ResourceClass = "ResourceClass";
			public const string ResourceField = "ResourceField";
			public const string ResourceGroup = "ResourceGroup";
			public const string ResourceSet = "ResourceSet";
			public const string ScheduledRate = "ScheduledRate";
			public const string SourceType = "SourceType";
			public const string SpreadMethod = "SpreadMethod";
			public const string StartDate = "StartDate";
			public const string Activity = "Activity";
			public const string Trips = "Trips";
			public const string Type = "Type";
			public const string UnitCost = "UnitCost";
			public const string Vendor = "Vendor";

			// additional resource keys
			public const string CostSourceField = "CostSourceField";
			/// <summary>
			/// CostSourceField and VendorField are separate entries from CostSource and Vendor, so
			/// each needs its own text in the resource set.
			/// </summary>
			public const string VendorField = "VendorField";

			public const string AllocationName = "AllocationName";

			public const string WorkflowStep = "WorkflowStep";

			// proposal header keys
			public const string Location = "Location";
			/// <summary>
			/// Keys for proposal header values. Each one from Location to Locked has a matching
			/// property in the header section further down.
			/// </summary>
			public const string BusinessUnit = "BusinessUnit";
			public const string Creator = "Creator";
			public const string ProposalGrouping = "ProposalGrouping";
			public const string Manager = "Manager";
			public const string ProposalName = "ProposalName";
			public const string ProposalNumber = "ProposalNumber";
			public const string Owner = "Owner";
			public const string RFQ = "RFQ";
			public const string Version = "Version";
			public const string CreationDate = "CreationDate";
			public const string ModificationDate = "ModificationDate";
			public const string TrackingStatus = "TrackingStatus";
			public const string LockDate = "LockDate";
			public const string Locked = "Locked";
		};

		#region Field properties
    	
		/// <summary>
		/// Each property does a fresh lookup through GetEntry on every read and stores nothing
		/// itself. A property and its key constant must therefore be added, renamed or removed
		/// together.
		/// </summary>
		public static TextEntry BaseUnitCost { get { return GetEntry(Keys.BaseUnitCost); } }
		public static TextEntry BurdenPool { get { return GetEntry(Keys.BurdenPool); } }
		public static TextEntry Calendar { get { return GetEntry(Keys.Calendar); } }
		public static TextEntry CostRule { get { return GetEntry(Keys.CostRule); } }
		public static TextEntry CostSource { get { return GetEntry(Keys.CostSource); } }
		public static TextEntry CostType { get { return GetEntry(Keys.CostType); } }
		public static TextEntry Currency { get { return GetEntry(Keys.Currency); } }
		public static TextEntry Curve { get { return GetEntry(Keys.Curve); } }
		public static TextEntry Description { get { return GetEntry(Keys.Description); } }
		public static TextEntry Discount { get { return GetEntry(Keys.Discount); } }
		public static TextEntry EndDate { get { return GetEntry(Keys.EndDate); } }
		public static TextEntry Formula { get { return GetEntry(Keys.Formula); } }
		public static TextEntry MakeBuy { get { return GetEntry(Keys.MakeBuy); } }
		public static TextEntry Material { get { return GetEntry(Keys.Material); } }
		public static TextEntry MaterialDescription { get { return GetEntry(Keys.MaterialDescription); } }
		public static TextEntry MaterialName { get { return GetEntry(Keys.MaterialName); } }
		public static TextEntry MaterialType { get { return GetEntry(Keys.MaterialType); } }
		public static TextEntry PartDescription { get { return GetEntry(Keys.PartDescription); } }
		public static TextEntry Product { get { return GetEntry(Keys.Product); } }
		public static TextEntry Quantity { get { return GetEntry(Keys.Quantity); } }
		public static TextEntry RateBand { get { return GetEntry(Keys.RateBand); } }
		public static TextEntry Resource { get { return GetEntry(Keys.Resource); } }
		public static TextEntry ResourceClass { get { return GetEntry(Keys.ResourceClass); } }
		public static TextEntry ResourceField { get { return GetEntry(Keys.ResourceField); } }
		public static TextEntry ResourceGroup { get { return GetEntry(Keys.ResourceGroup); } }
		public static TextEntry ResourceSet { get { return GetEntry(Keys.ResourceSet); } }
		public static TextEntry ScheduledRate { get { return GetEntry(Keys.ScheduledRate); } }
		public static TextEntry SourceType { get { return GetEntry(Keys.SourceType); } }
		public static TextEntry SpreadMethod { get { return GetEntry(Keys.SpreadMethod); } }
		public static TextEntry StartDate { get { return GetEntry(Keys.StartDate); } }
		public static TextEntry Activity { get { return GetEntry(Keys.Activity); } }
		public static TextEntry Trips { get { return GetEntry(Keys.Trips); } }
		public static TextEntry Type { get { return GetEntry(Keys.Type); } }
		public static TextEntry UnitCost { get { return GetEntry(Keys.UnitCost); } }
		public static TextEntry Vendor { get { return GetEntry(Keys.Vendor); } }

		// additional resource field property descriptors
		public static TextEntry CostSourceField { get { return GetEntry(Keys.CostSourceField); } }
		public static TextEntry VendorField { get { return GetEntry(Keys.VendorField); } }

		public static TextEntry AllocationName { get { return GetEntry(Keys.AllocationName); } }

		/// <summary>
		/// These follow the same pattern as the field properties above. Each reads the key of the
		/// same name from the additional section of Keys.
		/// </summary>
		public static TextEntry WorkflowStep { get { return GetEntry(Keys.WorkflowStep); } }

		// proposal header property descriptors
		public static TextEntry Location { get { return GetEntry(Keys.Location); } }
		public static TextEntry BusinessUnit { get { return GetEntry(Keys.BusinessUnit); } }
		public static TextEntry Creator { get { return GetEntry(Keys.Creator); } }
		public static TextEntry ProposalGrouping { get { return GetEntry(Keys.ProposalGrouping); } }
		public static TextEntry Manager { get { return GetEntry(Keys.Manager); } }
		public static TextEntry ProposalName { get { return GetEntry(Keys.ProposalName); } }
		public static TextEntry ProposalNumber { get { return GetEntry(Keys.ProposalNumber); } }
		public static TextEntry Owner { get { return GetEntry(Keys.Owner); } }
		public static TextEntry RFQ { get { return GetEntry(Keys.RFQ); } }
		public static TextEntry Version { get { return GetEntry(Keys.Version); } }
		public static TextEntry CreationDate { get { return GetEntry(Keys.CreationDate); } }
		public static TextEntry ModificationDate { get { return GetEntry(Keys.ModificationDate); } }
		public static TextEntry TrackingStatus { get { return GetEntry(Keys.TrackingStatus); } }
		public static TextEntry LockDate { get { return GetEntry(Keys.LockDate); } }
		public static TextEntry Locked { get { return GetEntry(Keys.Locked); } }
		#endregion

		/// <summary>
		/// Public, so callers can look up any key, including ones no property covers. A key that
		/// names no entry in the resource set gets whatever the shared provider returns for a
		/// missing entry.
		/// </summary>
		public static TextEntry GetEntry(string key)
		{
			// Reads through the shared provider keyed by this type, not through an instance, so
			// every static property here uses the same provider and resource set.
			return TextProvider<SelectionFieldDescription>.GetEntry(key);
		}
	}
}
