/*
 * Pairs a rule kind with an optional standard value. With rule None the stored value (possibly
 * null) is a fixed replacement. With any other rule the target passes through unchanged. Matching
 * differs by rule: Match accepts every target, None accepts a target only when it is the same
 * reference as the stored value, and any other rule accepts nothing. Equality compares both rule
 * and value.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model
{
    [DebuggerStepThrough]
    public struct ResourceFieldValueRule : IEquatable<ResourceFieldValueRule>
    {
        ResourceFieldRuleType rule;
        IResourceFieldStandardValue value;

        public ResourceFieldValueRule(IResourceFieldStandardValue value)
        {
            this.rule = ResourceFieldRuleType.None;
            this.value = value;
        }

        /// <summary>
        /// A rule-only instance always has a null value, so Match carries no value.
        /// </summary>
        public ResourceFieldValueRule(ResourceFieldRuleType rule)
        {
            this.rule = rule;
            this.value = null;
        }

        public IResourceFieldStandardValue Value => value;
        public ResourceFieldRuleType Rule => rule;

        /// <summary>
        /// True only for rule None with a null value.
        /// </summary>
        public Boolean IsEmpty => this == Empty;

        public IResourceFieldStandardValue Apply(IResourceFieldStandardValue target)
        {
            // For example, Match.Apply(x) returns x, new ResourceFieldValueRule(v).Apply(x)
            // returns v, and Empty.Apply(x) returns null.
            return rule == ResourceFieldRuleType.None ? value : target;
        }

        public Boolean Matches(IResourceFieldStandardValue target)
        {
            // && binds tighter than ||, so this reads as Match, or None with the same value.
            // Values are compared through the interface type, so == is reference equality;
            // Empty.Matches(null) is therefore true.
            return rule == ResourceFieldRuleType.Match || rule == ResourceFieldRuleType.None && value == target;
        }

        public String GetText()
        {
            // Like ToString, this returns null when the rule is not Match and there is no value.
            return rule == ResourceFieldRuleType.Match ? BOPropertyUtils.ToSystemName(MiscTexts.Match.Value) : value?.GetText();
        }

        public override String ToString()
        {
            return rule == ResourceFieldRuleType.Match ? BOPropertyUtils.ToSystemName(MiscTexts.Match.Value) : value?.ToString();
        }

        public override Int32 GetHashCode()
        {
            // Hashes the same two fields Equals compares, so equal rules hash alike.
            return HashHelper.Combine(rule.GetHashCode(), value?.GetHashCode() ?? 0);
        }

        public override Boolean Equals(Object obj)
        {
            return (obj is ResourceFieldValueRule) && Equals((ResourceFieldValueRule)obj);
        }

        public Boolean Equals(ResourceFieldValueRule other)
        {
            return rule == other.rule && value == other.value;
        }

        public static readonly ResourceFieldValueRule Empty = new ResourceFieldValueRule((IResourceFieldStandardValue)null);
        public static readonly ResourceFieldValueRule Match = new ResourceFieldValueRule(ResourceFieldRuleType.Match);

        public static Boolean operator ==(ResourceFieldValueRule x, ResourceFieldValueRule y)
        {
            return x.Equals(y);
        }

        public static Boolean operator !=(ResourceFieldValueRule x, ResourceFieldValueRule y)
        {
            return !x.Equals(y);
        }

        /// <summary>
        /// Lets the Null marker stand for Empty.
        /// </summary>
        public static implicit operator ResourceFieldValueRule(Null x)
        {
            return ResourceFieldValueRule.Empty;
        }
    }
}
