/*
 * Holds the proposal's DOE form 4620 settings. It seeds the line-item field and line-item values
 * from the workspace report defaults, remapping them into the proposal's library when the defaults
 * come from another library. A field is matched by name and data type, and each value by its
 * numeric or text value, with unmatched values skipped. The same references are later handed to
 * the library reference resolver.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model {
	public sealed class ProposalDOEForm4620Info : DOEForm4620Info<Proposal, ProposalDOEForm4620Info>, ILibraryReferenceContainer {
		#region Constructors

		internal ProposalDOEForm4620Info() {}

		#endregion

		#region Object Management

		/// <summary>
		/// Applies the defaults inside an edit; any failure cancels the edit and rethrows, so a
		/// partial default set is never committed.
		/// </summary>
		internal void InitializeDefaults() {
			BeginEdit();
			try {
				ApplyDefaults();
				EndEdit();
			}
			catch {
				CancelEdit();
				throw;
			}
		}

		protected override void ApplyDefaults() {
			base.ApplyDefaults();

			DefaultDOEForm4620Info defaultInfo = this.GetWorkspace().ReportDefaults.DOEForm4620Info;

			ResourceFieldDefinition sourceField = defaultInfo.DataBuffer.LineItemField;
			// With no default field, the defaults stop here and set no line-item values either.
			if (sourceField == null) return;

			ResourceFieldDefinition field = sourceField;

			Library library = this.GetLibrary();
			// A field from another library is looked up by name in this proposal's library, and is
			// used only if one exists with the same data type.
			if (sourceField.ParentLibrary != library) {
				field = library.ResourceFieldDefinitions.Find(sourceField.Name);

				if (field == null || field.DataType != sourceField.DataType)
					return;
			}

			dataBuffer.LineItemField = field;

			DOEForm4620InfoDataBuffer.LineItemValueCollection sourceValues = defaultInfo.DataBuffer.LineItemValues;
			// Each value keeps its index; a null default or one with no match leaves that slot
			// unchanged.
			for (int index = 0; index < sourceValues.Count; index++) {
				ResourceFieldStandardValue value = sourceValues.GetValue(index);
				if (value == null) continue;

				// Values not owned by the chosen field are looked up in its value list, by number
				// for numeric data types and by text otherwise.
				if (value.Parent != field) {
					ResourceFieldStandardValue<ResourceFieldDefinition, ResourceFieldStandardValueList, ResourceFieldStandardValue>.BMCollection valueList = field.ValueList;
					value = sourceField.DataType.IsNumeric() ?
						valueList.FindCore(value.NumericValue, (ResourceFieldStandardValue)null) :
						valueList.FindCore(value.TextValue, (ResourceFieldStandardValue)null);
					if (value == null) continue;
				}

				dataBuffer.LineItemValues.SetValue(index, value);
			}
		}
		#endregion

		#region ILibraryReferenceContainer Implementation

		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver) {
			ResourceFieldDefinition item;

			item = dataBuffer.LineItemField;
			// Without a line-item field, the values are not resolved either.
			if (item == null) return;
			else resolver.Resolve(item);

			DOEForm4620InfoDataBuffer.LineItemValueCollection values = dataBuffer.LineItemValues;
			for (int index = 0; index < values.Count; index++)
				resolver.Resolve(values.GetValue(index));
		}
		#endregion
	}
}
