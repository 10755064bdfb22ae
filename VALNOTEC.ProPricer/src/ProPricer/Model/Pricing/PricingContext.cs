/*
 * Defines the working state that compiled pricing formulas read and write, plus a buffer of
 * resource field values keyed by name. PricingContextBase holds the per-item fields that
 * PrepareFrom fills. PricingContext adds rates, costs, bases and flags in arrays indexed by burden
 * element position. ResourceFieldValueBuffer keeps one value per name in a fixed name set, fills
 * them from a resource assignment or a rate table element, and reads them back as text or numbers.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Handlers;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    abstract class PricingContextBase
    {
        public readonly IAlgorithm Algorithm;

        public bool UseScheduledRates;
        public double Quantity;
        public string ResourceName;
        public string BurdenPoolName;
        public string ResourceClassName;
        public ResourceFieldValueBuffer ResourceFields;
        /// <summary>
        /// DirectCostLevel is -1 when no cost-level element lies at or after the BTL position.
        /// </summary>
        public int BTLPosition, DirectCostLevel;
        public bool HoursIsActual, DirectCostIsActual;
        public bool[] BurdenCostIsActual;
        public bool HasFeeOverride, HasScheduledRate;

        protected PricingContextBase(IAlgorithm algorithm) => this.Algorithm = algorithm;
    }

    sealed class PricingContext : PricingContextBase
    {
        public ContractType ContractType;
        public ProfitType FeeBase;
        public ResourceType ResourceType;
        public double FeeOverride, ScheduledRate, WorkHoursPerWeek, PremiumHoursPerWeek, PremiumRate, Hours;
        public double HolidayHours, PTOHours, OtherHours;
        public double DirectRate, DirectCost;
        public readonly double[] BurdenRate, BurdenBase, UserVariable;
        /// <summary>
        /// BurdenCapFactor and BurdenCost are not allocated here, because Calculate points them at
        /// the buffer's own arrays.
        /// </summary>
        public double[] BurdenCapFactor, BurdenCost;
        public readonly bool[] BurdenCostUsed, BurdenRateUsed;

        internal PricingContext(IAlgorithm algorithm, int userVariableCount) : base(algorithm)
        {
            // Each burden array allocated here has one slot per element of the algorithm, indexed
            // by element position. UserVariable has one slot per variable the compiler counted.
            this.BurdenRate = new double[algorithm.BurdenCostElements.Count];
            this.BurdenBase = new double[algorithm.BurdenCostElements.Count];
            this.BurdenCapFactor = new double[algorithm.BurdenCostElements.Count];
            this.BurdenCostUsed = new bool[algorithm.BurdenCostElements.Count];
            this.BurdenRateUsed = new bool[algorithm.BurdenCostElements.Count];
            UserVariable = new double[userVariableCount];
        }
    }

    [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
    public sealed class ResourceFieldValueBuffer
    {
        private SetBuffer<string> names;
        /// <summary>
        /// Runs parallel to names: values[i] belongs to the name at index i.
        /// </summary>
        private object[] values;

        internal ResourceFieldValueBuffer(SetBuffer<string> names)
        {
            this.names = names;
            this.values = new object[names.Count];
        }

        public int Count => this.values.Length;

        public int IndexOf(string name) => this.names.IndexOf(name);

        public string GetName(int index) => names.GetAt(index);

        public void Clear()
        {
            ArrayHelper.Clear(this.values);
        }

        public object GetValue(int index) => this.values[index];

        public void SetValue(int index, object value) => this.values[index] = value;

        public string GetTextValue(int index)
        {
            object value = this.values[index];
            // Null gives an empty string, a standard value gives its own text, and anything else
            // gives ToString.
            if (value == null) return string.Empty;
            IResourceFieldStandardValue standardValue = value as IResourceFieldStandardValue;
            if (standardValue != null) return standardValue.GetText();
            return value.ToString();
        }

        public double GetNumericValue(int index)
        {
            // Falls back step by step. A numeric standard value gives its number. Other standard
            // values and strings are parsed with the current culture, and a double is returned as
            // is. Null, unparsable text and any other type give 0.0; for example, "12.5" gives
            // 12.5 and "abc" gives 0.0.
            object value = this.values[index];
            if (value != null)
            {
                IResourceFieldStandardValue standardValue = value as IResourceFieldStandardValue;
                if (standardValue != null)
                {
                    if (standardValue.Parent.DataType.IsNumeric()) return standardValue.NumericValue;
                    double numericValue;
                    if (double.TryParse(standardValue.TextValue, out numericValue)) return numericValue;
                }
                else
                {
                    string textValue = value as string;
                    if (textValue != null)
                    {
                        double numericValue;
                        if (double.TryParse(textValue, out numericValue)) return numericValue;
                    }
                    else if (value is double)
                    {
                        double numericValue = (double)value;
                        return numericValue;
                    }
                }
            }
            return 0.0;
        }

        public void SetFrom(ResourceAssignmentInfo source)
        {
            // An empty name set makes both SetFrom overloads do nothing.
            if (Count == 0) return;

            ResourceAssignmentInfo.PrpResourceFieldCollection assignmentFields = source.PrpResourceFields;
            ResourceAssignmentInfo.ResourceFieldCollection fields = source.ResourceFields;
            // Each name is looked up first in PrpResourceFields and then in ResourceFields. A name
            // found in neither leaves null.
            IResourceFieldStandardValue GetValue(string name)
            {
                IResourceFieldDefinition definition = assignmentFields.Definitions.Find(name);
                if (definition != null) return assignmentFields[definition];
                definition = fields.Definitions.Find(name);
                if (definition != null) return fields[definition];
                return null;
            }
            for (int i = 0; i < this.values.Length; i++) this.values[i] = GetValue(this.GetName(i));
        }

        public void SetFrom(IResourceRateTableElement source)
        {
            if (Count == 0) return;
            // A null element clears every value.
            if (source == null)
            {
                Clear();
                return;
            }
            ResourceFieldDefinitionCollection fields = source.ParentLibrary.ResourceFieldDefinitions;
            IResourceFieldStandardValue GetValue(string name)
            {
                ResourceFieldDefinition definition = fields.Find(name);
                // Returns the element's default value for the definition found by name in its
                // parent library, or null when the library lacks that name.
                if (definition != null) return source.GetDefaultResourceFieldValue(definition.Position);
                return null;
            }
            for (int i = 0; i < this.values.Length; i++) this.values[i] = GetValue(this.GetName(i));
        }
    }
}
