/*
 * Keeps a proposal's three-point estimates in a fixed order and finds the one matching a resource
 * assignment, scanning from the end. It caches the proposal's best- and worst-case factors as
 * defaults and raises a refresh when they change. A new proposal can be filled with field-by-field
 * copies of the workspace's default estimates.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	using BMCollection = BusinessEntity<Proposal, ThreePointEstimateCollection, ThreePointEstimate, ThreePointEstimateData, ThreePointEstimateDataBuffer, BOEditContext<ThreePointEstimateDataBuffer>>.BMCollection;

	public sealed partial class ThreePointEstimateCollection : BMCollection
	{
		double defaultBestCaseFactor;
		double defaultWorstCaseFactor;
		/// <summary>
		/// Stays false until the first read, so the first call always fills the cache.
		/// </summary>
		bool defaultFactorsValid;

		private ThreePointEstimateCollection() { }

		internal new ThreePointEstimateManager Manager => (ThreePointEstimateManager)base.Manager;

		#region Security Support

		protected override PermissionSet GetPermissionsCore()
		{
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_ThreePointEstimateInfo));
		}

		#endregion

		#region Find Support

		public ThreePointEstimate FindMatching(IResourceAssignment target)
		{
			// Null targets and targets from another proposal return null without scanning.
			if (target == null || target.ParentProposal != Parent)
			{
				return null;
			}
			using (OpenAccessibleScope())
			{
				return FindMatchingInternal(target);
			}
		}

		internal ThreePointEstimate FindMatchingInternal(IResourceAssignment target)
		{
			// Scanning from last to first makes the last matching item win when several match.
			for (int index = items.Count - 1; index >= 0; index--)
			{
				var item = items[index];
				if (item.Matches(target))
				{
					return item;
				}
			}
			return null;
		}

		#endregion

		#region Defaults Implementation

		internal double GetDefaultBestCaseFactor()
		{
			return GetDefaultFactor(ref defaultBestCaseFactor);
		}

		internal double GetDefaultWorstCaseFactor()
		{
			return GetDefaultFactor(ref defaultWorstCaseFactor);
		}

		private double GetDefaultFactor(ref double field)
		{
			UpdateDefaultFactors();
			return field;
		}

		internal void OnParentChanged()
		{
			// A refresh is raised only when the proposal's factors differ from the cached ones.
			if (!UpdateDefaultFactors())
			{
				return;
			}
			RaiseRefresh();
		}

		/// <summary>
		/// Returns true when the cache was refilled; e.g. cached 0.8 and 1.5 with the proposal now
		/// at 0.8 and 1.6 refills it and returns true.
		/// </summary>
		private bool UpdateDefaultFactors()
		{
			var parentBuffer = Parent.DataBuffer;
			if (defaultFactorsValid && defaultBestCaseFactor == parentBuffer.BestCaseFactor && defaultWorstCaseFactor == parentBuffer.WorstCaseFactor)
			{
				return false;
			}

			defaultBestCaseFactor = parentBuffer.BestCaseFactor;
			defaultWorstCaseFactor = parentBuffer.WorstCaseFactor;
			defaultFactorsValid = true;
			return true;
		}

		#endregion

		#region Ordering Support

		protected override bool KeepItemOrder()
		{
			return true;
		}

		public void UpdateCalculationOrder(Func<ThreePointEstimate, int> provider)
		{
			UpdateItemOrder(provider);
		}

		#endregion

		#region Defaults Initialization

		internal void InitializeDefaults()
		{
			// The LoadingDefaults flag is cleared in finally, even when a copy throws.
			SetStateFlags(StateFlags.LoadingDefaults, true);

			try
			{
				ApplyDefaults();
			}
			finally
			{
				SetStateFlags(StateFlags.LoadingDefaults, false);
			}
		}

		private void ApplyDefaults()
		{
			// Property security is suppressed while copying; each copy is committed with EndEdit,
			// and a failing one is cancelled and rethrown while earlier copies stay.
			using (var scope = SecurityContext.CurrentScope.SuppressPropertySecurity())
			{
				foreach (var defaultTpe in ParentWorkspace.ProposalDefaults.ThreePointEstimates.items)
				{
					var tpe = AddNew(null);
					try
					{
						var defaultData = defaultTpe.DataBuffer;
						var tpeData = tpe.DataBuffer;
						tpeData.Type = defaultData.Type;
						tpeData.Resource = defaultData.Resource;
						tpeData.ResourceType = defaultData.ResourceType;
						tpeData.ResourceClass = defaultData.ResourceClass;
						tpeData.BestCaseFactor = defaultData.BestCaseFactor;
						tpeData.WorstCaseFactor = defaultData.WorstCaseFactor;
						tpeData.BestCaseComment = defaultData.BestCaseComment;
						tpeData.WorstCaseComment = defaultData.WorstCaseComment;
						defaultData.ResourceFields.CopyTo(ref tpeData.ResourceFields);
						tpe.EndEdit();
					}
					catch
					{
						tpe.CancelEdit();
						throw;
					}
				}
			}
		}
		#endregion
	}
}
