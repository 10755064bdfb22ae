/*
 * Built-in report categories, each with an enum key, a GUID id and a display name. The static
 * constructor walks every Keys value, skips those DataModel.IsDefined rejects, and adds the rest
 * to the shared Items collection. Each category's id comes from the Id attribute on its key.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data
{
	public sealed class SystemReportCategory : IKeyProvider<SystemReportCategory.Keys>, IIdProvider
	{
		public static readonly SystemReportCategoryCollection Items;

		private SystemReportCategory(EntityId id, Keys key) {
			Id = id;
			Key = key;
			// The name is looked up under "ReportCategory_" plus the key name, e.g.
			// ReportCategory_Travel for Keys.Travel.
			Name = (string) DataEnumDisplay.GetEntry(@"ReportCategory_" + EnumDescriptor.GetName(key));
		}

		public EntityId Id { get; }
		public Keys Key { get; }
		public string Name { get; }

		static SystemReportCategory() {
			Items = new SystemReportCategoryCollection();

			foreach (var key in EnumDescriptor.GetValues<Keys>()) {
				// Only keys defined in the current data model get an instance, so Items.Find can
				// return null for the others.
				if (DataModel.IsDefined(key))
					Items.Add(new SystemReportCategory((EntityId) EnumDescriptor.GetAttribute<IdAttribute>(key).Value, key));
			}
		}

		/// <summary>
		/// Each Id attribute supplies the EntityId by which Items.Find(EntityId) finds the
		/// category.
		/// </summary>
		public enum Keys
		{
			[Id("2c8d3c69-aa1f-475d-a011-6b3435af648f")]
			Adhoc = 0,
			[Id("3e336d63-c245-49e8-9b69-72d1de53066c")]
			CostBreakdown = 1,
			[Id("843b5450-140f-4c23-8826-792b64b9231e")]
			Travel = 2,
			[Id("5630e0e9-89d1-4bda-b675-7b7a29ea6cd5")]
			Task = 3,
			[Id("fe5efaf1-55e4-4e99-8f04-9fd424a28f97")]
			Material = 4,
			[Id("38a6da2b-852b-4c47-859e-c0f0242dd54a")]
			Summary = 5,
			[Id("b98fc4f6-4ef0-4bd1-8f24-ce16baeadaa8")]
			GovernmentFormats = 6,
			[Id("5bdbdda7-ef60-49d3-bc3e-d7f7e01c006a")]
			Miscellaneous = 7,
			[Id("64b95768-6430-4749-9947-fb268c8d0970")]
			Rate = 8,
			[Id("0FF8210F-F11C-4E93-8B33-44112D949950")]
			Comparison = 9,
			[Id("5204F34D-C853-4B67-BF6E-C331CDB17879")]
			[DataModelSupport.Project]
			ComparisonProject = 10,
			[Id("C2A50FC2-D5FE-45af-BB7A-86CC99104CAE")]
			Custom = 11,
		}
	}
}
