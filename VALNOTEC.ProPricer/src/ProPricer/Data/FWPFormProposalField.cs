/*
 * A field that can be placed on an FWP form: either a fixed field type or one of the proposal's
 * text fields. Factories build instances from a stored integer, a type or a text-field definition,
 * and GetStorageData turns an instance back into an integer. Equality and hashing use Type and
 * Index only, never Name.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data
{
	public sealed class FWPFormProposalField : INameProvider, IEquatable<FWPFormProposalField>
	{
		public static FWPFormProposalField Create(int source) => new FWPFormProposalField((FWPFormProposalFieldType) source);
		public static FWPFormProposalField Create(FWPFormProposalFieldType source) => new FWPFormProposalField(source);
		public static FWPFormProposalField Create(ProposalTextFieldDefinition source) => new FWPFormProposalField(source);
		public static FWPFormProposalField Create(int source, ProposalDefaults defaults, int defaultField) {
			// Values below 256 are taken as plain field types. Anything at or above 256 is clamped
			// to 256 and treated as a text-field slot, e.g. 259 selects defaults.TextFields[3].
			FWPFormProposalFieldType fieldType = (FWPFormProposalFieldType)((source < 256) ? source : 256);
			if ((int) fieldType < 256)
				return Create(fieldType);

			int textFieldIndex = source - 256;
			ProposalTextFieldDefinition textField = defaults.TextFields[textFieldIndex];
			// A disabled text field falls back to defaultField, which the int overload casts
			// straight to a field type.
			return (textField.Enabled) ? Create(textField) : Create(defaultField);
		}

		private FWPFormProposalField(FWPFormProposalFieldType source) {
			Type = source;
			// Index -1 marks a non-text field.
			Index = -1;
			Name = EnumTextProvider.GetText(source);
		}

		private FWPFormProposalField(ProposalTextFieldDefinition source) {
			Type = FWPFormProposalFieldType.TextField;
			Index = source.index;
			Name = source.Name;
		}

		public FWPFormProposalFieldType Type { get; private set; }
		public string Name { get; private set; }
		public int Index { get; private set; }
		public bool IsTextField => Type == FWPFormProposalFieldType.TextField;

		internal int GetStorageData() {
			// A text field stores the numeric value of its type plus its definition index, so text
			// fields with different indexes store distinct numbers.
			if (IsTextField)
				return (int)Type + Index;
			return (int)Type;
		}

		public bool Equals(FWPFormProposalField other) => ((object) other != null) && (Type == other.Type) && (Index == other.Index);
		public override bool Equals(object obj) => Equals(obj as FWPFormProposalField);
		public override int GetHashCode() => HashHelper.Combine(Type.GetHashCode(), Index.GetHashCode());
		public override string ToString() => Name;

		/// <summary>
		/// Casting to object keeps the null test from recursing into this operator; two nulls
		/// compare equal.
		/// </summary>
		public static bool operator ==(FWPFormProposalField x, FWPFormProposalField y) => ((object) x != null) ? x.Equals(y) : ((object) y == null);
		public static bool operator !=(FWPFormProposalField x, FWPFormProposalField y) => !(x == y);
	}
}
