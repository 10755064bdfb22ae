/*
 * Wraps one COM definition entry from an algorithm's data, which sits at a fixed position inside a
 * COMDefinitionCollection. Parent is found through the collection. Name, BasePosition and
 * FactorPosition are read straight from the DTO after the owning Algorithm confirms it is
 * accessible. The interface members expose that algorithm as the owner and the collection as the
 * container.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class COMDefinition : ICOMDefinition, IAlgorithmComponent, IPositionProvider, INameProvider
	{
		private COMDefinitionCollection parentCollection;

		private int position;

		internal VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData.COMDefinition data;

		public Algorithm Parent
		{
			[DebuggerStepThrough]
			get
			{
				// Unlike the other getters, this one does no access check, because it is what
				// EnsureIsAccessible uses to reach the algorithm.
				return parentCollection.Parent;
			}
		}

		public COMDefinitionCollection ParentCollection
		{
			[DebuggerStepThrough]
			get
			{
				return parentCollection;
			}
		}

		public int Position
		{
			[DebuggerStepThrough]
			get
			{
				EnsureIsAccessible();
				return position;
			}
		}

		public string Name
		{
			[DebuggerStepThrough]
			get
			{
				EnsureIsAccessible();
				return data.Name;
			}
		}

		public int BasePosition
		{
			[DebuggerStepThrough]
			get
			{
				EnsureIsAccessible();
				return data.BasePosition;
			}
		}

		public int FactorPosition
		{
			[DebuggerStepThrough]
			get
			{
				EnsureIsAccessible();
				return data.FactorPosition;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IAlgorithm IAlgorithmComponent.Owner => Parent;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICOMDefinitionCollection<ICOMDefinition> ICOMDefinition.Container => ParentCollection;

		internal COMDefinition(COMDefinitionCollection parentCollection, int position, VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData.COMDefinition data)
		{
			this.parentCollection = parentCollection;
			this.position = position;
			this.data = data;
		}

		public override string ToString()
		{
			// Reads data directly without the access check and gives, for example, COMDefinition
			// [Name: "Labor"].
			return string.Concat(GetType().Name, " [Name: \"", data.Name, "\"]");
		}

		private void EnsureIsAccessible()
		{
			// Accessibility is decided by the owning Algorithm, found through the parent
			// collection.
			Parent.EnsureIsAccessible();
		}
	}
}
