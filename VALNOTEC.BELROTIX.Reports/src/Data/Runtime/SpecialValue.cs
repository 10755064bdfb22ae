/*
 * Three singleton marker values whose text is shown in place of data. Equality is by reference, so
 * Undefined and Undetermined differ although both print "N/A".
 */
namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public abstract class SpecialValue {

        protected abstract string GetText();

        public string Text => GetText();

        public sealed override string ToString() => Text;

        /// <summary>
        /// Every instance hashes to 0, which stays consistent with reference equality since only
        /// three instances exist.
        /// </summary>
        public override int GetHashCode() => 0;

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public static readonly SpecialValue Undefined = new UndefinedValue();

        public static readonly SpecialValue Undetermined = new UndeterminedValue();

        public static readonly SpecialValue Mixed = new MixedValue();

        private sealed class UndefinedValue : SpecialValue {

            protected override string GetText() => "N/A";

        }

        private sealed class UndeterminedValue : SpecialValue {

            protected override string GetText() => "N/A";

        }

        private sealed class MixedValue : SpecialValue {

            protected override string GetText() => "* Multiple *";

        }

    }

}
