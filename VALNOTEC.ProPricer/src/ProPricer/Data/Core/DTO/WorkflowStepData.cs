/*
 * Describes one workflow step: its type, position and three switches, plus role and notification
 * lists. After the base content, the master fields, Roles and Notifications follow in that order.
 * Each section is gated by its own dataFlags bit (Master, Detail1, Detail2).
 */
using System;

using VALNOTEC.Core.IO;

using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class WorkflowStepData : StandardEntityData
	{
		#region Public type supporting service operations

		#region Nested type: Role

		[Serializable]
		public class Role : IDataUnit
		{
			internal EntityId RoleId;

			#region IDataUnit Members

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write( RoleId );
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read( out RoleId );
			}

			#endregion
		}

		#endregion

		#region Nested type: Notification

		/// <summary>
		/// Pairs a role id with an address-bar type; the enum goes through DataUnitSerializer after
		/// the id.
		/// </summary>
		[Serializable]
		public class Notification : IDataUnit
		{
			internal EntityId RoleId;

			internal NotificationAddressBarType AddressBarType;

			#region IDataUnit Members

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write( RoleId );
				DataUnitSerializer.Write( writer, AddressBarType );
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read( out RoleId );
				DataUnitSerializer.Read( reader, out AddressBarType );
			}

			#endregion
		}

		#endregion

		#endregion

		// CoreDataFlags.Detail1
		[DataFlags( CoreDataFlags.Detail1 )]
		internal DataContainer<Role> Roles;
		/// <summary>
		/// Tied to Detail2, the flag that gates this container in both methods, as Roles is tied to
		/// Detail1.
		/// </summary>
		[DataFlags( CoreDataFlags.Detail2 )]
		internal DataContainer<Notification> Notifications;

		internal WorkflowStepType Type;
		/// <summary>
		/// Marked AutoNumber and scoped to Read, yet it is still serialized with the master fields.
		/// </summary>
		[AutoNumber]
		[DataScope( DataScope.Read )]
		internal Int32 Position;
		internal Boolean Notify;
		internal Boolean AutoLock;
		internal Boolean RequireSignature;

		internal WorkflowStepData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );

			if (dataFlags[CoreDataFlags.Master])
			{
				DataUnitSerializer.Write( writer, Type );
				writer.Write( Position );
				writer.Write( Notify );
				writer.Write( AutoLock );
				writer.Write( RequireSignature );
			}

			// With Master and Detail2 set but Detail1 clear, the output holds the base content,
			// the five master values, then Notifications; Roles is skipped.
			if (dataFlags[CoreDataFlags.Detail1])
			{
				writer.Write( Roles );
			}

			if (dataFlags[CoreDataFlags.Detail2])
			{
				writer.Write( Notifications );
			}
		}

		/// <summary>
		/// Must follow WriteContent's order and flags. A section that is skipped leaves its fields
		/// unchanged.
		/// </summary>
		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(  reader );

			if (dataFlags[CoreDataFlags.Master])
			{
				DataUnitSerializer.Read( reader, out Type );
				reader.Read( out Position );
				reader.Read( out Notify );
				reader.Read( out AutoLock );
				reader.Read( out RequireSignature );
			}

			if (dataFlags[CoreDataFlags.Detail1])
			{
				reader.Read( out Roles );
			}

			if (dataFlags[CoreDataFlags.Detail2])
			{
				reader.Read( out Notifications );
			}
		}

		#endregion
	}
}
