/*
 * Represents single data changes as serializable units that are queued in a ModificationList,
 * written to and read from a binary stream, and later applied through an IModificationManager.
 * Queuing goes through AddTo. Most types scan the list from the newest item backwards and fold
 * themselves into an earlier modification of the same kind, but only while every item passed over
 * allows this change to be applied ahead of it; the CanSafeApplyBefore methods encode those
 * ordering rules. Apply either calls a manager method directly or calls manager.Execute, which
 * hands a service back to the modification's own Execute method. A small Bloom filter speeds up
 * duplicate-id checks when large update batches are merged.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core {
	[System.Serializable]
	internal abstract partial class Modification: IDataUnit {
		/// <summary>
		/// Decides whether a batch of text info records may be moved ahead of the given create. A
		/// Proposal create always blocks. A SummaryFieldDefinition create blocks when it contains
		/// any FieldId the batch references; records without a FieldId add no constraint. A create
		/// of any other type can be passed.
		/// </summary>
		private static bool CanSafeApplyBefore( IEntityCreate createEntity, DataContainer<DataRecord<DTO.SummaryFieldTextInfoData>> dataSet ) {
			Type objType = createEntity.EntityInfo.ObjectType;
			if ( objType==typeof(Proposal) ) return false;
			if ( objType==typeof(SummaryFieldDefinition) ) {
				foreach ( var d in dataSet ) {
					if ( d.Data.FieldId.HasValue && createEntity.Contains( d.Data.FieldId.Value ) ) return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Applies the same test to text element records. Text info and Proposal creates always
		/// block. For Task, standard value and Title creates, only records flagged Master whose
		/// matching id is being created block. For the two template types the flag checked is
		/// Master1 and the id checked is TemplateId.
		/// </summary>
		private static bool CanSafeApplyBefore( IEntityCreate createEntity, DataContainer<DataRecord<DTO.SummaryFieldTextElementData>> dataSet ) {
			Type objType = createEntity.EntityInfo.ObjectType;
			if ( objType==typeof(SummaryFieldTextInfo) || objType==typeof(Proposal) ) return false;
			if ( objType==typeof(Task) ) {
				foreach ( var d in dataSet ) {
					if ( d.Data.dataFlags[CoreDataFlags.Master] && d.Data.TaskId.HasValue && createEntity.Contains( d.Data.TaskId.Value ) ) return false;
				}
			} else if ( objType==typeof(SummaryFieldStandardValue) ) {
				foreach ( var d in dataSet ) {
					if ( d.Data.dataFlags[CoreDataFlags.Master] && d.Data.ValueId.HasValue && createEntity.Contains( d.Data.ValueId.Value ) ) return false;
				}
			} else if ( objType==typeof(Title) ) {
				foreach ( var d in dataSet ) {
					if ( d.Data.dataFlags[CoreDataFlags.Master] && d.Data.TitleId.HasValue && createEntity.Contains( d.Data.TitleId.Value ) ) return false;
				}
			} else if ( objType==typeof(SOWTextTemplate) || objType==typeof(BOETextTemplate) ) {
				foreach ( var d in dataSet ) {
					if ( d.Data.dataFlags[CoreDataFlags.Master1] && d.Data.TemplateId.HasValue && createEntity.Contains( d.Data.TemplateId.Value ) ) return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Category the change belongs to. Most Apply implementations hand it to the manager, and
		/// the three Is...Related properties are derived from it.
		/// </summary>
		public abstract ComponentCategory TargetContext { get; }
		public bool IsSystemRelated { get { return TargetContext==ComponentCategory.System; } }
		public bool IsLibraryRelated { get { return TargetContext==ComponentCategory.Library; } }
		public bool IsProposalRelated { get { return TargetContext==ComponentCategory.Proposal; } }
		/// <summary>
		/// Default queuing appends without any merging. Overrides scan the list and may fold this
		/// change into an earlier entry instead.
		/// </summary>
		internal virtual void AddTo( ModificationList target ) {
			target.items.Add( this );
		}
		/// <summary>
		/// These factories build the generic create, update, delete and order types; the
		/// specialized subclasses below are constructed elsewhere, not by these methods.
		/// </summary>
		public static Modification CreateEntity<TEntity, TData>( EntityId id, TData data )
			where TEntity: BusinessEntity where TData: CoreEntityData {
			return new EntityCreate<TEntity, TData>( id, data );
		}
		public static Modification CreateEntity<TEntity, TData>( EntityId id, TData data, EntityId parentId )
			where TEntity: BusinessEntity where TData: CoreEntityData {
			return new EntityCreate<TEntity, TData>( id, data, parentId );
		}
		public static Modification UpdateEntity<TEntity, TData>( EntityId id, TData data )
			where TEntity: BusinessEntity where TData: CoreEntityData {
			return new EntityUpdate<TEntity, TData>( id, data );
		}
		public static Modification DeleteEntity<TEntity, TData>( EntityId id )
			where TEntity: BusinessEntity where TData: CoreEntityData {
			return new EntityDelete<TEntity, TData>( id );
		}
		public static Modification UpdateEntityOrder<TEntity>( DataContainer<EntityId> idSet )
			where TEntity: BusinessEntity {
			return new EntityOrderUpdate<TEntity>( idSet );
		}
		public abstract void Apply( IModificationManager manager );
		/// <summary>
		/// Each WriteContent must write its fields in exactly the order the matching ReadContent
		/// reads them back.
		/// </summary>
		public abstract void WriteContent( DataUnitWriter writer );
		public abstract void ReadContent( DataUnitReader reader );
		/// <summary>
		/// Carries pairs of entity id and number for the one int member selected by TInfo, and
		/// sends them as update records that fill only that member.
		/// </summary>
		internal sealed class AutoNumberUpdate<TEntity, TData, TInfo>: Modification, IDataServiceExecutor<IEntityModificationService<TEntity, TData>>
			where TEntity: BusinessEntity where TData: CoreEntityData where TInfo: AutoNumberDataMemberInfo<TData>, new() {
			/// <summary>
			/// Built once per closed generic type by the static constructor. It turns one pair into
			/// a DataRecord&lt;TData&gt;.
			/// </summary>
			private static readonly Func<KeyValuePair<EntityId, int>, DataRecord<TData>> CreateDataRecord;
			static AutoNumberUpdate()
			{
				MemberInfo autoNumberMember = VALNOTEC.Core.Linq.Member<TData, int>( new TInfo().Member );
				// These are the data flags that belong to the auto-number member. Every generated
				// record carries exactly these flags.
				CoreDataFlags dataFlags = DataDescriptorServices.GetDescriptor( autoNumberMember ).GetDataFlags( autoNumberMember ).Value;
				var parameter = VALNOTEC.Core.Linq.Parameter<KeyValuePair<EntityId, int>>( "source" );
				var sourceKey = Expression.Property( parameter, "Key" );
				var sourceValue = Expression.Property( parameter, "Value" );
				MemberInfo dataFlagsMember = VALNOTEC.Core.Linq.Member<CoreEntityData, CoreDataFlags>( VALNOTEC.Core.Linq.Expr<CoreEntityData, CoreDataFlags>( d => d.DataFlags ) );
				// Builds the expression new TData { DataFlags = flags, member = pair.Value }, so
				// each record sets the flags and the one numbered member and nothing else.
				var createData = Expression.MemberInit( Expression.New( typeof(TData) ),
					Expression.Bind( dataFlagsMember, Expression.Constant( dataFlags ) ), Expression.Bind( autoNumberMember, sourceValue ) );
				// Compiles pair => new DataRecord<TData>(pair.Key, data). The constructor is
				// looked up whatever its visibility, using the parameter types (key type, TData).
				VALNOTEC.Core.Linq.CompileTo<Func<KeyValuePair<EntityId, int>, DataRecord<TData>>>( Expression.New( typeof(DataRecord<TData>)
					.GetConstructor( BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic, null,
						new Type[] { sourceKey.Type, createData.Type }, null ), sourceKey, createData ), out CreateDataRecord, parameter );
			}
			/// <summary>
			/// Keyed by entity id, so each entity holds at most one pending number.
			/// </summary>
			internal MapBuffer<EntityId, int> dataSet = new MapBuffer<EntityId, int>( 0 );
			internal AutoNumberUpdate() {}
			internal AutoNumberUpdate( EntityId id, int value ) { dataSet.Add( id, value ); }
			public override ComponentCategory TargetContext { get { return EntityDescriptor<TEntity>.Descriptor.EntityCategory; } }
			/// <summary>
			/// Walks back to the newest earlier AutoNumberUpdate of the same three types and merges
			/// into it. It gives up at a create or delete of the same entity and data types, and in
			/// that case this update is appended at the end.
			/// </summary>
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					object item = target.items[k];
					var tInfo = item as AutoNumberUpdate<TEntity, TData, TInfo>;
					if ( tInfo!=null ) {
						foreach ( var source in dataSet ) {
							int pos = tInfo.dataSet.IndexOfKey( source.Key );
							// New ids are added. For an existing id, an incoming 0 always replaces
							// the value, and otherwise the larger number wins. For example, with 5
							// stored, an incoming 3 keeps 5, an incoming 7 stores 7, and an
							// incoming 0 stores 0.
							if ( pos<0 ) tInfo.dataSet.Add( source );
							else if ( source.Value==0 || tInfo.dataSet.GetAt( pos ).Value<source.Value ) tInfo.dataSet.SetValueAt( pos, source.Value );
						}
						return;
					}
					// Numbers are not carried across a create or delete of the same kind, so such
					// an item stops the scan.
					if ( item is EntityCreate<TEntity, TData> || item is EntityDelete<TEntity, TData> ) break;
				}
				target.items.Add( this );
			}
			public override void Apply( IModificationManager manager ) {
				manager.Execute<IEntityModificationService<TEntity, TData>>( this, TargetContext );
			}
			public void Execute( IEntityModificationService<TEntity, TData> service )
			{
				// Builds one record per pair in map order through the compiled delegate, then
				// sends them all in a single UpdateEntities call.
				var createCount = dataSet.Count;
				var createData = new DataRecord<TData>[createCount];
				for ( int k = 0; k<createCount; k++ ) createData[k] = CreateDataRecord( dataSet.GetAt( k ) );
				service.UpdateEntities( new DataContainer<DataRecord<TData>>( createData ) );
			}
			/// <summary>
			/// The layout is the pair count, then key and value for each pair. ReadContent reads an
			/// Int32 count and then a Guid and an Int32 per pair.
			/// </summary>
			public override void WriteContent( DataUnitWriter writer ) {
				( (CoreBinaryWriter)writer ).Write( dataSet.Count );
				foreach ( var pair in dataSet ) {
					writer.Write( pair.Key );
					( (CoreBinaryWriter)writer ).Write( pair.Value );
				}
			}
			public override void ReadContent( DataUnitReader reader ) {
				int count = reader.ReadInt32();
				// Reading replaces the whole map, presized to the stored count.
				this.dataSet = new MapBuffer<EntityId, int>( count );
				for ( int k = 0; k<count; k++ )
					dataSet.Add( (EntityId)reader.ReadGuid(), reader.ReadInt32() );
			}
		}
		/// <summary>
		/// Holds a nullable table id that is passed unchanged to SetCurrentTable, null included. It
		/// always targets the Library category and has no merging.
		/// </summary>
		internal sealed class ChangeCurrentTable<TEntity>: Modification, IDataServiceExecutor<ICurrentTableModificationService<TEntity>> {
			private EntityId? tableId;
			public ChangeCurrentTable( EntityId? tableId ) {
				this.tableId = tableId;
			}
			public override ComponentCategory TargetContext { get { return ComponentCategory.Library; } }
			public override void Apply( IModificationManager manager ) {
				manager.Execute<ICurrentTableModificationService<TEntity>>( this, TargetContext );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( tableId );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out tableId );
			}
			public void Execute( ICurrentTableModificationService<TEntity> service ) {
				service.SetCurrentTable( tableId );
			}
		}
		/// <summary>
		/// Notes updates for one object type. A new update merges into the newest earlier notes
		/// update of the same TObject, as long as nothing in between blocks it.
		/// </summary>
		internal class NotesWithAttachmentsUpdate<TObject>: EntityUpdate<TObject, DTO.NotesWithAttachmentsData>
			where TObject: BusinessEntity {
			internal NotesWithAttachmentsUpdate( EntityId id, DTO.NotesWithAttachmentsData data )
				: base( id, data ) {}
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					object item = target.items[k];
					// Merging is tried before the blocking check, so an earlier notes update is
					// reached even when it sits right after a blocking item.
					if ( MergeTo( item as NotesWithAttachmentsUpdate<TObject> ) ) return;
					if ( !CanSafeApplyBefore( (Modification)item ) ) break;
				}
				target.items.Add( this );
			}
			/// <summary>
			/// For each record, the target's record with the same id absorbs the data through
			/// Merge; ids the target lacks are appended. It returns false only when the candidate
			/// is not a notes update.
			/// </summary>
			private bool MergeTo( NotesWithAttachmentsUpdate<TObject> target ) {
				if ( target==null ) return false;
				foreach ( var d in dataSet ) {
					int pos = target.dataSet.Items.FindIndex( d.Id );
					if ( pos<0 ) target.dataSet.Add( d ); else target.dataSet[pos].Data.Merge( d.Data );
				}
				return true;
			}
			/// <summary>
			/// In this base form nothing blocks, so the scan runs back until a mergeable update is
			/// found or the list is exhausted.
			/// </summary>
			protected virtual bool CanSafeApplyBefore( Modification other ) { return true; }
		}
		internal class NotesWithAttachmentsUpdate<TObject, TParent, TParentData>: NotesWithAttachmentsUpdate<TObject>
			where TObject: BusinessEntity where TParent: BusinessEntity where TParentData: CoreEntityData {
			internal NotesWithAttachmentsUpdate( EntityId id, DTO.NotesWithAttachmentsData data )
				: base( id, data ) {}
			/// <summary>
			/// Blocks only at a create of TParent that contains one of this update's ids; any other
			/// item, including creates of other types, can be passed.
			/// </summary>
			protected override bool CanSafeApplyBefore( Modification other ) {
				var createProposal = other as EntityCreate<TParent, TParentData>;
				if ( createProposal!=null ) {
					foreach ( var d in dataSet ) {
						if ( createProposal.dataSet.Contains( d.Id ) ) return false;
					}
					return true;
				}
				return true;
			}
		}
		/// <summary>
		/// Mapping updates merge into the newest earlier MSProjectMappingUpdate found anywhere in
		/// the list. No item stops the scan.
		/// </summary>
		internal sealed class MSProjectMappingUpdate: EntityUpdate<MSProjectMapping, DTO.MSProjectMappingData> {
			internal MSProjectMappingUpdate( EntityId id, DTO.MSProjectMappingData data )
				: base( id, data ) {}
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					if ( MergeTo( target.items[k] as MSProjectMappingUpdate ) ) return;
				}
				target.items.Add( this );
			}
			/// <summary>
			/// Same id-wise merge as the notes update: a matching id merges its data, and a new id
			/// is appended.
			/// </summary>
			private bool MergeTo( MSProjectMappingUpdate target ) {
				if ( target==null ) return false;
				foreach ( var d in dataSet ) {
					int pos = target.dataSet.Items.FindIndex( d.Id );
					if ( pos<0 ) target.dataSet.Add( d ); else target.dataSet[pos].Data.Merge( d.Data );
				}
				return true;
			}
		}
		/// <summary>
		/// A text info create can pass only creates, and only those the static record check allows.
		/// Any non-create item stops the scan.
		/// </summary>
		internal sealed class SummaryFieldTextInfoCreate: EntityCreate<SummaryFieldTextInfo, DTO.SummaryFieldTextInfoData> {
			internal SummaryFieldTextInfoCreate( EntityId id, DTO.SummaryFieldTextInfoData data, EntityId parentId )
				: base( id, data, parentId ) {}
			protected override bool CanSafeApplyBefore( Modification other ) {
				var create = other as IEntityCreate;
				return create!=null && Modification.CanSafeApplyBefore( create, this.dataSet );
			}
		}
		internal sealed class SummaryFieldTextInfoUpdate: EntityUpdate<SummaryFieldTextInfo, DTO.SummaryFieldTextInfoData> {
			internal SummaryFieldTextInfoUpdate( EntityId id, DTO.SummaryFieldTextInfoData data )
				: base( id, data ) {}
			/// <summary>
			/// Merges into the newest text info update or create reached by the scan. Only FieldId
			/// is copied onto an existing record. New records are added to an update only; records
			/// that a create lacks stay in this update, which is then queued at the end.
			/// </summary>
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					var item = target.items[k];
					var otherInfo = item as SummaryFieldTextInfoUpdate;
					if ( otherInfo!=null ) {
						MergeTo( ref otherInfo.dataSet, true );
						return;
					}
					var otherCreate = item as SummaryFieldTextInfoCreate;
					if ( otherCreate!=null ) {
						MergeTo( ref otherCreate.dataSet, false );
						// The create has absorbed the records whose ids it holds. If none are
						// left, nothing is queued; otherwise the scan stops here and the leftover
						// records are appended after the create.
						if ( dataSet.Count==0 ) return;
						break;
					}
					// Items other than creates never block; creates block as decided by the static
					// text info check.
					if ( !CanSafeApplyBefore( item ) ) break;
				}
				target.items.Add( this );
			}
			/// <summary>
			/// Only FieldId is copied onto a matching target record. The container is passed by ref
			/// so that records added with allowAdd land in the other modification's own field.
			/// </summary>
			private void MergeTo( ref DataContainer<DataRecord<DTO.SummaryFieldTextInfoData>> targetDataSet, Boolean allowAdd ) {
				var remaining = new DataContainer<DataRecord<DTO.SummaryFieldTextInfoData>>( 0 );
				foreach ( var source in this.dataSet ) {
					int pos = targetDataSet.Items.FindIndex( source.Id );
					if ( pos>=0 ) {
						targetDataSet[pos].Data.FieldId = source.Data.FieldId;
					} else if ( allowAdd ) targetDataSet.Add( source );
					else remaining.Add( source );
				}
				// With allowAdd false, this update keeps only the unmatched records. AddTo relies
				// on this when it tests Count right after the merge.
				if ( !allowAdd ) this.dataSet = remaining;
			}
			private bool CanSafeApplyBefore( Modification other ) {
				var create = other as IEntityCreate;
				return create==null || Modification.CanSafeApplyBefore( create, this.dataSet );
			}
		}
		/// <summary>
		/// A text element create passes creates per the static element check. It passes text info
		/// updates only when none of its parent ids is updated there. Any other item blocks.
		/// </summary>
		internal sealed class SummaryFieldTextElementCreate: EntityCreate<SummaryFieldTextElement, DTO.SummaryFieldTextElementData> {
			internal SummaryFieldTextElementCreate( EntityId id, DTO.SummaryFieldTextElementData data, EntityId parentId )
				: base( id, data, parentId ) {}
			protected override bool CanSafeApplyBefore( Modification other ) {
				var create = other as IEntityCreate;
				if ( create!=null ) return Modification.CanSafeApplyBefore( create, this.dataSet );
				var update = other as IEntityUpdate;
				if ( update!=null && update.EntityInfo.ObjectType==typeof(SummaryFieldTextInfo) ) {
					foreach ( var parentId in parentIdSet.ToSetBuffer() ) {
						if ( update.Contains( parentId ) ) return false;
					}
					return true;
				}
				return false;
			}
		}
		internal sealed class SummaryFieldTextElementUpdate: EntityUpdate<SummaryFieldTextElement, DTO.SummaryFieldTextElementData> {
			internal SummaryFieldTextElementUpdate() {}
			internal SummaryFieldTextElementUpdate( EntityId id, DTO.SummaryFieldTextElementData data )
				: base( id, data ) {}
			/// <summary>
			/// Merges fully into the newest earlier element update. A create on the way takes the
			/// records it already holds, and the scan then goes on past that create without a
			/// blocking check. Any other item is checked before it can be passed.
			/// </summary>
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					var item = target.items[k];
					var otherInfo = item as SummaryFieldTextElementUpdate;
					if ( otherInfo!=null ) {
						MergeTo( otherInfo );
						return;
					}
					var otherCreate = item as SummaryFieldTextElementCreate;
					if ( otherCreate!=null ) {
						// A partial merge leaves the remaining records in this update, and
						// scanning continues to older items.
						if ( MergeTo( otherCreate ) ) return;
					} else if ( !CanSafeApplyBefore( item ) ) break;
				}
				target.items.Add( this );
			}
			/// <summary>
			/// The target's records are indexed by id once. Matching records merge their data and
			/// the rest are appended to the target.
			/// </summary>
			private void MergeTo( SummaryFieldTextElementUpdate target ) {
				var targetItems = IdProvider.CreateKeyedSetBuffer<EntityId, DataRecord<DTO.SummaryFieldTextElementData>>( target.dataSet.Items );
				foreach ( var source in this.dataSet ) {
					DataRecord<DTO.SummaryFieldTextElementData> x;
					if ( targetItems.TryGetItem( source.Id, out x ) ) x.Data.Merge( source.Data );
					else target.dataSet.Add( source );
				}
			}
			/// <summary>
			/// Compacts unmatched records to the front in place, with pos as the write index. For
			/// example, with records [a, b, c] where only b is in the create, b is merged, c moves
			/// to slot 1, pos ends at 2, and one slot is trimmed from the back.
			/// </summary>
			private bool MergeTo( SummaryFieldTextElementCreate target ) {
				var targetItems = IdProvider.CreateKeyedSetBuffer<EntityId, DataRecord<DTO.SummaryFieldTextElementData>>( target.dataSet.Items );
				int k, count = dataSet.Count;
				int pos = 0;
				for ( k = 0; k<count; k++ ) {
					var source = dataSet[k];
					DataRecord<DTO.SummaryFieldTextElementData> x;
					if ( targetItems.TryGetItem( source.Id, out x ) ) x.Data.Merge( source.Data );
					else dataSet[pos++] = source;
				}
				// Every record was absorbed by the create, so there is nothing left to queue.
				if ( pos==0 ) return true;
				dataSet.Items.RemoveRangeFromBack( count-pos );
				return false;
			}
			/// <summary>
			/// Creates are judged by the static element check, and updates of text info always
			/// block. Everything else, including other updates, can be passed.
			/// </summary>
			private bool CanSafeApplyBefore( Modification other ) {
				var create = other as IEntityCreate;
				if ( create!=null ) return Modification.CanSafeApplyBefore( create, this.dataSet );
				var update = other as IEntityUpdate;
				if ( update!=null && update.EntityInfo.ObjectType==typeof(SummaryFieldTextInfo) ) return false;
				return true;
			}
		}
		/// <summary>
		/// Queues workflow log entries, each tied to a parent id. Later entries are appended to the
		/// newest earlier entry batch.
		/// </summary>
		internal sealed class CreateWorkflowLogEntry: Modification {
			internal DataContainer<DataRecord2<DTO.WorkflowLogData>> entries;
			internal CreateWorkflowLogEntry() {}
			/// <summary>
			/// Each new instance starts with exactly one entry, built from the data with the given
			/// parent id.
			/// </summary>
			internal CreateWorkflowLogEntry( EntityId parentId, DTO.WorkflowLogData data ) {
				entries.Add( data.ToDataRecord2( parentId ) );
			}
			public override ComponentCategory TargetContext { get { return ComponentCategory.Proposal; } }
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					var item = target.items[k];
					if ( MergeTo( item as CreateWorkflowLogEntry ) ) return;
					if ( !CanSafeApplyBefore( item ) ) break;
				}
				target.items.Add( this );
			}
			private bool MergeTo( CreateWorkflowLogEntry target ) {
				if ( target==null ) return false;
				foreach ( var entry in entries ) {
					target.entries.Add( entry );
				}
				return true;
			}
			/// <summary>
			/// Blocks only at a Task create that contains the parent id of any entry held here.
			/// </summary>
			private bool CanSafeApplyBefore( Modification other ) {
				var createItem = other as EntityCreate<Task, DTO.TaskData>;
				if ( createItem!=null ) {
					foreach ( var step in entries ) {
						if ( createItem.dataSet.Contains( step.ParentId ) ) return false;
					}
					return true;
				}
				return true;
			}
			/// <summary>
			/// Goes straight to the manager without category dispatch.
			/// </summary>
			public override void Apply( IModificationManager manager ) {
				manager.CreateWorkflowEntries( entries );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( entries );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out entries );
			}
		}
		/// <summary>
		/// Change log entries use the base AddTo, so each one is appended on its own without
		/// merging.
		/// </summary>
		internal sealed class CreateChangeLogEntry: Modification {
			internal DataRecord<DTO.ChangeLogEntryData> data;
			internal CreateChangeLogEntry( DataRecord<DTO.ChangeLogEntryData> data ) { this.data = data; }
			public override ComponentCategory TargetContext { get { return ComponentCategory.System; } }
			public override void Apply( IModificationManager manager ) {
				manager.CreateChangeLogEntry( data );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				DataUnitSerializer.Write( writer, data );
			}
			public override void ReadContent( DataUnitReader reader ) {
				DataUnitSerializer.Read( reader, out data );
			}
		}
		/// <summary>
		/// Hands the change info to the algorithm service. The category passed in Apply is the
		/// literal Library, which matches TargetContext.
		/// </summary>
		internal sealed class ChangeAlgorithm: Modification, IDataServiceExecutor<IAlgorithmChangeModificationService> {
			private DTO.AlgorithmChangeInfo info;
			public ChangeAlgorithm( DTO.AlgorithmChangeInfo info ) { this.info = info; }
			public void Execute( IAlgorithmChangeModificationService service ) {
				service.ChangeAlgorithm( info );
			}
			public override ComponentCategory TargetContext { get { return ComponentCategory.Library; } }
			public override void Apply( IModificationManager manager ) {
				manager.Execute<IAlgorithmChangeModificationService>( this, ComponentCategory.Library );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				DataUnitSerializer.Write( writer, info );
			}
			public override void ReadContent( DataUnitReader reader ) {
				DataUnitSerializer.Read( reader, out info );
			}
		}

		/// <summary>
		/// Creates records of one entity type, optionally with parent ids. A new create
		/// concatenates itself onto the newest earlier create of the same types once every item in
		/// between can be passed.
		/// </summary>
		[Serializable]
		internal class EntityCreate<TEntity, TData>: Modification, IEntityCreate, IEntityModification,
			IDataServiceExecutor<IEntityModificationService<TEntity, TData>>
			where TEntity: BusinessEntity where TData: CoreEntityData {
			internal DataContainer<DataRecord<TData>> dataSet = new DataContainer<DataRecord<TData>>( 0 );
			/// <summary>
			/// This list is filled only by the three-argument constructor, so it can hold fewer ids
			/// than dataSet has records. Both lists are sent to CreateEntities together.
			/// </summary>
			internal DataContainer<EntityId> parentIdSet = new DataContainer<EntityId>( 0 );
			internal EntityCreate() {}
			internal EntityCreate( EntityId id, TData data ) { dataSet.Items.Add( new DataRecord<TData>( id, data ) ); }
			internal EntityCreate( EntityId id, TData data, EntityId parentId ) {
				dataSet.Items.Add( new DataRecord<TData>( id, data ) );
				parentIdSet.Add( parentId );
			}
			public EntityDescriptor EntityInfo { get { return EntityDescriptor<TEntity>.Descriptor; } }
			public bool Contains( EntityId id ) { return dataSet.Contains( id ); }
			public override ComponentCategory TargetContext { get { return EntityDescriptor<TEntity>.Descriptor.EntityCategory; } }
			/// <summary>
			/// A matching create earlier in the list absorbs this one's records and parent ids by
			/// appending them. The order of the appended items is kept.
			/// </summary>
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					var item = target.items[k];
					var itemCreate = item as EntityCreate<TEntity, TData>;
					if ( itemCreate!=null ) {
						itemCreate.dataSet.Items.AddRange( dataSet.Items );
						itemCreate.parentIdSet.Items.AddRange( parentIdSet.Items );
						return;
					}
					if ( !CanSafeApplyBefore( item ) ) break;
				}
				target.items.Add( this );
			}
			/// <summary>
			/// Only creates of sub-entities in the same category can be passed. Within those, the
			/// listed pairs block the move.
			/// </summary>
			protected virtual bool CanSafeApplyBefore( Modification other ) {
				var create = other as IEntityCreate;
				if ( create==null ) return false;
				var otherEntityInfo = create.EntityInfo;
				if ( otherEntityInfo.EntityType!=EntityType.SubEntity
					|| otherEntityInfo.EntityCategory!=EntityInfo.EntityCategory ) return false;
				// createItemType is this create's own type, while createParentType is the type of
				// the other create being passed.
				CoreComponentType createItemType = CoreComponentDescriptor.GetComponentType( typeof(TEntity) );
				CoreComponentType createParentType = CoreComponentDescriptor.GetComponentType( otherEntityInfo.ObjectType );
				if ( otherEntityInfo.EntityCategory==ComponentCategory.Proposal ) {
					// Proposal rules. For example, a Task create passes any sub-entity create
					// except SummaryFieldStandardValue, and no create passes a
					// PrpResourceFieldStandardValue create.
					if ( createItemType==CoreComponentType.Task ) return createParentType!=CoreComponentType.SummaryFieldStandardValue;
					if ( createParentType==CoreComponentType.PrpResourceFieldStandardValue ) return false;
					switch ( createItemType ) {
						case CoreComponentType.FormulaAssignmentResource: return createParentType!=CoreComponentType.FormulaAssignment;
						case CoreComponentType.ActivityResource: return createParentType!=CoreComponentType.Activity;
					}
					if ( createItemType==CoreComponentType.RateCardPeriodBase ) return createParentType!=CoreComponentType.RateCardPeriod;
				} else if ( otherEntityInfo.EntityCategory==ComponentCategory.Library ) {
					if ( createParentType==CoreComponentType.ResourceFieldStandardValue
						|| createParentType==CoreComponentType.ExchangeRateTableElement ) return false;
					switch ( createItemType ) {
						case CoreComponentType.DirectRateTableElement: return createParentType!=CoreComponentType.BurdenRateTableElement
							&& createParentType!=CoreComponentType.BandRateTableElement;
						case CoreComponentType.CompositeRateTableElement: return createParentType!=CoreComponentType.BurdenRateTableElement
							&& createParentType!=CoreComponentType.DirectRateTableElement
							&& createParentType!=CoreComponentType.TMRateTableElement;
						case CoreComponentType.TMRateTableElement: return createParentType!=CoreComponentType.BurdenRateTableElement
							&& createParentType!=CoreComponentType.DirectRateTableElement
							&& createParentType!=CoreComponentType.CompositeRateTableElement;
						case CoreComponentType.ResourceGroup: return createParentType!=CoreComponentType.FactorRateTableElement;
						case CoreComponentType.Vendor: return createParentType!=CoreComponentType.VendorFieldStandardValue;
						case CoreComponentType.Material: return createParentType!=CoreComponentType.MaterialFieldStandardValue
							&& createParentType!=CoreComponentType.EscalationRateTableElement;
						case CoreComponentType.AssemblyElement: return createParentType!=CoreComponentType.Material;
						case CoreComponentType.MaterialCostSource: return createParentType!=CoreComponentType.MaterialCostSourceFieldStandardValue
							&& createParentType!=CoreComponentType.Material
							&& createParentType!=CoreComponentType.Vendor
							&& createParentType!=CoreComponentType.EscalationRateTableElement;
					}
				}
				// Pairs not named above can be passed.
				return true;
			}
			public override void Apply( IModificationManager manager ) {
				manager.Execute<IEntityModificationService<TEntity, TData>>( this, TargetContext );
			}
			public void Execute( IEntityModificationService<TEntity, TData> service ) {
				service.CreateEntities( dataSet, parentIdSet );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( dataSet );
				writer.Write( parentIdSet );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out dataSet );
				reader.Read( out parentIdSet );
			}
		}
		/// <summary>
		/// Bloom filter over Guids with four probes per item. It can answer "certainly absent" but
		/// never "certainly present", and an item cannot be removed short of Clear.
		/// </summary>
		private sealed class GuidBloomFilter {
			private int[] bits;
			public GuidBloomFilter( int count ) { bits = new int[GetIntCapacity( count )]; }
			/// <summary>
			/// Grows the array only when a larger size is needed. The new array is empty, and true
			/// tells the caller that the bits must be refilled.
			/// </summary>
			public Boolean Prepare( int count ) {
				int newLength = GetIntCapacity( count );
				if ( bits.Length<newLength ) {
					bits = new int[newLength];
					return true;
				}
				return false;
			}
			/// <summary>
			/// Returns true when at least one of the four bits was newly set, which means the Guid
			/// had certainly not been added before.
			/// </summary>
			public Boolean Add( Guid item ) {
				var hashProvider = new HashProvider { Value=item };
				return SetBit( hashProvider.Hash1 ) | SetBit( hashProvider.Hash2 )
					| SetBit( hashProvider.Hash3 ) | SetBit( hashProvider.Hash4 );
			}
			public Boolean Contains( Guid item ) {
				var hashProvider = new HashProvider { Value=item };
				return IsBitSet( hashProvider.Hash1 ) && IsBitSet( hashProvider.Hash2 )
					&& IsBitSet( hashProvider.Hash3 ) && IsBitSet( hashProvider.Hash4 );
			}
			public void Clear() { Array.Clear( bits, 0, bits.Length ); }
			/// <summary>
			/// C# masks an int shift count to its low five bits, so the bit within the word comes
			/// from hash &amp; 31. GetIndex uses the remaining bits to pick the word.
			/// </summary>
			private Boolean SetBit( Int32 hash ) {
				int bitMask = 1<<hash;
				int wordIndex = GetIndex( hash );
				int word = bits[wordIndex];
				bits[wordIndex] = word|bitMask;
				return ( word&bitMask )==0;
			}
			private Boolean IsBitSet( Int32 hash ) {
				int wordIndex = GetIndex( hash );
				return ( bits[wordIndex]&( 1<<hash ) )!=0;
			}
			private static int GetIntCapacity( int count ) {
				// Counts up to 32 get 16 words, which is 512 bits. Larger counts are sized by
				// MathUtils.LastBitMask(count-1).
				return count>32 ? MathUtils.LastBitMask( count-1 ) : 16;
			}
			/// <summary>
			/// Uses bits.Length-1 as the mask. It drops the five low bits already spent on the bit
			/// position, then XOR-folds chunks of width offset (one more than MathUtils.BitCount of
			/// the mask) into the index.
			/// </summary>
			private int GetIndex( int hash ) {
				var length = bits.Length-1;
				var offset = MathUtils.BitCount( length )+1;
				// The shift is done unsigned so that hash is non-negative; the signed shifts in
				// the loop then reach zero and the loop ends.
				hash = (int)( (uint)hash>>5 );
				int result = 0;
				while ( hash!=0 ) {
					result ^= hash&length;
					hash >>= offset;
				}
				return result;
			}
			/// <summary>
			/// The explicit layout overlays the Guid's 16 bytes with four Int32 fields. The four
			/// probe hashes are therefore the Guid's own bytes, read as four words.
			/// </summary>
			[StructLayout( LayoutKind.Explicit )]
			private struct HashProvider {
				[FieldOffset( 0 )] public readonly Int32 Hash1;
				[FieldOffset( 4 )] public readonly Int32 Hash2;
				[FieldOffset( 8 )] public readonly Int32 Hash3;
				[FieldOffset( 12 )] public readonly Int32 Hash4;
				[FieldOffset( 0 )] public Guid Value;
			}
		}
		/// <summary>
		/// Updates records of one entity type. Consecutive updates are coalesced into the newest
		/// earlier update of the same types, and overlapping detail flags are removed from the
		/// older copies.
		/// </summary>
		[Serializable]
		internal class EntityUpdate<TEntity, TData>: Modification, IEntityUpdate, IEntityModification,
			IDataServiceExecutor<IEntityModificationService<TEntity, TData>>
			where TEntity: BusinessEntity where TData: CoreEntityData {
			internal DataContainer<DataRecord<TData>> dataSet = new DataContainer<DataRecord<TData>>( 0 );
			/// <summary>
			/// The filter is not serialized and is rebuilt on demand. It belongs to the update that
			/// receives merges, not to the one being merged.
			/// </summary>
			[NonSerialized] private GuidBloomFilter mergeFilter;
			internal EntityUpdate() {}
			internal EntityUpdate( EntityId id, TData data ) { dataSet.Items.Add( new DataRecord<TData>( id, data ) ); }
			public EntityDescriptor EntityInfo { get { return EntityDescriptor<TEntity>.Descriptor; } }
			public bool Contains( EntityId id ) { return dataSet.Contains( id ); }
			public override ComponentCategory TargetContext { get { return EntityDescriptor<TEntity>.Descriptor.EntityCategory; } }
			/// <summary>
			/// The merge attempt comes before the blocking check, so an adjacent earlier update is
			/// always reachable.
			/// </summary>
			internal override void AddTo( ModificationList target ) {
				for ( int k = target.items.Count-1; k>=0; k-- ) {
					var item = target.items[k];
					if ( MergeTo( item as EntityUpdate<TEntity, TData> ) ) return;
					if ( !CanSafeApplyBefore( item ) ) break;
				}
				target.items.Add( this );
			}
			/// <summary>
			/// Appends every source record to the target. Before that, for records carrying detail
			/// flags, older target records with the same id lose the flags the source now supplies.
			/// </summary>
			private Boolean MergeTo( EntityUpdate<TEntity, TData> target ) {
				if ( target==null ) return false;
				var filter = PrepareMergeFilter( target );
				foreach ( var source in dataSet ) {
					// flags is a local copy of the source's detail flags; the appended source
					// record keeps all of its own flags.
					var flags = source.Data.DataFlags&CoreDataFlags.AllDetail;
					if ( flags!=CoreDataFlags.None ) {
						// When the filter reports the id as new, no earlier record can share it,
						// so the backward scan is skipped. Without a filter, which happens under
						// 20 target records, the scan always runs.
						if ( filter==null || !filter.Add( (Guid)source.Id ) ) {
							for ( int k = target.dataSet.Count-1; k>=0; k-- ) {
								if ( source.Id==target.dataSet[k].Id ) {
									var common = target.dataSet[k].Data.DataFlags&flags;
									if ( common!=CoreDataFlags.None ) {
										// XOR clears the shared bits. For example, with a target
										// record holding A|B and a source holding B|C, the target
										// keeps A and the scan goes on looking for C. A record
										// left with no flags is removed; scanning backwards keeps
										// k valid after the removal.
										if ( ( target.dataSet[k].Data.DataFlags^=common )==CoreDataFlags.None ) target.dataSet.Items.RemoveAt( k );
										if ( ( flags^=common )==CoreDataFlags.None ) break;
									}
								}
							}
						}
						target.dataSet.Add( source );
					} else {
						target.dataSet.Add( source );
					}
				}
				return true;
			}
			/// <summary>
			/// Non-create items block only when they delete the same entity and data types.
			/// </summary>
			private bool CanSafeApplyBefore( Modification other ) {
				var create = other as IEntityCreate;
				if ( create==null ) return !( other is EntityDelete<TEntity, TData> );
				var entityInfo = create.EntityInfo;
				// A create of the same type or of this type's parent type blocks, and so does any
				// create when either side is outside the Proposal category.
				if ( entityInfo.ObjectType==typeof(TEntity) || entityInfo.ObjectType==EntityInfo.ParentType
					|| entityInfo.EntityCategory!=ComponentCategory.Proposal
					|| EntityInfo.EntityCategory!=ComponentCategory.Proposal ) return false;
				CoreComponentType updatedType = CoreComponentDescriptor.GetComponentType( typeof(TEntity) );
				// Updates of the summary and resource field definition and standard value types
				// pass any remaining proposal create.
				switch ( updatedType ) { case CoreComponentType.SummaryFieldDefinition: case CoreComponentType.SummaryFieldStandardValue:
						case CoreComponentType.PrpResourceFieldDefinition: case CoreComponentType.PrpResourceFieldStandardValue: return true; }
				CoreComponentType createdType = CoreComponentDescriptor.GetComponentType( entityInfo.ObjectType );
				// After that, specific created and updated type pairs block. For example, a Task
				// update stops at SummaryFieldDefinition and SummaryFieldStandardValue creates,
				// and a TaskSelection create stops the four listed assignment and estimate
				// updates.
				if ( updatedType==CoreComponentType.Task ) return createdType!=CoreComponentType.SummaryFieldDefinition && createdType!=CoreComponentType.SummaryFieldStandardValue;
				if ( createdType==CoreComponentType.SummaryFieldDefinition ) return updatedType!=CoreComponentType.SummaryFieldTextInfo;
				if ( createdType==CoreComponentType.PrpResourceFieldDefinition || createdType==CoreComponentType.PrpResourceFieldStandardValue ) return false;
				if ( createdType==CoreComponentType.ProductAssignment ) return updatedType!=CoreComponentType.MaterialAssignment && updatedType!=CoreComponentType.MaterialAssignmentAssociatedCost;
				if ( createdType==CoreComponentType.TaskSelection ) {
					switch ( updatedType ) { case CoreComponentType.Autogroup: case CoreComponentType.ResourceGroupAssignment: case CoreComponentType.ResourceAllocation:
						case CoreComponentType.ThreePointEstimate: return false; }
				}
				return createdType!=CoreComponentType.WorkflowRole || updatedType!=CoreComponentType.WorkflowStep;
			}
			/// <summary>
			/// Returns null below 20 target records, so that small merges use the plain scan.
			/// Otherwise it returns the target's filter, sized for target plus source records.
			/// </summary>
			private GuidBloomFilter PrepareMergeFilter( EntityUpdate<TEntity, TData> target ) {
				int targetCount = target.dataSet.Count;
				if ( targetCount<20 ) return null;
				int capacity = targetCount+dataSet.Count;
				bool refreshBits = true;
				GuidBloomFilter result = target.mergeFilter;
				// A missing filter is created and filled. At exactly 20 records an existing filter
				// is cleared and rebuilt. Otherwise the old bits are kept unless Prepare had to
				// grow the array.
				if ( result==null ) result = target.mergeFilter = new GuidBloomFilter( capacity );
				else if ( targetCount==20 ) { result.Clear(); result.Prepare( capacity ); } else refreshBits = result.Prepare( capacity );
				// Only target records with detail flags are added, matching the ids MergeTo checks
				// for. Ids added during earlier merges stay in the filter, because its bits are
				// kept between calls.
				if ( refreshBits ) {
					foreach ( var item in target.dataSet.Items ) {
						if ( ( item.Data.DataFlags&CoreDataFlags.AllDetail )!=CoreDataFlags.None ) result.Add( (Guid)item.Id );
					}
				}
				return result;
			}
			public override void Apply( IModificationManager manager ) {
				manager.Execute<IEntityModificationService<TEntity, TData>>( this, TargetContext );
			}
			public void Execute( IEntityModificationService<TEntity, TData> service ) {
				service.UpdateEntities( dataSet );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( dataSet );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out dataSet );
			}
		}
		/// <summary>
		/// Deletes ids of one entity type. It merges only with the list's last item, and only if
		/// that is a delete of the same types; no scan takes place.
		/// </summary>
		[Serializable]
		private sealed class EntityDelete<TEntity, TData>: Modification, IEntityDelete, IEntityModification,
			IDataServiceExecutor<IEntityModificationService<TEntity, TData>>
			where TEntity: BusinessEntity where TData: CoreEntityData {
			internal DataContainer<EntityId> idSet = new DataContainer<EntityId>( 0 );
			internal EntityDelete( EntityId id ) { idSet.Items.Add( id ); }
			public EntityDescriptor EntityInfo { get { return EntityDescriptor<TEntity>.Descriptor; } }
			public bool Contains( EntityId id ) { return idSet.Items.Contains( id ); }
			public override ComponentCategory TargetContext { get { return EntityDescriptor<TEntity>.Descriptor.EntityCategory; } }
			internal override void AddTo( ModificationList target ) {
				if ( target.items.Count==0 || !Merge( target.items.GetAtBack() as EntityDelete<TEntity, TData>, this ) ) target.items.Add( this );
			}
			private static bool Merge( EntityDelete<TEntity, TData> target, EntityDelete<TEntity, TData> source ) {
				if ( target==null ) return false;
				target.idSet.Items.AddRange( source.idSet.Items );
				return true;
			}
			public override void Apply( IModificationManager manager ) {
				manager.Execute<IEntityModificationService<TEntity, TData>>( this, TargetContext );
			}
			public void Execute( IEntityModificationService<TEntity, TData> service ) {
				service.DeleteEntities( idSet );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( idSet );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out idSet );
			}
		}
		/// <summary>
		/// Carries a complete id order for one entity type.
		/// </summary>
		private sealed class EntityOrderUpdate<TEntity>: Modification, IDataServiceExecutor<IEntityOrderUpdateService<TEntity>>
			where TEntity: BusinessEntity {
			private DataContainer<EntityId> idSet;
			public EntityOrderUpdate( DataContainer<EntityId> idSet ) { this.idSet = idSet; }
			public override ComponentCategory TargetContext { get { return EntityDescriptor<TEntity>.Descriptor.EntityCategory; } }
			internal override void AddTo( ModificationList target ) {
				// Every earlier order update for the same entity type is removed, wherever it
				// sits, so only the newest order is applied.
				for ( int k = target.items.Count-1; k>=0; k-- ) if ( target.items[k] is EntityOrderUpdate<TEntity> ) target.items.RemoveAt( k );
				target.items.Add( this );
			}
			public override void Apply( IModificationManager manager ) {
				manager.Execute<IEntityOrderUpdateService<TEntity>>( this, TargetContext );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( idSet );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out idSet );
			}
			public void Execute( IEntityOrderUpdateService<TEntity> service ) {
				service.Execute( this.idSet );
			}
		}
		/// <summary>
		/// Creates a library record through the manager in the System category. The creation date
		/// travels with it.
		/// </summary>
		internal sealed class CreateProposalLibrary: Modification {
			private EntityId id;
			private DTO.LibraryData data;
			private DateTime creationDate;
			public CreateProposalLibrary( EntityId id, DateTime creationDate, DTO.LibraryData data ) {
				this.id = id;
				this.creationDate = creationDate;
				this.data = data;
			}
			public override ComponentCategory TargetContext { get { return ComponentCategory.System; } }
			public override void Apply( IModificationManager manager ) {
				manager.CreateProposalLibrary( id, creationDate, data );
			}
			/// <summary>
			/// The DateTime goes through the CoreBinaryWriter cast, and ReadContent reads it back
			/// through the matching CoreBinaryReader cast in the same position.
			/// </summary>
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( id );
				( (CoreBinaryWriter)writer ).Write( creationDate );
				DataUnitSerializer.Write( writer, data );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out id );
				( (CoreBinaryReader)reader ).Read( out creationDate );
				DataUnitSerializer.Read( reader, out data );
			}
		}
		/// <summary>
		/// Passes a proposal id and its ReloTable buffer to the manager, in the Proposal category,
		/// without merging.
		/// </summary>
		internal sealed class UpdateProposalReferences: Modification {
			private EntityId id;
			private DequeBuffer<ReloTable> reloInfo;
			public UpdateProposalReferences( EntityId proposalId, DequeBuffer<ReloTable> reloInfo ) {
				this.id = proposalId;
				this.reloInfo = reloInfo;
			}
			public override ComponentCategory TargetContext { get { return ComponentCategory.Proposal; } }
			public override void Apply( IModificationManager manager ) {
				manager.UpdateProposalReferences( id, reloInfo );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( id );
				DataUnitSerializer.Write( writer, reloInfo );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out id );
				DataUnitSerializer.Read( reader, out reloInfo );
			}
		}
		/// <summary>
		/// Sets or clears the locked state of one proposal id through the manager in the System
		/// category. The flag is serialized after the id.
		/// </summary>
		internal sealed class UpdateProposalLockedState: Modification {
			internal EntityId id;
			private Boolean locked;
			public UpdateProposalLockedState( EntityId id, bool locked ) {
				this.id = id;
				this.locked = locked;
			}
			public override ComponentCategory TargetContext { get { return ComponentCategory.System; } }
			public override void Apply( IModificationManager manager ) {
				manager.UpdateProposalLockedState( id, locked );
			}
			public override void WriteContent( DataUnitWriter writer ) {
				writer.Write( id );
				( (CoreBinaryWriter)writer ).Write( locked );
			}
			public override void ReadContent( DataUnitReader reader ) {
				reader.Read( out id );
				( (CoreBinaryReader)reader ).Read( out locked );
			}
		}
		/// <summary>
		/// Shared by the create, update and delete types: the descriptor of the affected entity
		/// type and a membership test on the ids held.
		/// </summary>
		internal interface IEntityModification {
			EntityDescriptor EntityInfo { get; }
			bool Contains( EntityId id );
		}
	}
}
