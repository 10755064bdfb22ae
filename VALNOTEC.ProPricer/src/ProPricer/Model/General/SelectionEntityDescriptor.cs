/*
 * Maps the closed generic type TEntity to a DataSelectionCategory once per instantiation, in the
 * static constructor, so callers read EntityType as a cached field instead of testing the type
 * each time.
 */
using VALNOTEC.ProPricer.Data;
using System;
using System.Runtime.CompilerServices;

namespace VALNOTEC.ProPricer.Model.General
{
	internal static class SelectionEntityDescriptor<TEntity> where TEntity : BusinessEntity, ISelection
	{
		public static readonly DataSelectionCategory EntityType;
		static SelectionEntityDescriptor()
		{
			Type t = typeof(TEntity);
			// Exact Type equality, so a subclass of MaterialSelection is not matched here and
			// falls through to Unknown.
			if (t == typeof(MaterialSelection))
			{
				SelectionEntityDescriptor<TEntity>.EntityType = DataSelectionCategory.Material;
				return;
			}
			if (t == typeof(ProposalSelection))
			{
				SelectionEntityDescriptor<TEntity>.EntityType = DataSelectionCategory.Proposal;
				return;
			}
			if (t == typeof(TaskSelection))
			{
				SelectionEntityDescriptor<TEntity>.EntityType = DataSelectionCategory.Task;
				return;
			}
			if (t == typeof(ResourceSelection))
			{
				SelectionEntityDescriptor<TEntity>.EntityType = DataSelectionCategory.ResourceAssignment;
				return;
			}
			// Any other BusinessEntity implementing ISelection lands here.
			SelectionEntityDescriptor<TEntity>.EntityType = DataSelectionCategory.Unknown;
		}
	}
}
