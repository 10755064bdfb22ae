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
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using _BO = VALNOTEC.ProPricer.Model.Curve;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// The curves of a library: the system curves every library holds and the user's own. A user
	/// curve may share its name with a system curve, never with another user curve.
	/// </summary>
	public sealed class CurveLibrary : NamedEntity<Library, CurveLibrary, Curve, CurveData, CurveDataBuffer, BOEditContext<CurveDataBuffer>>.BMCollection
	{
		private CurveLibrary()
		{
		}

		/// <summary>
		/// The library's default spread curve, or null when the data model has none.
		/// </summary>
		public Curve DefaultSpreadCurve
		{
			get
			{
				var definition = SystemCurveDefinition.DefaultSpreadCurve;
				return definition == null ? null : Find(definition.Id);
			}
		}

		/// <summary>
		/// The library's system curves.
		/// </summary>
		public SystemCurves System
		{
			get { return new SystemCurves(this); }
		}

		/// <summary>
		/// The system curves of a library, one property per system curve the model names.
		/// </summary>
		public struct SystemCurves
		{
			private readonly CurveLibrary library;

			internal SystemCurves(CurveLibrary library)
			{
				this.library = library;
			}

			public Curve CurveEven
			{
				get { return library.Find(SystemCurveDefinition.CurveEven.Id); }
			}
		}

		/// <summary>
		/// The curve of the given type with this name, or null.
		/// </summary>
		public Curve Find(string name, CurveType type)
		{
			foreach (var item in Items(true))
				if (item.Type == type && string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
					return item;
			return null;
		}

		/// <summary>
		/// A user curve with this name, or with userOnly false a curve of any type.
		/// </summary>
		public Curve Find(string name, bool userOnly)
		{
			return userOnly ? Find(name, CurveType.User) : (Find(name, CurveType.User) ?? Find(name, CurveType.System));
		}
	}

	/// <summary>
	/// A curve: twelve weights that shape how an amount is spread over a period.
	/// </summary>
	[BODescriptorType(typeof(_BO.Descriptor))]
	public sealed class Curve : NamedEntity<Library, CurveLibrary, Curve, CurveData, CurveDataBuffer, BOEditContext<CurveDataBuffer>>.BMObject, INameProvider, IDescriptionProvider
	{
		public const int WeightCount = 12;

		private double[] cumulativePercents;

		private Curve()
		{
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			BOStandardDataBuffer.InitializeNew(dataBuffer);
		}

		protected override void UpdateContent(CurveData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
			if (source.dataFlags[CoreDataFlags.Detail] && source.Weights != null)
				Array.Copy(source.Weights, dataBuffer.Weights, Math.Min(source.Weights.Length, WeightCount));
			cumulativePercents = null;
		}

		protected override void PushContent(CurveData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			if (target.dataFlags[CoreDataFlags.Detail])
				target.Weights = (double[])dataBuffer.Weights.Clone();
		}

		protected override void UpdateModificationFlags()
		{
			var original = editContext.OriginalDataBuffer;
			editContext.SetModificationFlags(CoreDataFlags.Master, !BOStandardDataBuffer.Equals(dataBuffer, original));
			editContext.SetModificationFlags(CoreDataFlags.Detail, !WeightsEqual(dataBuffer.Weights, original.Weights));
		}

		private static bool WeightsEqual(double[] x, double[] y)
		{
			for (int i = 0; i < WeightCount; i++)
				if (x[i] != y[i])
					return false;
			return true;
		}

		protected override void OnChanged()
		{
			cumulativePercents = null;
			base.OnChanged();
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return Rules.GetRules();
		}

		#region Properties

		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// System curves are the ones with the ids of the system curve definitions.
		/// </summary>
		public CurveType Type
		{
			get { return CurveDefinitions.SystemCurves.ItemById(Id) != null ? CurveType.System : CurveType.User; }
		}

		public IReadOnlyList<double> Weights
		{
			get { return GetWeights(); }
		}

		internal bool IsDefaultSpreadCurve()
		{
			var definition = SystemCurveDefinition.DefaultSpreadCurve;
			return definition != null && definition.Id == Id;
		}

		/// <summary>
		/// A copy of the twelve weights.
		/// </summary>
		public double[] GetWeights()
		{
			using (OpenAccessibleScope())
			{
				EnsureDataIsAvailable(CoreDataFlags.Detail);
				return (double[])dataBuffer.Weights.Clone();
			}
		}

		/// <summary>
		/// The running share of the total weight at each of the twelve points, the last being 1;
		/// null when the weights add up to zero.
		/// </summary>
		public double[] GetCumulativePercents()
		{
			if (cumulativePercents == null)
			{
				var weights = GetWeights();
				double total = 0.0;
				foreach (var weight in weights)
					total += weight;
				if (total == 0.0)
					return null;
				var result = new double[weights.Length];
				double accumulated = 0.0;
				for (int i = 0; i < weights.Length; i++)
					result[i] = accumulated += weights[i] / total;
				cumulativePercents = result;
			}
			return (double[])cumulativePercents.Clone();
		}

		#endregion

		#region PROPERTY DESCRIPTORS

		public sealed class NameProperty : BONamePropertyDescriptor<_BO>
		{
			private static readonly NameProperty sharedDescriptor = new NameProperty();

			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private NameProperty()
			{
			}

			/// <summary>
			/// System curves keep their names.
			/// </summary>
			protected override bool CoreIsReadOnly(_BO component)
			{
				return component.Type == CurveType.System;
			}

			protected override BOPropertyValue<string> CoreGetValue(_BO component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<_BO>
		{
			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty()
			{
			}

			protected override BOPropertyValue<string> CoreGetValue(_BO component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}
		}

		#endregion

		#region Nested types

		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public abstract class Rules
		{
			private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			};

			internal Rules()
			{
			}

			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}
		}

		#endregion
	}
}
