/*
 * Extension helpers for the report data layer. They wrap nullable primitives and strings into
 * DataValue, compare and combine DataValue instances, and pick a calculator for a field's
 * calculation type. They also read typed group data from an IDataReaderContext and move
 * DataSourceStructure to and from its DTO form. The reader helpers resolve a group by name before
 * asking the context for that group's data, so the name must exist in the reader's structure.
 * GetStructureDTO needs the structure type to have a constructor that takes only the name; it then
 * loads the structure and converts it through ToDTO.
 */
using System;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;

namespace VALNOTEC.BELROTIX.Reports.Data
{
    public static class DataUtils
    {
        /// <summary>
        /// Maps the calculation type to a shared calculator instance. Any type other than Sum or
        /// HierarchicalSum gives null, so callers must check the result before using it.
        /// </summary>
        public static IFieldValueCalculator GetCalculator(this FieldValueCalculationInfo info)
        {
            switch (info.Type)
            {
                case DataFieldValueCalculationType.Sum:
                    return SumFieldCalculator.Insance;
                case DataFieldValueCalculationType.HierarchicalSum:
                    return HierarchicalSumFieldCalculator.Insance;
                default:
                    return null;
            }
        }

        public static DataValue ToDataValue(this string value)
        {
            // Null and empty text both become DataValue.Empty, so after conversion the two cannot
            // be told apart.
            if (String.IsNullOrEmpty(value))
                return DataValue.Empty;
            return new DataValue(value);
        }
        
        public static DataValue ToDataValue(this double? value)
        {
            if (value == null)
                return DataValue.Empty;
            return new DataValue(value.Value);
        }
        
        public static DataValue ToDataValue(this int? value)
        {
            if (value == null)
                return DataValue.Empty;
            return new DataValue(value.Value);
        }
        
        public static DataValue ToDataValue(this short? value)
        {
            if (value == null)
                return DataValue.Empty;
            // Short and byte are widened to int, so they produce Int-typed values rather than a
            // kind of their own.
            return new DataValue((int)value.Value);
        }
        
        public static DataValue ToDataValue(this byte? value)
        {
            if (value == null)
                return DataValue.Empty;
            return new DataValue((int)value.Value);
        }
        
        public static DataValue ToDataValue(this bool? value)
        {
            if (value == null)
                return DataValue.Empty;
            return new DataValue(value.Value);
        }
        
        public static DataValue ToDataValue(this DateTime? value)
        {
            if (value == null)
                return DataValue.Empty;
            return new DataValue(value.Value);
        }

