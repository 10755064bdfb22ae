/*
 * Describes a named, typed column used in queries and results. Its identity is the name alone,
 * compared without regard to case under the current culture.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class DatabaseFieldInfo : IEquatable<DatabaseFieldInfo>
    {
        public DatabaseFieldInfo(string name, DatabaseFieldType type)
        {
            // Names that fail HasValue are rejected with ArgumentNullException.
            if (!name.HasValue())
            {
                throw new ArgumentNullException(nameof(name));
            }
            Name = name;
            FieldType = type;
        }

        public string Name { get; private set; }
        public DatabaseFieldType FieldType { get; private set; }

        public override string ToString()
        {
            return Name;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as DatabaseFieldInfo);
        }
        public override int GetHashCode()
        {
            // Hash the name the same way Equals compares it, ignoring case.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(Name);
        }
        public bool Equals(DatabaseFieldInfo other)
        {
            // FieldType is ignored, so "Id" as Varchar equals "ID" as Int. Lookups such as IndexOf
            // in query results rely on this.
            return other != null && other.Name.Equals(Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
