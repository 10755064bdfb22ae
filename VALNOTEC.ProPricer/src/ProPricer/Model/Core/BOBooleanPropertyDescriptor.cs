using System;

using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BOBooleanPropertyDescriptor<TObject> : BOValueTypePropertyDescriptor<TObject, bool>
		where TObject : IBOComponent {
		#region Initialization

		internal BOBooleanPropertyDescriptor(BOPropertyId id) : base(id) {
		}

		#endregion

		#region Protected Members

		/// <summary>
		/// Booleans are always required and sealed, so false and true are the only storable states.
		/// </summary>
		protected sealed override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) {
			return true;
		}

		protected sealed override bool CoreIsRequired(TObject component) {
			return base.CoreIsRequired(component);
		}

		/// <summary>
		/// 	<inheritdoc cref="BOValueTypePropertyDescriptor{TObject, TValue}.CoreGetEmptySubstitute"/>
		/// </summary>
		/// <remarks>
		/// 	<para>The Boolean property doesn't support the customization of the empty substitute.</para>
		/// </remarks>
		protected sealed override Nullable<bool> CoreGetEmptySubstitute() {
			return null;
		}

		#endregion
	}
}
