/*
 * Links a rate table's parent folder, timescale and standard fields to the entity's data buffer.
 * When a new object is initialized, the standard buffer fields are set and the timescale gets a
 * default. UpdateContent copies a data object into the buffer, and PushContent copies the buffer
 * back to a data object. Both handle the folder and the timescale only when the Master data flag
 * is set, and both finish by calling the base version. UpdateModificationFlags compares the
 * current buffer with the edit context's original buffer to decide whether Master data counts as
 * modified.
 */
using D = VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	partial class RateTable<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
	{
		public abstract partial class BMObject
		{
			#region Properties
			
			public Folder ParentFolder
			{
				get
				{
					// Reads and writes go through the ParentFolderProperty descriptor and do not
					// touch dataBuffer directly.
					return ParentFolderProperty.GetDescriptor().GetValue(this);
				}
			
				set
				{
					ParentFolderProperty.GetDescriptor().SetValue(this, value);
				}
			}
			#endregion
			
			#region Abstracts
			
			public abstract D.FolderCategory ParentFolderType
			{
				get;
			}
			#endregion
			
			#region AccessTag
			
			public AccessTagSet AccessTags
			{
				get
				{
					return CoreGetAccessTags();
				}
			}
			
			public void SetAccessTags(SetBuffer<AccessTag> accessTags)
			{
				CoreSetAccessTags(accessTags);
			}
			
			#endregion
			#region States
			
			#region Initialization
			
			protected override void OnInitializeNew()
			{
				base.OnInitializeNew();
				
				BOStandardDataBuffer.InitializeNew(this.dataBuffer);
	
				// The timescale is assigned after the standard initialization. Subclasses can
				// override GetDefaultTimescale to change the default, which is Month here.
				this.dataBuffer.Timescale = this.GetDefaultTimescale();
			}
			
			protected virtual D.TimeUnit GetDefaultTimescale()
			{
				return D.TimeUnit.Month;
			}
			#endregion
			
			#region Serialization
			
			protected override void UpdateContent(TData source)
			{
				D.Core.StandardEntityData standardSource = source;
				
				BOStandardDataBuffer.UpdateContent(this.dataBuffer, standardSource);
				
				// The folder and timescale are taken from source only when it carries Master data.
				// Otherwise the buffer keeps its earlier values for them.
				if (source.GetDataFlags(D.Core.CoreDataFlags.Master))
				{
					// A null FolderId clears the parent folder. Any other id is resolved through
					// the parent library's folder collection.
					this.dataBuffer.ParentFolder = source.FolderId.HasValue
						? ParentLibrary.Folders.Resolve(source.FolderId.Value)
						: null;
		
					this.dataBuffer.Timescale = source.Timescale;
				}
		
				base.UpdateContent(source);
			}
			
			protected override void PushContent(TData target)
			{
				D.Core.StandardEntityData standardTarget = target;
				
				BOStandardDataBuffer.PushContent(this.dataBuffer, standardTarget);
				
				if (target.GetDataFlags(D.Core.CoreDataFlags.Master))
				{
					// When no parent folder is set, target.FolderId is not written at all, so
					// target keeps whatever value it already held.
					if (this.dataBuffer.ParentFolder != null)
					{
						target.FolderId = this.dataBuffer.ParentFolder.Id;
					}
		
					target.Timescale = this.dataBuffer.Timescale;
				}
		
				base.PushContent(target);
			}
			
			protected virtual bool MasterDataEquals(TDataBuffer x, TDataBuffer y)
			{
				// The default comparison is RateTableDataBuffer.Equals over the two buffers.
				// Subclasses can override it to take their own buffer fields into account.
				return RateTableDataBuffer.Equals(x, y);
			}
			
			protected override void UpdateModificationFlags()
			{
				// The Master flag is set exactly when MasterDataEquals reports a difference
				// between the working buffer and the original one.
				this.editContext.SetModificationFlags(CoreDataFlags.Master, !this.MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
				
				base.UpdateModificationFlags();
			}
			#endregion
			#endregion
		}
	}
}
