/*
 * Value types describing a learning curve and its assignment at a starting unit, with fixed-order
 * serialization, a reset to defaults and field-by-field equality.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[DataContainer]
	internal struct LearningCurveDefinitionData
	{
		internal LearningCurveType CurveType;
		internal double Slope;
		internal int StartRefUnit;
		internal int EndRefUnit;

		internal void WriteContent(DataUnitWriter writer)
		{
			DataUnitSerializer.Write(writer, CurveType);
			writer.Write(Slope);
			writer.Write(StartRefUnit);
			writer.Write(EndRefUnit);
		}

		internal void ReadContent(DataUnitReader reader)
		{
			DataUnitSerializer.Read(reader, out CurveType);
			reader.Read(out Slope);
			reader.Read(out StartRefUnit);
			reader.Read(out EndRefUnit);
		}

		/// <summary>
		/// New curves start at a slope of 100, with both reference units at 1.
		/// </summary>
		internal void InitializeNew(LearningCurveType type)
		{
			CurveType = type;
			Slope = 100;
			StartRefUnit = 1;
			EndRefUnit = 1;
		}

		/// <summary>
		/// A cleared definition equals a new one of type None under DataEquals.
		/// </summary>
		internal void Clear()
		{
			InitializeNew(LearningCurveType.None);
		}

		/// <summary>
		/// Compares every field exactly, including Slope with ==, so slopes of 90 and 90.0000001
		/// differ; ref parameters avoid copying the structs.
		/// </summary>
		internal static bool DataEquals(ref LearningCurveDefinitionData x, ref LearningCurveDefinitionData y)
		{
			return x.CurveType == y.CurveType && x.Slope == y.Slope && x.StartRefUnit == y.StartRefUnit && x.EndRefUnit == y.EndRefUnit;
		}
	}

	[DataContainer]
	internal struct LearningCurveAssignmentData
	{
		internal LearningCurveDefinitionData Definition;
		internal int StartingUnit;

		/// <summary>
		/// The definition's four fields come first, then StartingUnit; ReadContent follows the same
		/// order.
		/// </summary>
		internal void WriteContent(DataUnitWriter writer)
		{
			Definition.WriteContent(writer);
			writer.Write(StartingUnit);
		}

		internal void ReadContent(DataUnitReader reader)
		{
			Definition.ReadContent(reader);
			reader.Read(out StartingUnit);
		}
		/// <summary>
		/// Resets the definition to its new-curve values and starts at unit 1.
		/// </summary>
		internal void InitializeNew(LearningCurveType type)
		{
			Definition.InitializeNew(type);
			StartingUnit = 1;
		}
		internal static bool DataEquals(ref LearningCurveAssignmentData x, ref LearningCurveAssignmentData y)
		{
			return x.StartingUnit == y.StartingUnit && LearningCurveDefinitionData.DataEquals(ref x.Definition, ref y.Definition);
		}
	}
}
