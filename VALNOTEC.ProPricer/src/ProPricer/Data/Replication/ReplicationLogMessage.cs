/*
 * Supplies replication log templates from a resource set embedded in the same assembly as this
 * type. Each static property looks up the resource key equal to its own name through the shared
 * TextProvider for this class. The returned entries are used as format templates when writing
 * lines with LogWriter.
 */
using System;
using System.Reflection;
using System.Resources;

using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data.Replication
{
	internal class ReplicationLogMessage : SRTextProvider
	{
		/// <summary>
		/// The base name points to the ReplicationLogMessage resource set in the assembly that
		/// defines this type.
		/// </summary>
		private ReplicationLogMessage() :
			base(new ResourceManager("VALNOTEC.ProPricer.Client.Resources.ReplicationLogMessage", typeof(ReplicationLogMessage).GetTypeInfo().Assembly))
		{
		}


		/// <summary>
		/// Keys come from nameof, so renaming a property also renames the resource key it looks up,
		/// and the resource entry must be renamed to match.
		/// </summary>
		public static TextEntry ItemAddedWithNewName => GetEntry(nameof(ItemAddedWithNewName));
		public static TextEntry ItemAddedWithNewNameBecauseNotEquivalent => GetEntry(nameof(ItemAddedWithNewNameBecauseNotEquivalent));
		public static TextEntry ItemMigratedSuccessfully => GetEntry(nameof(ItemMigratedSuccessfully));
		public static TextEntry ItemOverwritten => GetEntry(nameof(ItemOverwritten));
		public static TextEntry ItemSkipped => GetEntry(nameof(ItemSkipped));
		public static TextEntry Section => GetEntry(nameof(Section));
		public static TextEntry CannotRestoreItem => GetEntry(nameof(CannotRestoreItem));
		public static TextEntry CannotRestore => GetEntry(nameof(CannotRestore));
		public static TextEntry AlternativeItemOverwritten => GetEntry(nameof(AlternativeItemOverwritten));
		public static TextEntry AlternativeItemSkipped => GetEntry(nameof(AlternativeItemSkipped));
		public static TextEntry ExchangeRate_ConvertCosts => GetEntry(nameof(ExchangeRate_ConvertCosts));
		public static TextEntry ExchangeRate_KeepCosts => GetEntry(nameof(ExchangeRate_KeepCosts));
		public static TextEntry ExchangeRate_Section => GetEntry(nameof(ExchangeRate_Section));
		public static TextEntry Proposal_ComparisonProject => GetEntry(nameof(Proposal_ComparisonProject));
		public static TextEntry ItemOmitted => GetEntry(nameof(ItemOmitted));
		public static TextEntry AdhocReportLayoutItemIdentification => GetEntry(nameof(AdhocReportLayoutItemIdentification));


		/// <summary>
		/// Hides the inherited GetEntry so the static properties resolve through the provider for
		/// this class.
		/// </summary>
		public static new TextEntry GetEntry(String key) => TextProvider<ReplicationLogMessage>.GetEntry(key);
	}
}
