/*
 * Internal change kinds: a new value, a new expression or a new XPath.
 */
namespace VALVINOR.Logic.StepPropertyValues
{
    internal enum StepPropertyValueChangeMode
    {
        NewValue,

        NewExpression,
        
        NewXpath
    }
}
