/*
 * Provides the generic base for rate table entities, built on UniqueNamedEntity. Its type
 * constraints make each concrete table tie its collection, object, data, buffer and edit context
 * types together. The nested BMObject exposes Name, Description and Timescale through property
 * descriptors and validates with the rules from its nested Rules class. It also marks its content
 * as changed whenever a child collection changes, and it permits content loading only while its
 * content is locked. Constructors here and in the nested types are internal, so concrete
 * subclasses must be in the same assembly.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using D = VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	public abstract partial class RateTable<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
		: UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
		#region Constraints
		where TParent
			: class
			, ICoreObject
			, IIdProvider
		where TCollection
			: RateTable<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
		where TObject
			: RateTable<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
		where TData
			: RateTableData
		where TDataBuffer
			: RateTableDataBuffer
		where TEditContext
			: BOEditContext<TDataBuffer>
		#endregion
	{
		#region Constructors
		
		internal RateTable()
		{
		}
		#endregion
		
		public abstract class BMCollection
			: UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
			#region Implements
			, IRateTableCollection<TObject>
			#endregion
		{
			internal BMCollection()
			{
			}
		}
	
		[BODescriptorType (typeof (General.RateTable.Descriptor))]
		[BOBaseModelType (typeof (BOBaseModel.Table))]
		public abstract partial class BMObject
			: UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
			#region Implements
			, IRateTable
			, IFolderItem
			, IAccessTagTarget
			#endregion
		{
			internal BMObject()
			{
			}
			
			#region State
			
			#region Rules
			
			protected override BOValidationRule[] GetValidationRules()
			{
				// The rule set comes from Rules, which derives from General.RateTable.Rules.
				return Rules.GetRules();
			}
			#endregion
			
			#region Events
			
			protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
			{
				// Every change in any child collection counts as a content change of the table,
				// whatever the event arguments say.
				this.ContentChanged();
			}
			#endregion
			
			#region Loading
			
			protected sealed override bool CanLoadContentCore()
			{
				// The method is sealed, so loading is allowed exactly when IsContentLocked returns
				// true, and subclasses cannot change that.
				return this.IsContentLocked();
			}
			#endregion
			#endregion
			
			#region Properties
			
			public string Name
			{
				get
				{
					return Properties.NameProperty.GetDescriptor().GetValue(this);
				}
			
				set
				{
					Properties.NameProperty.GetDescriptor().SetValue(this, value);
				}
			}
			
			public string Description
			{
				get
				{
					return Properties.DescriptionProperty.GetDescriptor().GetValue(this);
				}
			
				set
				{
					Properties.DescriptionProperty.GetDescriptor().SetValue(this, value);
				}
			}
			
			public D.TimeUnit Timescale
			{
				get
				{
					return Properties.TimescaleProperty.GetDescriptor().GetValue(this);
				}
			
				// The setter is protected, so outside code can only read the timescale.
				protected set
				{
					Properties.TimescaleProperty.GetDescriptor().SetValue(this, value);
				}
			}
			#endregion
			
			#region Implements
			
			#region ITable
			
			IRateTableCollection<IRateTable> IRateTable.ParentCollection
			{
				get
				{
					// Returns the typed parent collection through the IRateTable view.
					return this.ParentCollection;
				}
			}
			#endregion
			#endregion
			
			#region Internals
			
			internal TimeUnit InternalTimescale
			{
				get
				{
					// Reads the buffer directly and does not go through the descriptor that the
					// public Timescale property uses.
					return this.dataBuffer.Timescale;
				}
			}
			#endregion
			
			#region NestedClasses
			
			internal class DataFlags
				: BusinessEntity.DataFlags
			{
				internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
				/// <summary>
				/// All combines the Master and AccessTags flags.
				/// </summary>
				internal const CoreDataFlags All = CoreDataFlags.Master | Data.Core.CoreDataFlags.AccessTags;
			}
			
			public abstract class Rules
				: General.RateTable.Rules
			{
				internal Rules()
				{
				}
			}
			
			public abstract class Properties
				: General.RateTable.Properties
			{
				internal Properties()
				{
				}
			}
			#endregion
		}
	}
}
