/*
 * Provides the generic base for the standard values of a summary field, built on BusinessEntity
 * with SummaryFieldStandardValueData, its buffer and a matching edit context. TParent must be a
 * business object that implements ISummaryFieldDefinition, which supplies the DataType and
 * DefaultValue used by the nested types. The nested BMCollection and BMObject are partial classes
 * that the index, lookup and content logic complete.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core;


namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	public abstract partial class SummaryFieldStandardValue<TParent, TCollection, TObject>
		: BusinessEntity<TParent, TCollection, TObject, SummaryFieldStandardValueData, DataBuffers.SummaryFieldStandardValueDataBuffer, BOEditContext<DataBuffers.SummaryFieldStandardValueDataBuffer>>
		#region Constraints
		where TParent
			: BusinessObject
			, ISummaryFieldDefinition
		where TCollection
			: SummaryFieldStandardValue<TParent, TCollection, TObject>.BMCollection
		where TObject
			: SummaryFieldStandardValue<TParent, TCollection, TObject>.BMObject
		#endregion
	{
		#region Constructors
		
		protected SummaryFieldStandardValue()
			: base()
		{
		}
		#endregion
		
		#region NestedClasses
		
		public abstract partial class BMCollection
			: BusinessEntity<TParent, TCollection, TObject, SummaryFieldStandardValueData, DataBuffers.SummaryFieldStandardValueDataBuffer, BOEditContext<DataBuffers.SummaryFieldStandardValueDataBuffer>>.BMCollection
			#region Implements
			, ISummaryFieldStandardValueList<TObject>
			#endregion
		{
			#region Internals
			
			private static System.Collections.Generic.IEqualityComparer<string> TextComparer
			{
				// The same comparer is used both for hashing and for equality in the value index.
				// If the two ever differed, items could sit in buckets that lookups never check.
				// With OrdinalIgnoreCase, "abc" and "ABC" count as equal.
				get
				{
					return System.StringComparer.OrdinalIgnoreCase;
				}
			}
			
			#endregion
		}
	
		[BODescriptorType (typeof (SummaryFieldStandardValueCore.Descriptor))]
		[BOBaseModelType (typeof (BOBaseModel.Element))]
		public abstract partial class BMObject
			: BusinessEntity<TParent, TCollection, TObject, SummaryFieldStandardValueData, DataBuffers.SummaryFieldStandardValueDataBuffer, BOEditContext<DataBuffers.SummaryFieldStandardValueDataBuffer>>.BMObject
			#region Implements
			, ISummaryFieldStandardValue
			#endregion
		{
			#region Constructors
			
			protected BMObject()
				: base()
			{
			}
			#endregion
		}
		#endregion
	}
}
