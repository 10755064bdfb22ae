/*
 * Extension methods that hand a reference resolver to every library reference container in a
 * business object collection (through its items) or in any enumerable.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer.Model.General;

	internal static class Extensions
	{
		public static void ResolveReferences<T>(this BusinessObjectCollection<T> target, ProposalLibraryReferenceResolver resolver)
			where T: BusinessObject, ILibraryReferenceContainer
		{
			foreach(var item in target.items)
				item.ResolveReferences(resolver);
		}

		public static void ResolveReferences<T>(this System.Collections.Generic.IEnumerable<T> target, ProposalLibraryReferenceResolver resolver)
			where T: ILibraryReferenceContainer
		{
			foreach(var item in target)
				item.ResolveReferences(resolver);
		}
	}
}
