using System;
using System.Runtime.CompilerServices;

namespace Activities.Office.InteropExcel
{
    /// <summary>
    /// Preconditions of the activities: a false condition stops the activity, naming the condition.
    /// </summary>
    internal static class CodeContracts
    {
        internal static void Requires(bool condition, [CallerArgumentExpression(nameof(condition))] string expression = null)
        {
            if (!condition)
            {
                throw new ArgumentException(expression);
            }
        }
    }
}
