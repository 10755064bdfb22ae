namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed partial class ResourceInfoMapDataBuffer
	{
		internal partial struct Helper
		{
			/// <summary>
			/// After a deselection: a node whose values were all deselected (none was in use) keeps
			/// no value, and the all-values flags are refreshed upward as after a selection.
			/// </summary>
			private static void OnValueDeselected(NodePath path , bool allValues)
			{
				if(allValues)
					path.SelectedValues.Clear();
				while(path != null && path.Node.UpdateAllValuesSelected())
					path = path.Parent;
			}
		}
	}

	public sealed partial class SummaryFieldMapDataBuffer
	{
		internal partial struct Helper
		{
			/// <summary>
			/// After a deselection: a node whose values were all deselected (none was in use) keeps
			/// no value, and the all-values flags are refreshed upward as after a selection.
			/// </summary>
			private static void OnValueDeselected(NodePath nodePath, bool allValues)
			{
				if (allValues)
					nodePath.SelectedValues.Clear();
				while (nodePath is not null && nodePath.Node.UpdateAllValuesSelected())
					nodePath = nodePath.Parent;
			}
		}
	}
}
