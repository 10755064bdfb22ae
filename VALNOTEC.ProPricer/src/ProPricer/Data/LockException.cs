/*
 * Carries the user name, lock type and creation time of a conflicting lock inside an exception.
 * LockConflictInfo writes and reads its three fields through the data unit writer and reader in a
 * fixed order. LockException keeps one such record. When serialized, it stores the record under
 * the key "info" and restores it in its serialization constructor.
 */
using System;
using System.Runtime.Serialization;

using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data
{
	[Serializable]
	public sealed class LockConflictInfo : IDataUnit
	{
		private String userName;

		private LockType lockType;

		private DateTime timeCreated;


		public LockConflictInfo(String userName, LockType lockType, DateTime timeCreated)
		{
			this.userName = userName;
			this.lockType = lockType;
			this.timeCreated = timeCreated;
		}


		public String UserName
		{
			get { return this.userName; }
		}


		public LockType LockType
		{
			get { return this.lockType; }
		}


		public DateTime TimeCreated
		{
			get { return this.timeCreated; }
		}


		void IDataUnit.WriteContent(DataUnitWriter writer)
		{
			// Fields go out as user name, lock type, then creation time. ReadContent must read
			// them back in this same order, or each value lands in the wrong field.
			writer.Write(this.userName);
			DataUnitSerializer.Write(writer, this.lockType);
			writer.Write(this.timeCreated);
		}

		void IDataUnit.ReadContent(DataUnitReader reader)
		{
			reader.Read(out this.userName);
			DataUnitSerializer.Read(reader, out this.lockType);
			reader.Read(out this.timeCreated);
		}
	}


	[Serializable]
	public class LockException : ProPricerException, ISerializable
	{
		private LockConflictInfo info;


		public LockException(LockConflictInfo info)
		{
			this.info = info;
		}


		protected LockException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.info = (LockConflictInfo)info.GetValue("info", typeof(LockConflictInfo));
		}


		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Uses the same key that the serialization constructor reads, so renaming it on only
			// one side breaks deserialization.
			info.AddValue("info", this.info, typeof(LockConflictInfo));
			base.GetObjectData(info, context);
		}


		public LockConflictInfo Info
		{
			get { return this.info; }
		}
	}
}
