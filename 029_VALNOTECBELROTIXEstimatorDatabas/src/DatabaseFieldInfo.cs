/*
 * Names a table column together with its DatabaseFieldType. Two instances count as equal when
 * their names match, ignoring case under the current culture.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class DatabaseFieldInfo : IEquatable<DatabaseFieldInfo>
    {
        public DatabaseFieldInfo(string name, DatabaseFieldType type)
        {
            // Rejected when HasValue reports that the name has no value, so every instance has a
            // Name to compare against.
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
            return Name.GetHashCode();
        }
        /// <summary>
        /// Field type is not compared, so an Int field and a Varchar field both named Id are equal.
        /// </summary>
        public bool Equals(DatabaseFieldInfo other)
        {
            return other != null && other.Name.Equals(Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
