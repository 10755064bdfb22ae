/*
 * Exposes a fixed set of assertion-message texts as static TextEntry properties, each backed by a
 * key in an embedded resource table. Every property forwards its key string to GetEntry, which
 * hands the lookup to TextProvider<AssertionMessage>. The private constructor is where the
 * ResourceManager over this assembly's AssertionMessage resources is set up. The class holds no
 * state of its own, and its properties need no particular call order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// The class has no access modifier, so it is internal to its assembly even though its members
	/// are public; the CA1704 suppression covers only the word "Uninitialized".
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Skeleton")]
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Uninitialized", Justification = "Unimportant error message.")]
	class AssertionMessage : SRTextProvider
	{
		/// <summary>
		/// The resource base name must match the embedded .resources name in this assembly, or
		/// lookups find no entries.
		/// </summary>
		AssertionMessage() : base(new System.Resources.ResourceManager("VALNOTEC.ProPricer.Client.Resources.AssertionMessage", typeof(AssertionMessage).GetTypeInfo().Assembly))
		{
		}

		/// <summary>
		/// Each key string must match a resource name exactly; the property names mirror the keys
		/// so renames stay in step.
		/// </summary>
		public static TextEntry AssemblyNotFromProductAssemblies
		{
			// Each read of a property runs a new lookup, because this class caches no TextEntry.
			get { return GetEntry("AssemblyNotFromProductAssemblies"); }
		}

		public static TextEntry ComparatorsForTypeAreNotImplemented
		{
			get { return GetEntry("ComparatorsForTypeAreNotImplemented"); }
		}

		public static TextEntry ExpectedType
		{
			get { return GetEntry("ExpectedType"); }
		}

		public static TextEntry InvalidEnumerator
		{
			get { return GetEntry("InvalidEnumerator"); }
		}

		public static TextEntry InvalidExpenseType
		{
			get { return GetEntry("InvalidExpenseType"); }
		}

		public static TextEntry InvalidTravelMiscQtyFormula
		{
			get { return GetEntry("InvalidTravelMiscQtyFormula"); }
		}

		public static TextEntry InvalidWellKnownClientType
		{
			get { return GetEntry("InvalidWellKnownClientType"); }
		}

		/// <summary>
		/// Properties of this shape only return a key-based entry, so adding a message means adding
		/// the resource entry and a matching property with the same key text.
		/// </summary>
		public static TextEntry ParentNotFromSameTitleTable
		{
			get { return GetEntry("ParentNotFromSameTitleTable"); }
		}

		public static TextEntry PropertyIsUndefined
		{
			get { return GetEntry("PropertyIsUndefined"); }
		}

		public static TextEntry ReferenceLibraryToProposalObject
		{
			get { return GetEntry("ReferenceLibraryToProposalObject"); }
		}

		public static TextEntry ReferenceProposalToDifferentProposalObject
		{
			get { return GetEntry("ReferenceProposalToDifferentProposalObject"); }
		}

		public static TextEntry ReferenceSystemToProposalObject
		{
			get { return GetEntry("ReferenceSystemToProposalObject"); }
		}

		public static TextEntry ReferenceToInaccessible
		{
			get { return GetEntry("ReferenceToInaccessible"); }
		}

		public static TextEntry ReferenceToObjectFromDifferentWorkspace
		{
			get { return GetEntry("ReferenceToObjectFromDifferentWorkspace"); }
		}

		public static TextEntry ReferenceToObjectInEdit
		{
			get { return GetEntry("ReferenceToObjectInEdit"); }
		}

		public static TextEntry ResourceNotFromSameRateTable
		{
			get { return GetEntry("ResourceNotFromSameRateTable"); }
		}

		public static TextEntry UndefinedResourceGroupBaseFilterItemType
		{
			get { return GetEntry("UndefinedResourceGroupBaseFilterItemType"); }
		}

		/// <summary>
		/// The four ValueNotFromSame...FieldList keys differ only in their field-list word, so a
		/// typo in any one of these strings breaks just that lookup.
		/// </summary>
		public static TextEntry ValueNotFromSameResourceFieldList
		{
			get { return GetEntry("ValueNotFromSameResourceFieldList"); }
		}

		public static TextEntry ValueNotFromSameSummaryFieldList
		{
			get { return GetEntry("ValueNotFromSameSummaryFieldList"); }
		}

		public static TextEntry ValueNotFromSameCustomFieldList
		{
			get { return GetEntry("ValueNotFromSameCustomFieldList"); }
		}

		public static TextEntry ValueNotFromSameTaskFieldList
		{
			get { return GetEntry("ValueNotFromSameTaskFieldList"); }
		}

		public static TextEntry ValueNotFromTheExpectedType
		{
			get { return GetEntry("ValueNotFromTheExpectedType"); }
		}

		/// <summary>
		/// These last three sit after the alphabetical run, which has no effect because every
		/// lookup is by key string.
		/// </summary>
		public static TextEntry ReferenceLibraryToDifferentLibraryObject
		{
			get { return GetEntry("ReferenceLibraryToDifferentLibraryObject"); }
		}

		public static TextEntry ReferenceProposalToDifferentLibraryObject
		{
			get { return GetEntry("ReferenceProposalToDifferentLibraryObject"); }
		}

		public static TextEntry ReferenceSystemToNonGlobalLibraryObject
		{
			get { return GetEntry("ReferenceSystemToNonGlobalLibraryObject"); }
		}

		/// <summary>
		/// Entries are resolved through the shared provider instance for this type; the private
		/// constructor keeps other code from making its own.
		/// </summary>
		public static TextEntry GetEntry(string key)
		{
			// No checking or caching is added here, so how an unknown key behaves depends entirely
			// on TextProvider.
			return TextProvider<AssertionMessage>.GetEntry(key);
		}
	}
}
