/*
 * Declares one report parameter: its name, its display name, its value type, an optional default
 * value, and whether it is required or a setting. Equality and hashing use only the name.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    using System;

    public class ReportParameterDefinition : IEquatable<ReportParameterDefinition>
    {
        private object defaultValue;

        public ReportParameterDefinition(string name, string displayName, ReportParamaterValueType type)
        {
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            // A null display name falls back to the name, so messages that use DisplayName always
            // have text.
            this.DisplayName = displayName ?? this.Name;
            this.Type = type;

            // Bool and Int parameters start as required; Text, Date and Custom do not. The setter
            // can change this.
            this.IsRequired = this.Type == ReportParamaterValueType.Bool || this.Type == ReportParamaterValueType.Int;
        }

        /// <summary>
        /// A Custom-type parameter; the runtime service can only create it through the custom
        /// parameter provider, and otherwise skips it.
        /// </summary>
        public ReportParameterDefinition(string name, string displayName) : this(name, displayName, ReportParamaterValueType.Custom)
        {
        }

        public ReportParamaterValueType Type { get; }
        public string Name { get; }
        public string DisplayName { get; }
        public object DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
            set
            {
                // Any assignment counts as having a default, even null, so HasDefaultValue
                // separates "null was set" from "never set".
                this.HasDefaultValue = true;
                this.defaultValue = value;
            }
        }
        public bool HasDefaultValue { get; private set; }
        public bool IsRequired { get; set; }
        public bool IsSetting { get; set; }

        public Type GetRunningType()
        {
            return this.Type.ToRunningType();
        }

        public bool Equals(ReportParameterDefinition other)
        {
            return other != null && this.Name.IsMatch(other.Name);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ReportParameterDefinition);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
