/*
 * Entities in this collection are indexed by name, case-insensitively. Each collection keeps
 * nameIndex in step with its item storage. The index is created when storage is initialized and
 * cleared, trimmed, added to and removed from alongside the base storage. The NameIndexController
 * singleton tells the index how to read an item's key and where to store its handle, which lives
 * in the item's nameIndexHandle. Because the key is read from the data buffer, an object whose
 * name changes must call UpdateIndexes to move its entry.
 */
namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	public abstract class NamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext> : BusinessEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
			where TParent :
				class ,
				VALNOTEC.ProPricer.Model.General.ICoreObject ,
				VALNOTEC.ProPricer.Data.IIdProvider
			where TCollection :
				NamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.
					BMCollection
			where TObject :
				NamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.
					BMObject
			where TData : VALNOTEC.ProPricer.Data.Core.CoreEntityData
			where TDataBuffer : BONameDataBuffer
			where TEditContext : BOEditContext <TDataBuffer>
	{
		internal NamedEntity ( )
		{}
		
		public abstract class BMCollection : BusinessEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
		{
			/// <summary>
			/// Null until CoreInitializeItemStorage runs, so the index exists only after storage is
			/// initialized.
			/// </summary>
			internal BOKeyIndex <string, TObject> nameIndex ;
			
			internal BMCollection ( )
			{}
			
			protected override void CoreInitializeItemStorage ( int capacity )
			{
				base.CoreInitializeItemStorage ( capacity ) ;
				nameIndex = new BOKeyIndex < string , TObject > ( NameIndexController.Instance ) ;
			}
			
			protected override void CoreClearItemStorage ( )
			{
				base.CoreClearItemStorage ( ) ;
				nameIndex.Clear ( ) ;
			}
			
			protected override void CoreDisposeItemStorage ( )
			{
				base.CoreDisposeItemStorage ( ) ;
				// On dispose the index is trimmed to zero, not just cleared, after the base
				// storage has been released.
				nameIndex.TrimToZero ( ) ;
			}
			
			protected override void CoreAddItem ( TObject item )
			{
				base.CoreAddItem ( item ) ;
				// Each item is indexed after the base stores it. On removal the base goes first as
				// well.
				nameIndex.Add ( item ) ;
			}
			
			protected override void CoreRemoveItem ( TObject item )
			{
				base.CoreRemoveItem ( item ) ;
				nameIndex.Remove ( item ) ;
			}
			
			private sealed class NameIndexController : IBOKeyIndexController <string, TObject>
			{
				public static readonly NameIndexController Instance = new NameIndexController ( ) ;
				
				private NameIndexController ( )
				{}
				
				private static System.Collections.Generic.IEqualityComparer < string > KeyComparer
				{
					get
					{
						// Ordinal, case-insensitive matching, so "Cost" and "COST" share one key.
						return System.StringComparer.OrdinalIgnoreCase ;
					}
				}
				
				public BOKeyIndex < string , TObject >.Handle GetHandle ( TObject item )
				{
					return item.nameIndexHandle ;
				}
				
				public void SetHandle ( TObject item , BOKeyIndex < string , TObject >.Handle value )
				{
					item.nameIndexHandle = value ;
				}
				
				public string GetKey ( TObject item )
				{
					// An item without a data buffer has a null key. GetHashCode maps that key to
					// 0.
					if ( item.DataBuffer == null )
					{
						return null ;
					}
					return item.DataBuffer.Name ;
				}
				
				public int GetHashCode ( string key )
				{
					if ( key == null )
					{
						return 0 ;
					}
					return KeyComparer.GetHashCode ( key ) ;
				}
				
				public bool Equals ( string x , string y )
				{
					return KeyComparer.Equals ( x , y ) ;
				}
			}
		}
		
		public abstract class BMObject : BusinessEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
		{
			internal BOKeyIndex < string , TObject >.Handle nameIndexHandle ;
			
			internal BMObject ( )
			{}
			
			internal override void UpdateIndexes ( )
			{
				base.UpdateIndexes ( ) ;
				// After the base indexes are refreshed, the item is re-keyed under its current
				// name. A renamed item is otherwise still found under its old name.
				ParentCollection.nameIndex.Update ( ( TObject ) this ) ;
			}
		}
	}
}
