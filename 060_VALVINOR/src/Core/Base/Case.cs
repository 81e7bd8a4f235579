using System;
using System.Collections;
using VALVINOR.BaseActivities.Enums;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// A branch of a Switch, taken when the Switch value (its BranchData) compares with Value by
    /// Operator.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_Case_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_Case_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_Case_Representation))]
    [LocalizablePath(nameof(LocalizedStrings.Activities_Case_Path))]
    [CanHasChilds]
    [OnlyForParents(typeof(Switch))]
    [NotForUser]
    public class Case : Activity
    {
        private bool _isMatch;

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Case_Value_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Case_Value_Description))]
        [IsRequired]
        public object Value { get; set; }

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Case_Operator_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Case_Operator_Description))]
        public CaseOperator Operator { get; set; }

        public override void Execute(int? optionID)
        {
            _isMatch = IsMatch(BranchData);
        }

        public override ControlAction Next() => _isMatch ? ControlAction.Default : ControlAction.Next;

        /// <summary>
        /// Compares the Switch value with <see cref="Value"/>. Numbers compare as numbers, other
        /// values through IComparable; Contains works on text and on collections.
        /// </summary>
        public bool IsMatch(object switchValue)
        {
            switch (Operator)
            {
                case CaseOperator.Equal:
                    return AreEqual(switchValue, Value);
                case CaseOperator.NotEqual:
                    return !AreEqual(switchValue, Value);
                case CaseOperator.Greater:
                    return Compare(switchValue, Value) > 0;
                case CaseOperator.GreaterOrEqual:
                    return Compare(switchValue, Value) >= 0;
                case CaseOperator.Less:
                    return Compare(switchValue, Value) < 0;
                case CaseOperator.LessOrEqual:
                    return Compare(switchValue, Value) <= 0;
                case CaseOperator.Contains:
                    return Contains(switchValue, Value);
                case CaseOperator.NotContains:
                    return !Contains(switchValue, Value);
                case CaseOperator.ContainsIn:
                    return Contains(Value, switchValue);
                case CaseOperator.NotContainsIn:
                    return !Contains(Value, switchValue);
                default:
                    throw new ArgumentOutOfRangeException(nameof(Operator), Operator, null);
            }
        }

        private static bool IsNumber(object value) => value is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal;

        private static bool AreEqual(object left, object right)
        {
            if (IsNumber(left) && IsNumber(right))
            {
                return Convert.ToDecimal(left) == Convert.ToDecimal(right);
            }

            return Equals(left, right);
        }

        private static int Compare(object left, object right)
        {
            if (IsNumber(left) && IsNumber(right))
            {
                return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
            }

            if (left is IComparable comparable)
            {
                return comparable.CompareTo(right);
            }

            throw new PropertyException(nameof(Value), string.Format("{0} / {1}", left?.GetType(), right?.GetType()));
        }

        private static bool Contains(object container, object item)
        {
            if (container is string text)
            {
                return item != null && text.Contains(item.ToString(), StringComparison.Ordinal);
            }

            if (container is IEnumerable collection)
            {
                foreach (var element in collection)
                {
                    if (AreEqual(element, item))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
