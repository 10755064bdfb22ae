/*
 * Buffers the editable state of a resource field definition and copies it to and from its transfer
 * object. UpdateContent and PushContent copy each field group only when the DTO carries the
 * matching flag: Master covers name, data type, length, decimals and options, and Master1 covers
 * the default value. The equality helpers follow the same split. The option booleans read and
 * write single bits of Options.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;


namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ResourceFieldDefinitionDataBuffer : BONameDataBuffer
	{
		private ResourceFieldDefinitionDataBuffer() { }

		internal ResourceFieldDataType DataType;
		internal byte? MaxLength, Decimals;
		internal ValueListOption Options;
		internal IResourceFieldStandardValue DefaultValue;

		/// <summary>
		/// A new definition starts as 50-character text with no decimals and no default value, and
		/// both list options are switched on.
		/// </summary>
		internal static void InitializeNew( ResourceFieldDefinitionDataBuffer dataBuffer )
		{
			dataBuffer.Name = string.Empty;
			dataBuffer.DataType = ResourceFieldDataType.Text;
			dataBuffer.MaxLength = 50;
			dataBuffer.Decimals = null;
			dataBuffer.Options = ValueListOption.AddToList | ValueListOption.PromptToAdd;
			dataBuffer.DefaultValue = null;
		}

		internal void UpdateContent( ResourceFieldDefinitionData source )
		{
			if ( source.GetDataFlags( CoreDataFlags.Master ) )
			{
				this.Name = (string)source.Name;
				this.DataType = source.DataType;
				this.MaxLength = source.MaxLength;
				this.Decimals = source.Decimals;
				this.Options = source.Options;
			}
			// The DTO holds only the default value's id, so the id is turned back into an object
			// through the owner's collection; a null id clears the default.
			if ( source.GetDataFlags( CoreDataFlags.Master1 ) )
				this.DefaultValue = source.DefaultValueId.HasValue ? ResolveValue( source.DefaultValueId.Value ) : null;
		}
		/// <summary>
		/// Requires Owner.ParentCollection to implement IResourceFieldValueManager; otherwise the
		/// cast throws InvalidCastException.
		/// </summary>
		private IResourceFieldStandardValue ResolveValue( EntityId id ) => ((IResourceFieldValueManager)Owner.ParentCollection).ResolveValue( id );
		internal void PushContent( ResourceFieldDefinitionData target )
		{
			if ( target.GetDataFlags( CoreDataFlags.Master ) )
			{
				target.Name = (Text)Name;
				target.DataType = DataType;
				target.MaxLength = MaxLength;
				target.Decimals = Decimals;
				target.Options = Options;
			}
			// When there is no default value, DefaultValueId is cleared on the target.
			if ( target.GetDataFlags( CoreDataFlags.Master1 ) )
				target.DefaultValueId = DefaultValue != null ? DefaultValue.SafeGetId() : (EntityId?)null;
		}

		/// <summary>
		/// Covers exactly the fields copied under the Master flag, so it matches what UpdateContent
		/// and PushContent move as one group.
		/// </summary>
		internal bool MasterDataEquals( ResourceFieldDefinitionDataBuffer other ) =>
			this.Name == other.Name &&
			this.DataType == other.DataType &&
			this.MaxLength == other.MaxLength &&
			this.Decimals == other.Decimals &&
			this.Options == other.Options;
		/// <summary>
		/// Compares the default values as references, because == on an interface type is reference
		/// equality.
		/// </summary>
		internal bool DefaultValueEquals( ResourceFieldDefinitionDataBuffer other ) => this.DefaultValue == other.DefaultValue;
		internal bool DataEquals( ResourceFieldDefinitionDataBuffer other ) => this.MasterDataEquals( other ) && this.DefaultValueEquals( other );

		internal bool AddToList
		{
			get { return GetOption( ValueListOption.AddToList ); }
			set { SetOption( ValueListOption.AddToList, value ); }
		}
		/// <summary>
		/// Adding to the list needs both the stored flag and approval from the owning definition's
		/// AllowAddToList.
		/// </summary>
		internal bool ActualAddToList => AddToList && ((ICoreResourceFieldDefinition)Owner).AllowAddToList();
		internal bool PromptToAdd
		{
			get { return GetOption( ValueListOption.PromptToAdd ); }
			set { SetOption( ValueListOption.PromptToAdd, value ); }
		}

		private bool GetOption( ValueListOption flag ) => (this.Options & flag) != 0;
		/// <summary>
		/// Setting ORs the flag in, and clearing ANDs with its complement. For example, with both
		/// options set, clearing AddToList leaves PromptToAdd set.
		/// </summary>
		private void SetOption( ValueListOption flag, bool value )
		{
			if ( value )
				this.Options |= flag;
			else
				this.Options = (ValueListOption)((byte)this.Options & ~(byte)flag);
		}
	}
}
