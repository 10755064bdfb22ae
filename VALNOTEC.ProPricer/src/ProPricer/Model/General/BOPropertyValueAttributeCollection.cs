using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// Represents a collection of metadata information for a business object value.
	/// </summary>
	public sealed class BOPropertyValueAttributeCollection
	{
		/// <summary>
		/// Default is read-only and shared, so any attempt to set a value on it throws
		/// NotSupportedException instead of changing every user of it.
		/// </summary>
		public static readonly BOPropertyValueAttributeCollection Default = new BOPropertyValueAttributeCollection(true);

		private MapBuffer<object, object> items;
		
		#region Constructors

		internal BOPropertyValueAttributeCollection()
			: this(false)
		{
		}

		internal BOPropertyValueAttributeCollection(bool readOnly)
		{
			items = new MapBuffer<object, object>(0);
			ReadOnly = readOnly;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets whether this collection is read-only.
		/// </summary>
		public bool ReadOnly { get; private set; }

		/// <summary>
		/// Gets/sets whether the value of the attributed property is additive in the scope of its container. In case
		/// B2E persists the value to the database, this attribute determines the value WON'T be written in a cross-calculation
		/// update operation (as indicated by BOPropertyPersistenceInfo.Mode), and the value will instead be summed to the existing
		/// destination row.
		/// </summary>
		public bool Additive
		{
			get
			{
				return this.GetValue(Keys.Additive, false);
			}
			set
			{
				SetValue(Keys.Additive, value);
			}
		}

		#endregion

		#region Methods

		private void EnsureIsEditable()
		{
			if (ReadOnly)
			{
				throw new NotSupportedException();
			}
		}

		private void SetValue<T>(object key, T value)
		{
			EnsureIsEditable();
			items[key] = value;
		}

		/// <summary>
		/// Keys that were never set return the given default, so an empty collection reports
		/// Additive as false. The cast assumes the stored value has the type T that was used when
		/// it was set.
		/// </summary>
		private T GetValue<T>(object key, T defaultValue)
		{
			object value;

			if (!items.TryGetValue(key, out value))
			{
				return defaultValue;
			}

			return (T)value;
		}

		#endregion

		#region Internal Classes

		private static class Keys
		{
            /// <summary>
            /// Object identity is the key, so no other code can build a colliding key for this
            /// slot.
            /// </summary>
            public static readonly object Additive = new object();
        }

        #endregion
    }
}
