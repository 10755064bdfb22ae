/*
 * Holds a table query result: a fixed, ordered list of field definitions and the rows of values
 * for them. A row is either created empty by AddRow() and filled through AddValue, which looks up
 * each field's position in the parent, or built elsewhere and checked by AddRow(item) against the
 * definitions, position by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class DatabaseQueryResult
    {
        private List<DatabaseQueryResultRow> rows;
        private List<DatabaseFieldInfo> fieldDefinitions;

        public DatabaseQueryResult(IEnumerable<DatabaseFieldInfo> fields)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }
            rows = new List<DatabaseQueryResultRow>();
            fieldDefinitions = new List<DatabaseFieldInfo>(fields);
        }


        public int GetFieldIndex(DatabaseFieldInfo field)
        {
            // Uses DatabaseFieldInfo equality, so the match is by name without regard to case.
            // Returns -1 when the field is not defined.
            return fieldDefinitions.IndexOf(field);
        }


        public int FieldCount => fieldDefinitions.Count;
        public int RowCount => rows.Count;
        public bool HasData()
        {
            return RowCount > 0;
        }

        public void AddRow(DatabaseQueryResultRow item)
        {
            // Rejects a row whose value count differs, or whose field at any position has another
            // name than the definition at that position.
            EnsureValidRow(item);
            rows.Add(item);
        }

        public DatabaseQueryResultRow AddRow()
        {
            // The new row starts empty and is added without checks, and callers fill it
            // afterwards.
            DatabaseQueryResultRow row = new DatabaseQueryResultRow(this);
            rows.Add(row);
            return row;
        }

        private void EnsureValidRow(DatabaseQueryResultRow item)
        {
            if (item.FieldCount != FieldCount)
            {
                throw new Exception("Invalid row.");
            }
            for (int i = 0; i < FieldCount; i++)
            {
                DatabaseFieldInfo fieldDefinition = fieldDefinitions[i];
                DatabaseFieldValue fieldValue = item[i];
                if (!fieldDefinition.Equals(fieldValue.Field))
                {
                    throw new Exception("Invalid row.");
                }
            }
        }
        public IEnumerable<DatabaseQueryResultRow> Rows => rows;
        /// <summary>
        /// Throws ArgumentOutOfRangeException when there are no rows, so check HasData first.
        /// </summary>
        public DatabaseQueryResultRow TopRow => rows[0];
    }
    public sealed class DatabaseQueryResultRow
    {
        private DatabaseQueryResult parent;
        private List<DatabaseFieldValue> fieldValues;

        public DatabaseQueryResultRow(DatabaseQueryResult parent)
        {
            fieldValues = new List<DatabaseFieldValue>(parent.FieldCount);
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        public void AddValue(DatabaseFieldInfo field, object value)
        {
            // A field that is not among the parent's definitions throws.
            var currentIndex = parent.GetFieldIndex(field);
            if (currentIndex == -1)
            {
                throw new Exception($"Field {field.Name} does not exist.");
            }
            var fieldValue = new DatabaseFieldValue(field, value);
            // Inserts after the values of fields defined earlier, so values keep the defined order.
            // Adding the same field twice leaves duplicates.
            var insertAt = fieldValues.Count(v => parent.GetFieldIndex(v.Field) < currentIndex);
            // Example with fields A, B, C: adding C, then A, then B inserts at positions 0, 0 and
            // 1, and the row ends as A, B, C.
            fieldValues.Insert(insertAt, fieldValue);
        }
        public object GetValue(DatabaseFieldInfo field)
        {
            // Returns the value of the first field that matches by name without regard to case,
            // and throws when none does.
            var fieldValue = fieldValues.FirstOrDefault(f => f.Field.Equals(field));
            if (fieldValue == null)
            {
                throw new Exception($"Field {field.Name} does not exist.");
            }
            return fieldValue.Value;
        }
        public T GetValue<T>(DatabaseFieldInfo field)
        {
            // A plain cast. A boxed int read as long throws InvalidCastException, and a null value
            // read as a non-nullable value type throws NullReferenceException.
            return (T)GetValue(field);
        }
        public DatabaseFieldValue this[int index] => fieldValues[index];
        public int FieldCount => fieldValues.Count;
    }
}