        /// <summary>
        /// Values of different types are never equal. When the source holds no value (IsValue is
        /// false), two values of the same type count as equal, for example two Empty values.
        /// Otherwise the payloads are compared through the typed accessors with ==.
        /// </summary>
        public static bool IsEquals(this DataValue source, DataValue target)
        {
            if (source.Type != target.Type)
                return false;
            
            if (source.IsValue())
            {
                switch (source.Type)
                {
                    case DataValueType.Bool:
                        return source.ToBool() == target.ToBool();
                    case DataValueType.Int:
                        return source.ToInt() == target.ToInt();
                    case DataValueType.Double:
                        return source.ToDouble() == target.ToDouble();
                    case DataValueType.Text:
                        return source.ToText() == target.ToText();
                    case DataValueType.Date:
                        return source.ToDate() == target.ToDate();
                    default:
                        return source.ToObject() == target.ToObject();
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a DataValue from an untyped object only when its runtime type equals the type
        /// ToType maps the source to. There is no conversion between types, and null or any
        /// mismatch yields Undetermined. The returns in the switch rely on implicit conversions to
        /// DataValue.
        /// </summary>
        public static DataValue ToDataValue(this DataValueType source, object value)
        {
            if (value == null)
                return DataValue.Undetermined;
            var vt = value.GetType();
            if (source.ToType() != vt)
                return DataValue.Undetermined;
            switch (source)
            {
                case DataValueType.Bool:
                    return (bool)value;
                case DataValueType.Int:
                    return (int)value;
                case DataValueType.Double:
                    return (double)value;
                case DataValueType.Text:
                    return (string) value;
                case DataValueType.Date:
                    return (DateTime?) value;
                default:
                    return DataValue.Undetermined;
            }
        }


        /// <summary>
        /// Folds otherValue into value. An empty or undefined accumulator simply takes otherValue;
        /// same-typed values add (Double, Int), OR (Bool) or concatenate (Text); anything else
        /// keeps the accumulator unchanged. Example: Int 2 with Int 3 gives 5, Text "a" with "b"
        /// gives "ab", and Int 2 with a Double gives Int 2.
        /// </summary>
        public static DataValue Aggregate(this DataValue value, DataValue otherValue)
        {
            if (value.IsEmpty() || value.IsUndefined())
                return otherValue;
            if (value.Type == otherValue.Type)
            {
                if (value.Type == DataValueType.Double)
                {
                    return new DataValue(value.ToDouble() + otherValue.ToDouble());
                }
                if (value.Type == DataValueType.Int)
                {
                    return new DataValue(value.ToInt() + otherValue.ToInt());
                }
                if (value.Type == DataValueType.Bool)
                {
                    return new DataValue(value.ToBool() || otherValue.ToBool());
                }
                if (value.Type == DataValueType.Text)
                {
                    return new DataValue(value.ToText() + otherValue.ToText());
                }
            }

            return value;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the group's data is not a TModel.
        /// GetDataCollection and GetDataChildCollection cast the same way, to a sequence and to a
        /// System.Linq.Lookup.
        /// </summary>
        public static TModel GetData<TModel>(this IDataReaderContext readerContext, string groupName)
        {
            var group = readerContext.GetGroup(groupName);
            return (TModel)readerContext.GetData(group);
        }

        public static System.Collections.Generic.IEnumerable<TModel> GetDataCollection<TModel>(this IDataReaderContext readerContext, string groupName)
        {
            var group = readerContext.GetGroup(groupName);
            return (System.Collections.Generic.IEnumerable<TModel>)readerContext.GetData(group);
        }
        
        public static System.Linq.Lookup<TParentKey, TModel> GetDataChildCollection<TParentKey, TModel>(this IDataReaderContext readerContext, string groupName)
        {
            var group = readerContext.GetGroup(groupName);
            return (System.Linq.Lookup<TParentKey, TModel>)readerContext.GetData(group);
        }

        /// <summary>
        /// Unlike GetData, a missing current row, or one of another type, returns default(TData)
        /// instead of throwing.
        /// </summary>
        public static TData GetCurrentData<TData>(this IDataReaderContext readerContext, string groupName)
        {
            var group = readerContext.GetGroup(groupName);
            var data = readerContext.GetCurrentData(group);
            if (data == null)
                return default(TData);
            if (data is TData)
                return (TData) data;
            return default(TData);
        }

        public static TData GetTopGroupCurrentData<TData>(this IDataReaderContext readerContext)
        {
            // Reads the current data of the reader structure's top group, looked up by its name.
            return readerContext.GetCurrentData<TData>(readerContext.DataStructure.TopGroup.Name);
        }

        public static VALNOTEC.BELROTIX.Reports.Data.Schema.DataSourceStructureDTO GetStructureDTO<T>(this string name, IDataContext context = null) where T : Schema.DataSourceStructure
        {
            // Creates T through its (string name) constructor via reflection. It then loads
            // against the optional context, which may stay null, and returns the DTO form. Load
            // throws if the structure ends up without a top group or without groups.
            var descriptor = Activator.CreateInstance(typeof(T), name) as T;
            descriptor.Load(context);
            return descriptor.ToDTO();
        }

        public static VALNOTEC.BELROTIX.Reports.Data.Schema.DataSourceStructure ToStructure(this VALNOTEC.BELROTIX.Reports.Data.Schema.DataSourceStructureDTO dto)
        {
            // A new converter is created on every call, in both directions.
            var converter = new VALNOTEC.BELROTIX.Reports.Data.Schema.DataStructureConverter();
            return converter.FromDTO(dto);
        }
        
        public static VALNOTEC.BELROTIX.Reports.Data.Schema.DataSourceStructureDTO ToDTO(this VALNOTEC.BELROTIX.Reports.Data.Schema.DataSourceStructure source)
        {
            var converter = new VALNOTEC.BELROTIX.Reports.Data.Schema.DataStructureConverter();
            return converter.ToDTO(source);
        }
    }
}
