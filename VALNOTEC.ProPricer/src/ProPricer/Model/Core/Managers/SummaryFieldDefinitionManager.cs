/*
 * Manages a Proposal's summary field definitions with its own loader, built by PrepareLoader
 * unless there are no records. The Loader walks the records in data set order from a cursor, while
 * TryLoad lets a single record be loaded early by id. Once all are loaded, each item's index and
 * its slot in target.items are set to its record's position. StandardValue exposes the child
 * manager for each definition's values.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using System.Diagnostics;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class SummaryFieldDefinitionManager : BusinessEntity<Proposal,
                                                            SummaryFieldDefinitionCollection,
                                                            SummaryFieldDefinition,
                                                            SummaryFieldDefinitionData,
                                                            SummaryFieldDefinitionDataBuffer,
                                                            BOEditContext<SummaryFieldDefinitionDataBuffer>>.BMManager 
	{
		private SummaryFieldStandardValueManager standardValueManager;

		private SummaryFieldDefinitionManager() { }
	
		protected override SummaryFieldDefinitionCollection GetCollectionValue(Proposal parent) 
		{
			return parent.summaryFieldDefinitions;
		}		

		protected override void SetCollectionValue(Proposal parent, SummaryFieldDefinitionCollection value) 
		{
			parent.summaryFieldDefinitions = value;
		}

		internal override bool IsOrderUpdateService
		{
			get { return true; }
		}
		

		protected override BOLoader PrepareLoader(SummaryFieldDefinitionCollection target, ref DataContainer<DataRecord<SummaryFieldDefinitionData>> dataSet)
		{
			if (dataSet.Count == 0)
				return null;
			
			return new Loader(this, target, dataSet);
		}
		

		/// <summary>
		/// Gives access to the SummaryFieldStandardValue manager. For usages see <see cref="VALNOTEC.ProPricer.Model.Core.EntityModels.Library_SummaryFieldStandardValueList"/> class.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SummaryFieldStandardValueManager StandardValue
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref standardValueManager); }
		}

		
		#region Loader

		private sealed class Loader : BOLoader<SummaryFieldDefinition> 
		{
			private SummaryFieldDefinitionCollection target;
			private DataContainer<DataRecord<SummaryFieldDefinitionData>> dataSet;

			/// <summary>
			/// One slot per record, in data set order. A slot stays null until its record is
			/// loaded, either by ExecuteCore or early by TryLoad.
			/// </summary>
			private SummaryFieldDefinition[] items;
			private int nextRecord;


			internal Loader(SummaryFieldDefinitionManager manager, SummaryFieldDefinitionCollection target, DataContainer<DataRecord<SummaryFieldDefinitionData>> dataSet) : base(manager) 
			{
				this.target = target;
				this.dataSet = dataSet;

				this.items = new SummaryFieldDefinition[dataSet.Count];
				nextRecord = 0;

				this.Activate();
			}					

			protected override void ExecuteCore()
			{
				while(nextRecord < this.items.Length) {
					// The cursor moves past the record before LoadItem runs. A TryLoad issued
					// during that load therefore starts its scan after this record and cannot load
					// it twice.
					int i = nextRecord++;
					
					if(items[i] == null) {
						items[i] = this.target.LoadItem(dataSet.Items[i]);
					}					
				}
				
			    
				// Every slot is filled by now. An item whose index differs from its position gets
				// that position and is stored at that slot of target.items; the rest are left
				// alone.
				for(int target_index = 0; target_index < this.items.Length; target_index++) {
					SummaryFieldDefinition item = this.items[target_index];

					if(item.index != target_index) {
						// Changing the index
						item.index = target_index;
						// Relocating the item to its right slot
						this.target.items[target_index] = item;
					}
				}
			}


			public override SummaryFieldDefinition TryLoad(EntityId id)
			{
				for(int i = nextRecord; i < this.items.Length; i++) {
					// Only unloaded records from the cursor on are searched, so an id that is
					// already loaded or not in the data set yields null. With records A, B, C and
					// cursor 0, TryLoad(C) loads slot 2 and leaves the cursor at 0. ExecuteCore
					// later loads A and B and skips C.
					if(items[i] == null && dataSet.Items[i].Id == id) {
						// Moving forward the starting index, if possible
						if(i == nextRecord) nextRecord++;
						
						// Loading the item
						return this.items[i] = this.target.LoadItem(this.dataSet.Items[i]);
					}
				}
	
				return null;
			}
		}

		#endregion
	}
}
