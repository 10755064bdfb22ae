using System;

using VALNOTEC.Core;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// Wraps a Guid; the default value is Null and equals the all-default Guid.
	/// </summary>
	[Serializable]
	public struct EntityId : IEquatable<EntityId>, IComparable<EntityId>, Data.Core.IDataUnit
	{
		private Guid value;

		/// <summary>Null 상수.</summary>
		public static readonly EntityId Null = default(EntityId);


		public EntityId(Guid value)
		{
			this.value = value;
		}

		/// <summary>
		/// The array is handed to the Guid constructor, which requires exactly 16 bytes.
		/// </summary>
		public EntityId(byte[] data)
		{
			this.value = new Guid(data);
		}


		/// <summary>Id의 GUID 값.</summary>
		public Guid Value
		{
			get { return this.value; }
		}


		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}


		public override bool Equals(Object obj)
		{
			return obj is EntityId && this.value.Equals(((EntityId)obj).value);
		}


		public override String ToString()
		{
			return this.value.ToString();
		}


		/// <summary>GUID 값의 16 바이트 배열을 반환한다.</summary>
		/// <returns>GUID 값의 바이트 배열.</returns>
		public byte[] ToByteArray()
		{
			return this.value.ToByteArray();
		}


		/// <summary>현재 인스턴스의 id값을 비교한다.</summary>
		/// <param name="other">비교할 id</param>
		/// <returns>비교 결과</returns>
		public int CompareTo(EntityId other)
		{
			return this.value.CompareTo(other.value);
		}


		/// <summary>지정된 객체가 id 값과 동일한지 여부를 나타내는 값을 반환한다.</summary>
		/// <param name="other">비교할 id.</param>
		/// <returns>해당되는 경우 true, 그렇지 않으면 false</returns>
		public bool Equals(EntityId other)
		{
			return this.value.Equals(other.value);
		}


		public static implicit operator Guid(EntityId value)
		{
			return value.value;
		}

		/// <summary>
		/// Guid converts implicitly but a byte array only explicitly, because the array constructor
		/// can throw on a wrong length.
		/// </summary>
		public static implicit operator EntityId(Guid value)
		{
			return new EntityId(value);
		}

		public static implicit operator byte[](EntityId value)
		{
			return value.ToByteArray();
		}

		public static explicit operator EntityId(byte[] value)
		{
			return new Data.EntityId(value);
		}


		public static bool operator ==(EntityId x, EntityId y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(EntityId x, EntityId y)
		{
			return !x.Equals(y);
		}


		/// <summary>새로운 ProPricer 원격 개체 id를 생성한다.</summary>
		/// <returns>ProPricer 원격 객체 id</returns>
		public static EntityId NewId()
		{
			// Uses sequential Guids so new ids sort roughly in creation order, matching CompareTo.
			return new EntityId(GuidGenerator.NewSequentialGuid());
		}


		/// <summary>
		/// Writes through the EntityId overload; ReadContent must read back the same shape into the
		/// Guid field.
		/// </summary>
		void Data.Core.IDataUnit.WriteContent(Data.Core.DataUnitWriter writer)
		{
			writer.Write((EntityId)this.value);
		}

		void Data.Core.IDataUnit.ReadContent(Data.Core.DataUnitReader reader)
		{
			// The read fills the field in place, which is why value is not readonly.
			reader.Read(out this.value);
		}
	}
}
