/*
 * Exposes a child data group as a collection-valued column of RuntimeGroupData rows. Reading it
 * gives a row's children for that group. Its Group is what DataSource uses to describe the nested
 * list's columns when this descriptor is the last accessor.
 */
using System;
using System.ComponentModel;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class RuntimeGroupPropertyDescriptor : PropertyDescriptor
	{
		public RuntimeGroupPropertyDescriptor(DataGroup group) : base(group.Name, null)
		{
			Group = group;
		}

		public DataGroup Group { get; }

		public override bool IsReadOnly => true;
		public override Type ComponentType => typeof(RuntimeGroupData);
		public override Type PropertyType => typeof(RuntimeGroupDataCollection);

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override object GetValue(object component)
		{
			var data = component as RuntimeGroupData;

			// With no row, an empty collection of the right group is returned, so a binder can
			// still read its shape.
			if (data == null)
				return new RuntimeGroupDataCollection(Group);

			return data.GetChildren(Group);
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Writing replaces the row's child collection through SetChild.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			var data = component as RuntimeGroupData;

			// A component that is not a row is ignored.
			if (data == null)
				return;

			var collection = value as RuntimeGroupDataCollection;

			// A value that is not a RuntimeGroupDataCollection is ignored.
			if (collection == null)
				return;

			data.SetChild(collection);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}
	}
}
