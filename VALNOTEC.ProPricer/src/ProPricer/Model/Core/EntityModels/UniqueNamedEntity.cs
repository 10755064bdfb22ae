/*
 * Adds name lookup and a unique-name rule on top of the name index. Find and ValidateUniqueKeyRule
 * both flush pending edits into the indexes first, so they see current names. Matching follows the
 * name index, which ignores case.
 */
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	public abstract class UniqueNamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext> : NamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
			where TParent :
				class ,
				VALNOTEC.ProPricer.Model.General.ICoreObject ,
				VALNOTEC.ProPricer.Data.IIdProvider
			where TCollection :
				UniqueNamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.
					BMCollection
			where TObject :
				UniqueNamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.
					BMObject
			where TData : VALNOTEC.ProPricer.Data.Core.CoreEntityData
			where TDataBuffer : BONameDataBuffer
			where TEditContext : BOEditContext <TDataBuffer>
	{
		internal UniqueNamedEntity ( )
		{}
		
		public abstract class BMCollection : NamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
		{
			internal BMCollection ( )
			{}
			
			/// <summary>
			/// Runs inside an accessible scope. It returns the first item whose name matches, or
			/// null when none matches.
			/// </summary>
			public TObject Find ( string name )
			{
				using ( Workspace.SynchronizationScope access = OpenAccessibleScope ( ) )
				{
					if ( IsEditing ( ) )
					{
						// During an edit, pending name changes are pushed into the index first.
						// Otherwise a renamed item would be missed or found under its old name.
						EditManager.UpdateIndexes ( this ) ;
					}
					foreach ( TObject item in nameIndex.FindAll ( name ) )
					{
						return item ;
					}
					return default ( TObject ) ;
				}
			}
		}
		
		public abstract class BMObject : NamedEntity <TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
		{
			internal BMObject ( )
			{}
			
			/// <summary>
			/// Subclasses can return true to skip the uniqueness check entirely.
			/// </summary>
			protected virtual bool IgnoreUniqueKeyRule ( )
			{
				return false ;
			}
			
			internal override bool ValidateUniqueKeyRule ( VALNOTEC.ProPricer.Model.General.Rules.BOUniqueKeyRule sender , ref BOValidationRuleError errorInfo )
			{
				if ( IgnoreUniqueKeyRule ( ) )
				{
					return true ;
				}
				// The indexes are refreshed before the lookup, so that unsaved renames take part
				// in the check.
				EditManager.UpdateIndexes ( parentCollection ) ;
				foreach ( TObject item in ParentCollection.nameIndex.FindAll ( dataBuffer.Name ) )
				{
					// This object's own entry is skipped. Any other item with the same name
					// records the error and fails the rule.
					if ( item != this )
					{
						sender.SetErrorInfo ( this , ref errorInfo ) ;
						return false ;
					}
				}
				return true ;
			}
		}
	}
}
