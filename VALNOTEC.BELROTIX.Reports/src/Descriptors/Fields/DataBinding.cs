/*
 * Identifies the data a report field is bound to. Equality and hashing use only the index and the
 * name, so two bindings with different Type or Id values still compare equal and collide in sets
 * and dictionaries.
 */
namespace VALNOTEC.BELROTIX.Reports.Descriptors.Fields
{
    using System;

    public sealed class DataBinding : IEquatable<DataBinding>
    {
        public DataBinding(string type, int index, Guid? id, string name)
        {
            this.Type = type;
            this.Index = index;
            this.Name = name;
            this.Id = id;
        }

        public string Type { get; private set; }
        public int Index { get; private set; }
        public Guid? Id { get; private set; }
        public string Name { get; private set; }

        #region Equals & GetHashCode
        public override bool Equals(Object obj)
        {
            return Equals(obj as DataBinding);
        }

        public bool Equals(DataBinding other)
        {
            // Type and Id play no part here; the names are compared with the IsMatch string
            // extension, not with string.Equals.
            return other != null && this.Index == other.Index && this.Name.IsMatch(other.Name);
        }

        public override int GetHashCode()
        {
            return HashHelper.Combine(this.Index.GetHashCode(), this.Name.GetHashCode());
        }
        #endregion

        public override string ToString()
        {
            return $"[{this.Index}] {this.Name}";
        }
    }
}
