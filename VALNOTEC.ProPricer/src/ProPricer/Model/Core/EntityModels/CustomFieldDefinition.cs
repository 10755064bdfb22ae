/*
 * Custom field definitions are kept in a Library, with names that are unique per collection. The
 * collection holds at most 20 definitions and keeps their order. Each definition reads and writes
 * its settings through property descriptors backed by its data buffer. It also keeps ValueBuffer,
 * a per-owner map of field values that GetValue and SetValue maintain. GetMinLength and
 * GetMinPrecision scan the values of active owners and, for a persisted definition whose type is
 * unchanged, also ask the server. Changing the data type is refused while a List-type definition
 * still has standard values, and a persisted definition must also pass EnsureIsNotUsed.
 */
using System.Linq ;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	public abstract class CustomFieldDefinition <TCollection, TObject> : UniqueNamedEntity <Library, TCollection, TObject, VALNOTEC.ProPricer.Data.Core.DTO.CustomFieldDefinitionData, VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer, BOEditContext <VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer>>
			where TCollection :
				CustomFieldDefinition <TCollection, TObject>.
					BMCollection
			where TObject :
				CustomFieldDefinition <TCollection, TObject>.
					BMObject
	{
		/// <summary>
		/// Taken from the entity descriptor of the concrete TObject, so each subclass reports its
		/// own custom field type. The collection's Type, the object's Type and the server command
		/// in GetMinLengthOrPrecision all read it.
		/// </summary>
		private static VALNOTEC.ProPricer.Data.CustomFieldType EntityType
		{
			get
			{
				return VALNOTEC.ProPricer.Model.General.CustomFieldDefinitionEntityDescriptor <TObject>.EntityType ;
			}
		}
		
		protected CustomFieldDefinition ( )
		{}
		
		public abstract class BMCollection : UniqueNamedEntity <Library, TCollection, TObject, VALNOTEC.ProPricer.Data.Core.DTO.CustomFieldDefinitionData, VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer, BOEditContext <VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer>>.BMCollection , ICoreCustomFieldDefinitionCollection <TObject>
		{
			/// <summary>
			/// Returns the base collection's item at index, typed as TObject.
			/// </summary>
			public TObject this [ int index ]
			{
				get
				{
					return base [ index ] ;
				}
			}
			
			/// <summary>
			/// The base checks run first. After that, a collection that already holds 20
			/// definitions refuses the add with a BCException, whose message carries the limit and
			/// the entity's default description.
			/// </summary>
			internal override void EnsureCanAdd ( object state )
			{
				base.EnsureCanAdd ( state ) ;
				if ( items.Count == 20 )
				{
					throw new VALNOTEC.ProPricer.Model.General.BCException ( this , VALNOTEC.ProPricer.General.ExceptionMessage.Format ( BOExceptionMessage.MaxItemsLimit.Value , 20 , BusinessEntity <Library, TCollection, TObject, VALNOTEC.ProPricer.Data.Core.DTO.CustomFieldDefinitionData, VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer, BOEditContext <VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer>>.BMObject.GetDescriptor ( ).DefaultDescription.Value ) ) ;
				}
			}
			
			/// <summary>
			/// Sealed, so no subclass can turn ordering off. Position depends on this, because it
			/// reports the item's index.
			/// </summary>
			protected sealed override bool KeepItemOrder ( )
			{
				return true ;
			}
			
			VALNOTEC.ProPricer.Data.CustomFieldType VALNOTEC.ProPricer.Model.General.ICustomFieldDefinitionComponent.Type
			{
				get
				{
					return CustomFieldDefinition <TCollection, TObject>.EntityType ;
				}
			}
			
			System.Collections.Generic.IEnumerable < TObject > ICoreCustomFieldDefinitionCollection < TObject >.GetInternalIterator ( )
			{
				// Internal iteration goes through CoreEnumerable.GetUnsafeIterator instead of the
				// collection's public enumeration.
				return VALNOTEC.ProPricer.Model.General.CoreEnumerable.GetUnsafeIterator < TObject > ( this ) ;
			}
			
			TObject ICoreCustomFieldDefinitionCollection < TObject >.Resolve ( VALNOTEC.ProPricer.Data.EntityId id )
			{
				// Forwards to the inherited Resolve, which looks the definition up by its
				// EntityId.
				return Resolve ( id ) ;
			}
			
			protected BMCollection ( )
			{}
		}
		
		[ BOBaseModelType ( typeof ( BOBaseModel.List ) ) ]
		[ BODescriptorType ( typeof ( VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Descriptor ) ) ]
		public abstract class BMObject : UniqueNamedEntity <Library, TCollection, TObject, VALNOTEC.ProPricer.Data.Core.DTO.CustomFieldDefinitionData, VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer, BOEditContext <VALNOTEC.ProPricer.Model.Core.DataBuffers.CustomFieldDefinitionDataBuffer>>.BMObject , ICoreCustomFieldDefinition
		{
			/// <summary>
			/// Maps each owning data buffer to that owner's value for this field. An owner has an
			/// entry only while its value is non-null, because SetValue removes the entry when the
			/// value becomes null.
			/// </summary>
			private VALNOTEC.Core.Collections.Map <BODataBuffer, VALNOTEC.ProPricer.Model.General.CustomFieldValue> ValueBuffer = new VALNOTEC.Core.Collections.Map < BODataBuffer , VALNOTEC.ProPricer.Model.General.CustomFieldValue > ( 0 ) ;
			
			/// <summary>
			/// Supplied by subclasses. The ValueList properties, GetMinLength and
			/// EnsureCanChangeDataType all use it.
			/// </summary>
			internal abstract ICoreCustomFieldStandardValueList < ICoreCustomFieldStandardValue > GetValueList ( ) ;
			
			protected sealed override void OnInitializeNew ( )
			{
				base.OnInitializeNew ( ) ;
				// Defaults are applied after base initialization, so they are not overwritten by
				// it.
				dataBuffer.InitializeDefaults ( ) ;
			}
			
			protected sealed override void UpdateContent ( VALNOTEC.ProPricer.Data.Core.DTO.CustomFieldDefinitionData source )
			{
				// Copying from the DTO into the object is handed entirely to the data buffer.
				// PushContent below does the same in the other direction.
				dataBuffer.UpdateContent ( source ) ;
			}
			
			protected sealed override void PushContent ( VALNOTEC.ProPricer.Data.Core.DTO.CustomFieldDefinitionData target )
			{
				dataBuffer.PushContent ( target ) ;
			}
			
			protected override void UpdateModificationFlags ( )
			{
				// Two flags are kept apart. Master marks changed master data, and Master1 marks a
				// changed default value, each measured against the edit context's original buffer.
				editContext.SetModificationFlags ( VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master , ! dataBuffer.MasterDataEquals ( editContext.OriginalDataBuffer ) ) ;
				editContext.SetModificationFlags ( VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master1 , ! dataBuffer.DefaultValueEquals ( editContext.OriginalDataBuffer ) ) ;
			}
			
			protected override VALNOTEC.ProPricer.Model.General.BOValidationRule [ ] GetValidationRules ( )
			{
				return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Rules.GetRules ( ) ;
			}
			
			public string Name
			{
				get
				{
					// Every public property below goes through its descriptor in
					// CustomFieldDefinition.Properties, not through a field of this class.
					return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.NameProperty.GetDescriptor ( ).GetValue ( this ) ;
				}
				set
				{
					VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.NameProperty.GetDescriptor ( ).SetValue ( this , value ) ;
				}
			}
			
			public VALNOTEC.ProPricer.Data.CustomFieldDataType DataType
			{
				get
				{
					return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.DataTypeProperty.GetDescriptor ( ).GetValue ( this ) ;
				}
				set
				{
					VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.DataTypeProperty.GetDescriptor ( ).SetValue ( this , value ) ;
				}
			}
			
			public byte MaxLength
			{
				get
				{
					return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.MaxLengthProperty.GetDescriptor ( ).GetValue ( this ) ;
				}
				set
				{
					VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.MaxLengthProperty.GetDescriptor ( ).SetValue ( this , value ) ;
				}
			}
			
			public byte Decimals
			{
				get
				{
					return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.DecimalsProperty.GetDescriptor ( ).GetValue ( this ) ;
				}
				set
				{
					VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.DecimalsProperty.GetDescriptor ( ).SetValue ( this , value ) ;
				}
			}
			
			public bool AddToList
			{
				get
				{
					return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.AddToListProperty.GetDescriptor ( ).GetValue ( this ) ;
				}
				set
				{
					VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.AddToListProperty.GetDescriptor ( ).SetValue ( this , value ) ;
				}
			}
			
			public bool PromptToAdd
			{
				get
				{
					return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.PromptToAddProperty.GetDescriptor ( ).GetValue ( this ) ;
				}
				set
				{
					VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.PromptToAddProperty.GetDescriptor ( ).SetValue ( this , value ) ;
				}
			}
			
			public VALNOTEC.ProPricer.Model.General.ICustomFieldStandardValue DefaultValue
			{
				get
				{
					return VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.DefaultValueProperty.GetDescriptor ( ).GetValue ( this ) ;
				}
				set
				{
					VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.DefaultValueProperty.GetDescriptor ( ).SetValue ( this , value ) ;
				}
			}
			
			public int Position
			{
				get
				{
					// The index is read inside a synchronization scope, after EnsureIsAccessible.
					// Because the collection keeps item order, the index is the definition's place
					// in that order.
					using ( Workspace.SynchronizationScope access = Extensions.OpenSynchronizationScope ( this ) )
					{
						EnsureIsAccessible ( ) ;
						return index ;
					}
				}
			}
			
			VALNOTEC.ProPricer.Data.CustomFieldType VALNOTEC.ProPricer.Model.General.ICustomFieldDefinitionComponent.Type
			{
				get
				{
					return CustomFieldDefinition <TCollection, TObject>.EntityType ;
				}
			}
			
			VALNOTEC.ProPricer.Model.General.ICustomFieldDefinitionCollection < VALNOTEC.ProPricer.Model.General.ICustomFieldDefinition > VALNOTEC.ProPricer.Model.General.ICustomFieldDefinition.ParentCollection
			{
				get
				{
					// An explicit cast, which throws if parentCollection does not implement this
					// interface.
					return ( VALNOTEC.ProPricer.Model.General.ICustomFieldDefinitionCollection < VALNOTEC.ProPricer.Model.General.ICustomFieldDefinition > )parentCollection ;
				}
			}
			
			VALNOTEC.ProPricer.Model.General.ICustomFieldStandardValueList < VALNOTEC.ProPricer.Model.General.ICustomFieldStandardValue > VALNOTEC.ProPricer.Model.General.ICustomFieldDefinition.ValueList
			{
				get
				{
					// Both ValueList views return the same list from GetValueList.
					return GetValueList ( ) ;
				}
			}
			
			ICoreCustomFieldStandardValueList < ICoreCustomFieldStandardValue > ICoreCustomFieldDefinition.ValueList
			{
				get
				{
					return GetValueList ( ) ;
				}
			}
			
			System.Nullable < VALNOTEC.ProPricer.Model.General.CustomFieldValue > ICoreCustomFieldDefinition.GetValue ( BODataBuffer owner )
			{
				// Both explicit interface members forward to the private GetValue and SetValue
				// below.
				return GetValue ( owner ) ;
			}
			
			void ICoreCustomFieldDefinition.SetValue ( BODataBuffer owner , System.Nullable < VALNOTEC.ProPricer.Model.General.CustomFieldValue > value )
			{
				SetValue ( owner , value ) ;
			}
			
			VALNOTEC.Core.Collections.Map < BODataBuffer , VALNOTEC.ProPricer.Model.General.CustomFieldValue > ICoreCustomFieldDefinition.ValueBuffer
			{
				get
				{
					return ValueBuffer ;
				}
			}
			
			void ICoreCustomFieldDefinition.EnsureCanChangeDataType ( VALNOTEC.ProPricer.Data.CustomFieldDataType value )
			{
				// The test is on the current type, not the new one. While the current type is List
				// and any standard values exist, every change of type is refused, and value
				// appears only in the exception.
				if ( dataBuffer.DataType == VALNOTEC.ProPricer.Data.CustomFieldDataType.List )
				{
					if ( GetValueList ( ).Count != 0 )
					{
						throw VALNOTEC.ProPricer.Model.General.BOPropertyExceptions.InvalidValue ( this , VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties.DataTypeProperty.GetDescriptor ( ) , value , (string) BOPropertyExceptionMessage.InvalidValue_CannotChangeValueListDataType , false ) ;
					}
				}
				// This check is independent of the list check, so a persisted definition must also
				// pass EnsureIsNotUsed.
				if ( IsPersistent ( ) )
				{
					EnsureIsNotUsed ( ) ;
				}
			}
			
			byte ICoreCustomFieldDefinition.GetMinLength ( )
			{
				// The result starts at 1, so an empty scan still yields a length of 1.
				var minLength = ( byte ) 1 ;
				if ( dataBuffer.DataType == VALNOTEC.ProPricer.Data.CustomFieldDataType.Text )
				{
					// For Text fields, the longest text among the active owners' values is taken.
					// For example, "ab" and "abcde" give 5.
					foreach ( VALNOTEC.ProPricer.Model.General.CustomFieldValue i in GetUsedBufferValues ( ) )
					{
						var length = ( byte ) i.Text.Length ;
						if ( minLength < length )
						{
							// 0xFF is the largest byte value, so nothing can raise it further. The
							// method returns at once and skips the server query.
							if ( ( minLength = length ) >= 0xFF )
							{
								return (byte)minLength ;
							}
						}
					}
					// For a persisted definition whose type is unchanged, the server's answer
					// is combined with the locally computed length and the larger one is used.
					byte ? lengthOrPrecision = GetMinLengthOrPrecision ( ) ;
					// The result is the larger of the server's answer and the local scan. For
					// example, a local 5 and a server 7 give 7, and a null answer keeps 5.
					return (byte)(lengthOrPrecision != null && lengthOrPrecision .GetValueOrDefault ( ) > minLength ? lengthOrPrecision .GetValueOrDefault ( ) : minLength) ;
				}
				// Every other type measures the longest standard value in the value list. The
				// server is not consulted here.
				foreach ( ICoreCustomFieldStandardValue i in VALNOTEC.ProPricer.Model.General.Extensions.ItemsCore < ICoreCustomFieldStandardValue > ( GetValueList ( ) ) )
				{
					var length = ( byte ) ( ( VALNOTEC.ProPricer.Model.General.ICustomFieldStandardValue )i ).Value.Length ;
					if ( minLength < length )
					{
						if ( ( minLength = length ) >= 0xFF )
						{
							break ;
						}
					}
				}
				return minLength ;
			}
			
			byte ICoreCustomFieldDefinition.GetMinPrecision ( )
			{
				// The result starts at 0, so if no owner has a value the local result is 0.
				var minPrecision = ( byte ) 0 ;
				foreach ( VALNOTEC.ProPricer.Model.General.CustomFieldValue i in GetUsedBufferValues ( ) )
				{
					System.Nullable < double > value = i.Number ;
					var precision = ( byte ) VALNOTEC.Core.MathUtils.GetPrecision ( ( decimal ) value.Value ) ;
					if ( minPrecision < precision )
					{
						// When the scan reaches 6 it stops and returns without asking the server.
						if ( ( minPrecision = precision ) >= 6 )
						{
							return (byte)minPrecision ;
						}
					}
				}
				// As with length, the larger of the server's result and the local scan is
				// returned.
				byte ? lengthOrPrecision = GetMinLengthOrPrecision ( ) ;
				return (byte)(lengthOrPrecision != null && lengthOrPrecision .GetValueOrDefault ( ) > minPrecision ? lengthOrPrecision .GetValueOrDefault ( ) : minPrecision) ;
			}
			
			private byte ? GetMinLengthOrPrecision ( )
			{
				// The server is asked only when the definition is persisted and its data type
				// still matches the original buffer. Otherwise the stored values may belong to
				// another type, and null is returned.
				if ( !( IsPersistent ( ) && dataBuffer.DataType == editContext.OriginalDataBuffer.DataType ) )
				{
					return new byte? ( ) ;
				}
				var command = new VALNOTEC.ProPricer.Data.Core.ServerCommand.GetCustomFieldMinLengthOrPrecision ( )
				{
					FieldType = CustomFieldDefinition <TCollection, TObject>.EntityType ,
					Id = Id
				} ;
				DataManager.ExecuteServerCommand ( command ) ;
				var result = command.Result ;
				// A null server result becomes null, so callers fall back on the local scan.
				if ( result == null )
				{
					return new byte? ( ) ;
				}
				return ( byte ) result.GetValueOrDefault ( ) ;
			}
			
			private VALNOTEC.ProPricer.Model.General.CustomFieldValue ? GetValue ( BODataBuffer owner )
			{
				VALNOTEC.ProPricer.Model.General.CustomFieldValue value ;
				// An owner with no entry reads as null, not as a default CustomFieldValue.
				if ( ValueBuffer.TryGetValue ( owner , out value ) )
				{
					return value ;
				}
				return new VALNOTEC.ProPricer.Model.General.CustomFieldValue? ( ) ;
			}
			
			private void SetValue ( BODataBuffer owner , VALNOTEC.ProPricer.Model.General.CustomFieldValue ? value )
			{
				var index = ValueBuffer.IndexOfKey ( owner ) ;
				var oldValue = index < 0 ? new VALNOTEC.ProPricer.Model.General.CustomFieldValue? ( ) : ValueBuffer.GetAt ( index ).Value ;
				// Setting an equal value does nothing, so reference bookkeeping and map changes
				// happen only on a real change.
				if ( oldValue != value )
				{
					VALNOTEC.ProPricer.Model.General.ICustomFieldStandardValue oldReference = oldValue != null ? oldValue.Value.StandardValue : null ;
					VALNOTEC.ProPricer.Model.General.ICustomFieldStandardValue newReference = value != null ? value.Value.StandardValue : null ;
					// The owner's reference to a standard value moves from the old value's
					// StandardValue to the new one's. Either side may be null when there is no
					// value.
					owner.SetReferenceField ( ref  oldReference , newReference ) ;
					// Null can only arrive here if an entry existed, because null-to-null returns
					// at the equality check. So index is valid for RemoveAt.
					if ( value == null )
					{
						ValueBuffer.RemoveAt ( index ) ;
						return ;
					}
					// An existing entry is replaced in place. Otherwise a new entry is added for
					// the owner.
					if ( index >= 0 )
					{
						ValueBuffer.SetValueAt ( index , value != null ? value .Value : default ( VALNOTEC.ProPricer.Model.General.CustomFieldValue ) ) ;
						return ;
					}
					ValueBuffer.Add ( owner , value != null ? value .Value : default ( VALNOTEC.ProPricer.Model.General.CustomFieldValue ) ) ;
				}
			}
			
			private System.Collections.Generic.IEnumerable < VALNOTEC.ProPricer.Model.General.CustomFieldValue > GetUsedBufferValues ( )
			{
				// Only owners whose IsActive is true count. The sequence is lazy, so it reads
				// ValueBuffer each time it is enumerated.
				return ValueBuffer.Where ( item => item.Key.IsActive ).Select ( item => item.Value ) ;
			}
			
			protected BMObject ( )
			{}
			
			/// <summary>
			/// DataFlags, Descriptor, Rules and Properties bind the shared CustomFieldDefinition
			/// helpers to this generic object type.
			/// </summary>
			internal abstract class DataFlags : VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.DataFlags
			{
				protected DataFlags ( )
				{}
			}
			
			public class Descriptor : VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Descriptor
			{
				public Descriptor ( )
				{}
			}
			
			public abstract class Rules : VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Rules
			{
				protected Rules ( )
				{}
			}
			
			public sealed class Properties : VALNOTEC.ProPricer.Model.General.CustomFieldDefinition.Properties
			{
				/// <summary>
				/// The private constructor means Properties is never instantiated here.
				/// </summary>
				private Properties ( )
				{}
			}
		}
	}
}
