/*
 * Holds one serializable, change-notifying filter rule (column name, operator and expression text)
 * plus a separately assigned CompiledExpression whose runtime type decides how Check compares
 * values. Check converts both the compiled value and the input's string form to one common kind
 * (bool, double, DateTime or string), then applies the operator through dynamic dispatch. Only
 * ColumnName, Operator and Expression are data members, so CompiledExpression must be assigned
 * again after deserialization; while it is null, TypeCode is Empty and Check returns false. Each
 * setter ignores an equal value and otherwise calls RaisePropertyChanged.
 */
using VALVINOR.Core;
using System;
using System.Runtime.Serialization;
using Activities.BaseCollections.DataTable.Logic.Enums;
using Activities.BaseCollections.Properties;

namespace Activities.BaseCollections.DataTable.Logic
{
    /// <summary>
    /// Class representing parameters for filtering data from table. 
    /// </summary>
    [DataContract(Name = "FilteringCondition")]
    [KnownType(typeof(FilteringConditionOperator))]
    public class FilteringCondition : PropertyChangedCatcher
    {
        #region Properties

        #region ColumnName

        /// <summary>
        /// Starts as a resource-supplied default name until a column is assigned.
        /// </summary>
        private string columnName = Resources.FilteringCondition_ColumnName;

        
        /// <summary>
        ///     Target column name.
        /// </summary>
        [DataMember(Name = "ColumnName")]        
        public string ColumnName
        {
            get { return columnName; }
            set
            {
                // Ordinal comparison means a change in letter case alone counts as a new value and
                // raises notification.
                if (string.Equals(columnName, value, StringComparison.Ordinal))
                    return;
                columnName = value;
                RaisePropertyChanged("ColumnName");
            }
        }
        #endregion

        #region Operator

        private FilteringConditionOperator operatorValue;

        /// <summary>
        /// Condition operator.
        /// </summary>
        [DataMember(Name = "Operator")]
        public FilteringConditionOperator Operator
        {
            get { return operatorValue; }
            set
            {
                if (operatorValue == value)
                    return;
                operatorValue = value;
                RaisePropertyChanged("Operator");
            }
        }

        #endregion

        #region Expression

        private string expression;

        /// <summary>
        /// Expression for filtering. Should correspond to target column type.
        /// </summary>
        [DataMember(Name = "Expression")]
        public string Expression
        {
            get { return expression; }
            set
            {
                if (string.Equals(expression, value, StringComparison.Ordinal))
                    return;
                expression = value;
                RaisePropertyChanged("Expression");
            }
        }
        #endregion

        #region CompiledExpression

        /// <summary>
        /// Kept out of serialization; its runtime type, not the Expression text, selects the
        /// comparison branch in Check.
        /// </summary>
        private object compiledExpression;

        /// <summary>
        /// CompiledExpression.
        /// </summary>
        [IgnoreDataMember]
        public object CompiledExpression
        {
            get { return compiledExpression; }
            set
            {
                // object.Equals compares boxed values, so assigning the same int again is ignored,
                // while an int 5 and a long 5 count as different.
                if (Equals(compiledExpression, value))
                    return;
                compiledExpression = value;
                // TypeCode is derived from CompiledExpression and has no setter, so its change is
                // announced here, ahead of CompiledExpression's own notification.
                RaisePropertyChanged("TypeCode");
                RaisePropertyChanged("CompiledExpression");
            }
        }

        #endregion

        #region TypeCode

        /// <summary>
        /// TypeCode.
        /// </summary>
        [IgnoreDataMember]
        public TypeCode TypeCode { get { return Type.GetTypeCode(CompiledExpression == null ? null : CompiledExpression.GetType()); } }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Method to check is input value pass filtering conditions.
        /// </summary>
        public bool Check(object input)
        {
            // The input is always compared through its string form; a null input becomes a null
            // string, which every TryParse rejects and which the null guard below catches in the
            // String case.
            string stringVal = input == null ? null : input.ToString();
            dynamic value1 = null;
            dynamic value2 = null;

            // The branch is chosen by the compiled value's type; the input must parse to the
            // matching kind or the condition fails.
            switch (TypeCode)
            {
                case TypeCode.Boolean:
                    value1 = Convert.ToBoolean(CompiledExpression);
                    bool tBool;
                    if (bool.TryParse(stringVal, out tBool))
                        value2 = tBool;
                    else
                        return false;

                    break;
                case TypeCode.Char:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // All numeric types are widened to double, so a compiled int 10 and an input
                    // of "10.0" both become 10.0 and compare equal.
                    value1 = Convert.ToDouble(CompiledExpression);
                    double tDouble;
                    // double.TryParse uses the current culture, so decimal and group separators in
                    // the input follow it.
                    if (double.TryParse(stringVal, out tDouble))
                        value2 = tDouble;
                    else
                        return false;

                    break;
                case TypeCode.DateTime:
                    value1 = Convert.ToDateTime(CompiledExpression);
                    DateTime tDateTime;
                    if (DateTime.TryParse(stringVal, out tDateTime))
                        value2 = tDateTime;
                    else
                        return false;

                    break;
                case TypeCode.String:
                    value1 = Convert.ToString(CompiledExpression);
                    value2 = stringVal;

                    break;
                // A DBNull compiled value supports only Equal and NotEqual, and it tests the raw
                // input object rather than its string form.
                case TypeCode.DBNull:
                    switch (Operator)
                    {
                        case FilteringConditionOperator.Equal:
                            return (object.Equals(DBNull.Value, input));
                        case FilteringConditionOperator.NotEqual:
                            return (!object.Equals(DBNull.Value, input));
                        default:
                            return false;
                    }
                default:
                    return false;
            }

            // Mainly reached from the String branch, where either the input or the converted
            // compiled value can be null.
            if (value1 == null || value2 == null)
                return false;

            // Because both operands are dynamic, each operator is resolved at runtime for the pair
            // of types chosen above.
            switch(Operator)
            {
                case FilteringConditionOperator.Equal:
                    return value1 == value2;
                case FilteringConditionOperator.NotEqual:
                    return value1 != value2;
                case FilteringConditionOperator.Less:
                    return value1 < value2;
                case FilteringConditionOperator.LessOrEqual:
                    return value1 <= value2;
                case FilteringConditionOperator.Greater:
                    return value1 > value2;
                case FilteringConditionOperator.GreaterOrEqual:
                    return value1 >= value2;
                case FilteringConditionOperator.Contains:
                    // The operands are reversed relative to reading order: with expression "ab"
                    // and input "cab" this returns true, because the input text contains the
                    // expression text; the match is ordinal and case-sensitive.
                    return value2.ToString().Contains(value1.ToString());
                case FilteringConditionOperator.NotContains:
                    return !value2.ToString().Contains(value1.ToString());
                default:
                    return false;
            }
        }

        #endregion
    }
}
