/*
 * Computes a hierarchical sum for a field of a self-referencing group. Starting at a row, it
 * recurses into every row of the same container whose parent key equals that row's key. At each
 * visited row it adds the values of the named field from the row's matching inner child groups.
 * The running total starts at the field's default value and is threaded through the recursion, so
 * each visited row contributes once. Rows of a non-hierarchical group get Undetermined.
 */
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class HierarchicalSumFieldCalculator : IFieldValueCalculator
	{
		public static HierarchicalSumFieldCalculator Insance = new HierarchicalSumFieldCalculator();

		public HierarchicalSumFieldCalculator()
		{
		}

		public DataValue Calculate(DataField field, RuntimeGroupData level, RuntimeGroupDataCollection container)
		{
			// Without key and parent-key fields there is no parent link to follow, so no sum is
			// attempted.
			if (!level.Group.IsHierarchical)
				return DataValue.Undetermined;

			var info = field.CalculationInfo as SumFieldValueCalculationInfo;
			var keyField = level.Group.GetKeyField();
			var parentField = level.Group.GetParentKeyField();
			// The default value seeds the total, so a row with no descendants and no child rows
			// yields the default.
			var aggregate = field.DefaultValue;

			return Calculate(field, level, container, keyField, parentField, info, aggregate);
		}

		private DataValue Calculate(DataField field, RuntimeGroupData level, RuntimeGroupDataCollection container, DataField keyField, DataField parentField, SumFieldValueCalculationInfo info, DataValue aggregate)
		{
			var key = level.Values[keyField];
			// Matching rows are direct children in the hierarchy. For example, row A with key 1
			// picks up rows B and C whose parent key is 1.
			var relatedItems = container.FilterBy(parentField, key);

			// Calculate own aggregate value inside group
			// From relations
			foreach (var item in relatedItems)
			{
				// Descendants are added first. If B's lines are 5 and 7, C has none and A's own
				// lines are 2, A gets default + 5 + 7 + 2.
				aggregate = Calculate(field, item, container, keyField, parentField, info, aggregate);
			}

			// Find if there are items in inner children
			var children = level.SearchInnerChildren(info.GroupName);

			// From inner children
			foreach (var child in children)
			{
				// Find target field info
				var sourceField = child.Group.GetField(info.FieldName);

				// A child group without a field of that name contributes nothing.
				if (sourceField != null)
				{
					foreach (var item in child)
					{
						var value = item.Values[sourceField];

						aggregate = DataUtils.Aggregate(aggregate, value);
					}
				}
			}

			return aggregate;
		}
	}
}
