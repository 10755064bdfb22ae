/*
 * Carries what is needed to move data from an old algorithm layout to a new one. It holds the new
 * algorithm record and a map from old element positions to new ones. The lookup methods translate
 * an old position through that map, then return -1 when the element at the new position does not
 * fit the requested role.
 */
#region Using directives
using System;
using System.Linq.Expressions;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	internal sealed class AlgorithmChangeInfo : IDataUnit
	{
		internal DataRecord<AlgorithmData> Algorithm;

		int[] elementMap;

		internal AlgorithmChangeResult result;

		internal AlgorithmChangeInfo( Algorithm target, AlgorithmChangeOptions options )
		{
			// The copy is shallow, so setting Name and FolderId on it leaves options.Info.Data
			// unchanged.
			var data = options.Info.Data.MemberwiseClone();
			data.Name = target.DataBuffer.Name;
			data.FolderId = target.DataBuffer.ParentFolder?.Id;
			Algorithm = data.ToDataRecord(target.Id);
			elementMap = options.Correspondence.Map;
		}

		public void WriteContent( DataUnitWriter writer )
		{
			writer.Write(Algorithm);
			writer.Write(elementMap);
		}

		public void ReadContent( DataUnitReader reader )
		{
			reader.Read(out Algorithm);
			reader.Read(out elementMap);
		}

		public int GetNewElementPosition( int oldValue )
		{
			// oldValue must be a valid index into elementMap; there is no range check here.
			return elementMap[oldValue];
		}

		public int GetNewRegularElementPosition( int oldValue, int minValue )
		{
			var newValue = elementMap[oldValue];
			// The minValue test runs first and short-circuits. With minValue 0 and a mapped value
			// of -1, the result is -1 without indexing BurdenCostElements.
			return newValue < minValue || Algorithm.Data.BurdenCostElements[newValue].Type != BurdenCostElementType.Regular ? -1 : newValue;
		}

		public int GetNewInputElementPosition( int oldValue )
		{
			var newValue = elementMap[oldValue];
			return Algorithm.Data.BurdenCostElements[newValue].Type.SupportsInput() ? newValue : -1;
		}

		public int GetNewCapElementPosition( int oldValue )
		{
			var newValue = elementMap[oldValue];
			return Algorithm.Data.BurdenCostElements[newValue].Type.SupportsCap() ? newValue : -1;
		}

		public int GetNewBTLPosition(int oldValue)
		{
			// Negative positions pass through untouched and are never used as an index.
			if(oldValue < 0)
				return oldValue;
			var newValue = elementMap[oldValue];
			// A position that lands on the total price slot steps back one. For example, if old 5
			// maps to 7 and TotalPricePosition is 7, the result is 6.
			if(newValue >= 0 && newValue == Algorithm.Data.TotalPricePosition)
				newValue--;
			return newValue;
		}
	}
}
